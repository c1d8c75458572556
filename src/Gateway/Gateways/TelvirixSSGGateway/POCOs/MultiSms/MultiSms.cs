/*
 * Request and response shapes for a JSON API that sends one text to many numbers, sends a
 * different text per number, and queries delivery results by transaction id. The send requests
 * extend SmsRequestBase, and their copy constructors take over credentials, charged party and
 * sender from an existing base request. Property names match the JSON keys.
 */
using System;
using System.Collections.Generic;


namespace SMSCenter.Gateway.Gateways.TelvirixSSGGateway.POCOs.MultiSms
{
    /// <summary>
    /// transactionId is sent as a string here, while QueryResultResponse reads it back as a 64-bit
    /// number.
    /// </summary>
    class QueryResultRequest
    {
        public string username { get; set; }
        public string password { get; set; }
        public string transactionId { get; set; }
    }

    /// <summary>
    /// SplittedDeliveryStatus holds one entry per number, beside the overall deliveryStatus text.
    /// </summary>
    class QueryResultResponse
    {
        public bool success { get; set; }
        public string errorCode { get; set; }
        public Int64 transactionId { get; set; }
        public string deliveryStatus { get; set; }

        public List<DeliveryStatusList> SplittedDeliveryStatus { get; set; }

    }

    /// <summary>
    /// Nullable numbers and date stay null when the JSON omits them.
    /// </summary>
    class DeliveryStatusList
    {
        public string MSISDN { get; set; }
        public int? LIFECYCLE_STATUS { get; set; }
        public int? SGW_ERROR_CODE { get; set; }
        public string MESSAGE_ID { get; set; }
        public DateTime? DEL_REP_DONE_DATE { get; set; }
        public int? CDR_COUNT { get; set; }
    }


    /// <summary>
    /// The copy constructor takes five fields and leaves the three iys fields null.
    /// </summary>
    class SendMultiTextRequest : SmsRequestBase
    {
        public SendMultiTextRequest() : base()
        {

        }

        public SendMultiTextRequest(SmsRequestBase smsRequestBase)
        {
            this.username = smsRequestBase.username;
            this.password = smsRequestBase.password;
            this.authenticationKey = smsRequestBase.authenticationKey;
            this.chargedParty = smsRequestBase.chargedParty;
            this.senderAddress = smsRequestBase.senderAddress;
        }

        /// <summary>
        /// Each entry pairs one number with its own text.
        /// </summary>
        public List<MSISDNListWithText> msisdnListWithText { get; set; }



    }

    class MSISDNListWithText
    {

        public string msisdn { get; set; }
        public string smsText { get; set; }
    }


    class SendMultiTextResponse : SmsResponseBase
    {

        public string transactionId { get; set; }

    }

    class SendSingleTextRequest : SmsRequestBase
    {
        public SendSingleTextRequest() : base()
        {

        }
        /// <summary>
        /// Besides the five copied fields, this constructor sets iysNumber to empty,
        /// iysRecipientType to "BIREYSEL" and iysSendingType to "BILGILENDIRME".
        /// </summary>
        public SendSingleTextRequest(SmsRequestBase smsRequestBase) : base()
        {
            this.username = smsRequestBase.username;
            this.password = smsRequestBase.password;
            this.authenticationKey = smsRequestBase.authenticationKey;
            this.chargedParty = smsRequestBase.chargedParty;
            this.senderAddress = smsRequestBase.senderAddress;
            this.iysNumber = "";
            this.iysRecipientType = "BIREYSEL";
            this.iysSendingType = "BILGILENDIRME";
        }



        public string content { get; set; }
        /// <summary>
        /// The single content is sent to every number in this list.
        /// </summary>
        public List<string> msisdnList { get; set; }
    }

    /// <summary>
    /// The transaction id returned here is what QueryResultRequest later sends back.
    /// </summary>
    class SendSingleTextResponse : SmsResponseBase
    {
        public string transactionId { get; set; }
    }
}
