// The ASMX client of the Telvirix PIMS service with the request and response types that
// TelvirixGateway sends and reads, and the event-args types that the delegates in Reference.cs and
// TelvirixPimsServiceTT.cs name. The service address is the appSettings key
// SMSCenter_TelvirixPimsServiceTT_PimsService of the program's config file.
namespace SMSCenter.TelvirixPimsServiceTT {
    using System;
    using System.ComponentModel;
    using System.Configuration;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// The binding name and namespace tie this proxy to the PimsServiceSoap binding; the same
    /// Namespace constant builds the SOAPAction and the message element namespaces below.
    /// </summary>
    [WebServiceBinding(Name = "PimsServiceSoap", Namespace = PimsService.Namespace)]
    public class PimsService : SoapHttpClientProtocol {
        public const string Namespace = "http://tempuri.org/";

        // read once: the first reads of the config file from several threads at a time can miss it under Mono
        private static readonly string address = ConfigurationManager.AppSettings["SMSCenter_TelvirixPimsServiceTT_PimsService"];

        /// <summary>
        /// Every instance takes the address read when the class was first used, so a changed config
        /// value only applies after the process restarts.
        /// </summary>
        public PimsService() {
            this.Url = address;
        }

        [SoapDocumentMethod(Namespace + "SendSms", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("SendSmsResult")]
        public SendSmsResponse SendSms(SendSmsRequest request) {
            // Invoke returns the return value and any out parameters in one array, with the return
            // value first; this method has no out parameters, so index 0 is the whole result.
            return (SendSmsResponse)this.Invoke("SendSms", new object[] { request })[0];
        }
    }

    /// <summary>
    /// XmlSerializer writes the public read/write properties as child elements in declaration
    /// order; a property left null is omitted rather than sent empty.
    /// </summary>
    public class SendSmsRequest {
        public PimsApiUserInformation PimsApiUserInformation { get; set; }
        public string SmsType { get; set; }
        public Address ReceiverAddress { get; set; }
        public string SmsHeader { get; set; }
        public string Message { get; set; }
        public Charging Charging { get; set; }
    }

    /// <summary>
    /// The API user name and password travel inside the request body, not in a SOAP header.
    /// </summary>
    public class PimsApiUserInformation {
        public string PimsApiUsername { get; set; }
        public string PimsApiPassword { get; set; }
    }

    /// <summary>
    /// One Address type serves both the receiver and, through Charging, the charged number, so the
    /// two can be different MSISDNs.
    /// </summary>
    public class Address {
        public string Msisdn { get; set; }
    }

    /// <summary>
    /// Charging groups the service key, the access channel and the charged address, all sent as
    /// given.
    /// </summary>
    public class Charging {
        public string ServiceKey { get; set; }
        public string AccessChannel { get; set; }
        public Address ChargingAddress { get; set; }
    }

    /// <summary>
    /// All result fields are strings; nothing here reads ResultCode, so judging success is left to
    /// whoever receives this object.
    /// </summary>
    public class SendSmsResponse {
        public string ResultCode { get; set; }
        public string ResultCodeDescription { get; set; }
        public string MessageKey { get; set; }
        public string TransactionKey { get; set; }
        public string OfferKey { get; set; }
        public string PartnerReference { get; set; }
    }

    /// <summary>
    /// These completion arguments add nothing to AsyncCompletedEventArgs: each carries only the
    /// error, the cancelled flag and the user state, with no result property.
    /// </summary>
    public class PurchaseProductCompletedEventArgs : AsyncCompletedEventArgs { public PurchaseProductCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class CommitPurchaseCompletedEventArgs : AsyncCompletedEventArgs { public CommitPurchaseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class ReleasePurchaseCompletedEventArgs : AsyncCompletedEventArgs { public ReleasePurchaseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class CreateSubscriptionCompletedEventArgs : AsyncCompletedEventArgs { public CreateSubscriptionCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class QuerySubscriptionCompletedEventArgs : AsyncCompletedEventArgs { public QuerySubscriptionCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class QueryAllSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs { public QueryAllSubscriptionsCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class ReservePurchaseCompletedEventArgs : AsyncCompletedEventArgs { public ReservePurchaseCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class ResumeAllSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs { public ResumeAllSubscriptionsCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class ResumeSubscriptionCompletedEventArgs : AsyncCompletedEventArgs { public ResumeSubscriptionCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class SendMmsCompletedEventArgs : AsyncCompletedEventArgs { public SendMmsCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    /// <summary>
    /// SendSmsCompletedEventArgs has no Result either, so a handler built on it sees only whether
    /// the call failed or was cancelled.
    /// </summary>
    public class SendSmsCompletedEventArgs : AsyncCompletedEventArgs { public SendSmsCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class SendWapPushCompletedEventArgs : AsyncCompletedEventArgs { public SendWapPushCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class StopAllSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs { public StopAllSubscriptionsCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class StopSubscriptionCompletedEventArgs : AsyncCompletedEventArgs { public StopSubscriptionCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class SuspendAllSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs { public SuspendAllSubscriptionsCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
    public class SuspendSubscriptionCompletedEventArgs : AsyncCompletedEventArgs { public SuspendSubscriptionCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { } }
}
