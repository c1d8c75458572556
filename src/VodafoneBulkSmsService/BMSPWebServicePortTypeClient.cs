/*
 * Calls a bulk SMS service through two operations: sending an SMS job and querying delivery
 * states. Each public method packs the credentials and a request XML string into a wrapped message
 * contract, sends it through the channel and returns only the reply's return member. The reply
 * types share BaseResponse, whose error name, error message and result fields come with either
 * answer. The query answer carries an array of job entries, each holding one number's state.
 */
namespace SMSCenter.VodafoneBulkSmsService
{
    using System.ServiceModel;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    // The WCF client of the bulk SMS service and the types its callers use. The endpoint comes from the
    // program's config file, by the contract's configuration name. The credentials go in an Authentication
    // SOAP header; the request XML is the one body element of the operation's wrapper, the answer its "return".
    internal static class Ns
    {
        /// <summary>
        /// Service names the operation wrappers and the Authentication header; Model names the data
        /// types of the answers.
        /// </summary>
        public const string Service = "http://service.bmsp.services.oksijen.com";
        public const string Model = "http://model.bmsp.services.oksijen.com/xsd";
    }

    public class BMSPWebServicePortTypeClient : ClientBase<BMSPWebServicePortType>
    {
        // Mono's WCF fills a shared cache while it looks up a configuration name, without a lock: the first
        // client of each contract is made alone.
        static BMSPWebServicePortTypeClient()
        {
            // Runs once, before the first instance is made or any static member is used; the
            // client made here is not kept or opened.
            lock (typeof(ClientBase<>)) new BMSPWebServicePortTypeClient();
        }

        public SendSmsResponse sendSmsDelivery(Authentication authentication, string messageRequestXml)
        {
            return Channel.sendSmsDelivery(new sendSmsDeliveryRequest { Authentication = authentication, messageRequestXml = messageRequestXml }).@return;
        }

        /// <summary>
        /// Like sendSmsDelivery, the query XML goes as a string, and the typed answer is the
        /// reply's return member.
        /// </summary>
        public QueryResponseV2 queryDeliveryV2(Authentication authentication, string queryRequestXml)
        {
            return Channel.queryDeliveryV2(new queryDeliveryV2Request { Authentication = authentication, queryRequestXml = queryRequestXml }).@return;
        }
    }

    /// <summary>
    /// user and password are written as namespace-qualified attributes of the Authentication header
    /// element, not as child elements.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = Ns.Service)]
    public class Authentication
    {
        [XmlAttribute(Form = XmlSchemaForm.Qualified)] public string user;
        [XmlAttribute(Form = XmlSchemaForm.Qualified)] public string password;
    }

    [XmlType(Namespace = Ns.Model)]
    public class BaseModel { }

    [XmlType(Namespace = Ns.Model)]
    public class BaseResponse : BaseModel
    {
        /// <summary>
        /// Unqualified: these child elements carry no namespace, even though the type sits in the
        /// Model namespace.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string errorMessage;
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string errorName;
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string result;
    }

    [XmlType(Namespace = Ns.Model)]
    public class SendSmsResponse : BaseResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public long smsJobId;
        /// <summary>
        /// XmlSerializer sets smsJobIdSpecified when a smsJobId element was present; when the
        /// element is absent, smsJobId stays 0, so the flag tells a missing id from a real 0.
        /// </summary>
        [XmlIgnore] public bool smsJobIdSpecified;
    }

    [XmlType(Namespace = Ns.Model)]
    public class QueryResponseV2 : BaseResponse
    {
        /// <summary>
        /// Each job entry is its own sibling smsJobData element with no wrapper.
        /// </summary>
        [XmlElement("smsJobData", Form = XmlSchemaForm.Unqualified)] public SmsJobDataV2[] smsJobData;
    }

    [XmlType(Namespace = Ns.Model)]
    public class SmsJobDataV2 : BaseModel
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public MsisdnState msisdnState;
        /// <summary>
        /// Here the job id is a string, while SendSmsResponse holds it as a long, so the two need
        /// converting before they can be compared.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string smsJobId;
    }

    [XmlType(Namespace = Ns.Model)]
    public class MsisdnState : BaseModel
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string msisdn;
        /// <summary>
        /// The delivery date stays as the service's text; nothing here parses it.
        /// </summary>
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string smsDeliveryDate;
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string state;
        [XmlElement(Form = XmlSchemaForm.Unqualified)] public string stateReason;
    }

    [MessageContract(WrapperName = "sendSmsDelivery", WrapperNamespace = Ns.Service, IsWrapped = true)]
    public class sendSmsDeliveryRequest
    {
        [MessageHeader(Namespace = Ns.Service)] public Authentication Authentication;
        /// <summary>
        /// An empty namespace with unqualified form writes messageRequestXml as a plain child of
        /// the sendSmsDelivery wrapper, and the XML it holds is sent as escaped text, not as nested
        /// elements.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 0), XmlElement(Form = XmlSchemaForm.Unqualified)] public string messageRequestXml;
    }

    [MessageContract(WrapperName = "sendSmsDeliveryResponse", WrapperNamespace = Ns.Service, IsWrapped = true)]
    public class sendSmsDeliveryResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0), XmlElement(Form = XmlSchemaForm.Unqualified)] public SendSmsResponse @return;
    }

    [MessageContract(WrapperName = "queryDeliveryV2", WrapperNamespace = Ns.Service, IsWrapped = true)]
    public class queryDeliveryV2Request
    {
        [MessageHeader(Namespace = Ns.Service)] public Authentication Authentication;
        [MessageBodyMember(Namespace = "", Order = 0), XmlElement(Form = XmlSchemaForm.Unqualified)] public string queryRequestXml;
    }

    [MessageContract(WrapperName = "queryDeliveryV2Response", WrapperNamespace = Ns.Service, IsWrapped = true)]
    public class queryDeliveryV2Response
    {
        [MessageBodyMember(Namespace = "", Order = 0), XmlElement(Form = XmlSchemaForm.Unqualified)] public QueryResponseV2 @return;
    }

    // The operations nothing calls.
    [MessageContract] public class cancelDeliveryRequest { }
    [MessageContract] public class cancelDeliveryResponse { }
    [MessageContract] public class pauseDeliveryRequest { }
    [MessageContract] public class pauseDeliveryResponse { }
    [MessageContract] public class sendWapPushDeliveryRequest { }
    [MessageContract] public class sendWapPushDeliveryResponse { }
    [MessageContract] public class queryDeliveryRequest { }
    [MessageContract] public class queryDeliveryResponse { }
    [MessageContract] public class unPauseDeliveryRequest { }
    [MessageContract] public class unPauseDeliveryResponse { }
}
