/*
 * Plain data shapes for the SMS send API. SmsRequestBase holds credentials and IYS fields, and
 * Sendsms adds the message text and destination; Sendsms is the body the gateway posts.
 * SendSmsResponse is the shape the reply is deserialized into.
 */
using System;
using System.Web.Services;
using SMSCenter.Gateway.Gateways.TelvirixSSGGateway.POCOs.SSGOTP;

namespace SMSCenter.Gateway.Gateways.TelvirixSSGOTPGateway.POCOs.SSGOTP
{
    public class SmsRequestBase
    {
        public String username { get; set; }
        public String password { get; set; }
        public String authenticationKey { get; set; }
        public string senderAddress { get; set; }
        public string chargedParty { get; set; }
        public string iysNumber { get; set; }
        public string iysRecipientType { get; set; }
        public string iysSendingType { get; set; }

    }

    public class Sendsms : SmsRequestBase
    {
        public string content { get; set; }

        public string destinationMsisdn { get; set; }

        public Sendsms() { }
        /// <summary>
        /// Copies only the credential, sender and charged-party fields from the base. Content and
        /// destinationMsisdn stay null, and the three IYS fields are set to fixed values instead of
        /// being copied.
        /// </summary>
        public Sendsms(SmsRequestBase smsRequestBase)
        {

            username = smsRequestBase.username;
            password = smsRequestBase.password;
            authenticationKey = smsRequestBase.authenticationKey;
            chargedParty = smsRequestBase.chargedParty;
            senderAddress = smsRequestBase.senderAddress;
            iysNumber = "";
            iysRecipientType = "BIREYSEL";
            iysSendingType = "BILGILENDIRME";
        }
    }










    public class ChargingInfo
    {
        public string Amount { get; set; }
        public string ChargedParty { get; set; }
    }
    /// <summary>
    /// PascalCase request shape with nested AuthenticationInput and ChargingInfo objects, separate
    /// from the flat Sendsms body.
    /// </summary>
    public class SendSMSRequest
    {
        public AuthenticationInput AuthenticationInput { get; set; }
        public string AuthenticationKey { get; set; }
        public ChargingInfo ChargingInfo { get; set; }
        public string SenderAddress { get; set; }
        public string DestinationMsisdn { get; set; }
        public string Content { get; set; }
        public string IysSendingType { get; set; }
    }

    public class SendSmsResponseReturn
    {
        public string ErrorCode { get; set; }
        public string ErrorReason { get; set; }
        public string Success { get; set; }
        public string TransactionId { get; set; }
    }

    /// <summary>
    /// The gateway reads errorReason to decide success and stores messageId as the remote message
    /// id. errorCode only goes into the combined RemoteStatus text.
    /// </summary>
    public class SendSmsResponse
    {
        public string messageId { get; set; }
        public string errorCode { get; set; }
        public string errorReason { get; set; }
        public string success { get; set; }
    }

}
