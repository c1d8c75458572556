/*
 * Plain status data for recipient parts. MessageProvider serializes lists of it to JSON for
 * Recipient_SetStatuses and omits null and default fields, so a zero number, null text or MinValue
 * date leaves the stored value unchanged.
 */
using System;

namespace SMSCenter.Gateway.Messages
{
    /// <summary>
    /// A status that a gateway reports for one recipient part (or, with OrderIds, several).
    /// </summary>
    [Serializable]
    public class MessageStatus
    {
        public int MessageId { get; set; }
        public int OrderId { get; set; }
        public int[] OrderIds { get; set; }
        public int PackId { get; set; }
        public RecipientStatus Status { get; set; }
        public DateTime StatusDate { get; set; }
        public DateTime OutDate { get; set; }
        public DateTime OutRequestDate { get; set; }
        public DateTime DeliveryDate { get; set; }
        public DateTime RequestReportDate { get; set; }
        public string RemoteStatus { get; set; }
        public string RemoteMsgId { get; set; }
        public string SequenceId { get; set; }
        public int ConnectionId { get; set; }
        public byte ReportStep { get; set; }
        /// <summary>
        /// Chooses how Recipient_SetStatuses matches rows, for example by remote id alone or by
        /// remote id with FixedAddress.
        /// </summary>
        public EMessageStatusUpdateType UpdateType { get; set; }
        public string FixedAddress { get; set; }
    }
}
