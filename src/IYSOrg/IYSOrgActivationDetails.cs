/*
 * Holds one consent activation record for a user and list recipient, with its status, consent data
 * and request tracking fields, as a plain serializable property bag with no logic.
 */
using SMSCenter.SystemClasses.Address;

namespace SMSCenter.IYSOrg
{
    using System;

    [Serializable]
    public class IYSOrgActivationDetails
    {
        public int Id{ get; set; }

        public int UserId{ get; set; }

        public EAddressListRecipientIYSOrgActivationDetailStatus Status{ get; set; }

        public string ConsentType{ get; set; }

        public string ContactDetail{ get; set; }

        public string ConsentRequest{ get; set; }

        public EPermissionSource ConsentSource{ get; set; }

        /// <summary>
        /// Nullable, so a record can exist before consent, request or creation times are known.
        /// </summary>
        public DateTime? ConsentTimestamp{ get; set; }

        public string TransactionId{ get; set; }

        /// <summary>
        /// Both request identifiers stay null until a request has been made for this record.
        /// </summary>
        public Guid? RequestId{ get; set; }

        public Guid? SubRequestId{ get; set; }

        public string RequestStatus{ get; set; }

        public DateTime? CreationDate{ get; set; }

        public int ListRecipientId { get; set; }

        public string ConsentApplicationStatus{ get; set; }

        public string ConsentApplicationResponse{ get; set; }
        public string Description { get; set; }

    }
}
