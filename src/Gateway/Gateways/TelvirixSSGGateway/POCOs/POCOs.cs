/*
 * Shared base shapes: requests carry credentials, sender, charged party and three iys fields, and
 * responses carry an error code with its reason.
 */
using System.Xml.Serialization;

namespace SMSCenter.Gateway.Gateways.TelvirixSSGGateway.POCOs
{
    /// <summary>
    /// The MultiSms copy constructors read only username, password, authenticationKey, chargedParty
    /// and senderAddress from this class.
    /// </summary>
    public class SmsRequestBase
    {
        public string username { get; set; }
        public string password { get; set; }
        public string authenticationKey { get; set; }
        public string senderAddress { get; set; }
        public string chargedParty { get; set; }
        public string iysNumber { get; set; }
        public string iysRecipientType { get; set; }
        public string iysSendingType { get; set; }
    }

    class SmsResponseBase
    {
        public string errorCode { get; set; }
        public string errorReason { get; set; }
    }


}
