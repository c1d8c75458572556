namespace SMSCenter.VodafoneTcknSmsService
{
    using System.ServiceModel;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    // The WCF client of the TCKN SMS service and the response types Reference.cs names. The endpoint comes
    // from the program's config file, by the contract's configuration name. The credentials go in an
    // Authentication SOAP header; the request XML is the one body element of the operation's wrapper, the
    // answer its "return".
    internal static class Ns
    {
        public const string Service = "http://service.bmsp.services.oksijen.com";
        public const string Model = "http://model.bmsp.services.oksijen.com/xsd";
    }

    public class BMSPWebServicePortTypeClient : ClientBase<BMSPWebServicePortType>
    {
        // Mono's WCF fills a shared cache while it looks up a configuration name, without a lock: the first
        // client of each contract is made alone.
        static BMSPWebServicePortTypeClient()
        {
            lock (typeof(ClientBase<>)) new BMSPWebServicePortTypeClient();
        }

        public SendSmsResponse sendSmsDelivery(Authentication authentication, string messageRequestXml)
        {
            return Channel.sendSmsDelivery(new sendSmsDeliveryRequest { Authentication = authentication, messageRequestXml = messageRequestXml }).@return;
        }

        public QueryResponse queryDelivery(Authentication authentication, string queryRequestXml)
        {
            return Channel.queryDelivery(new queryDeliveryRequest { Authentication = authentication, queryRequestXml = queryRequestXml }).@return;
        }
    }

    [XmlType(Namespace = Ns.Model)]
    public class CancelResponse : BaseResponse { }

    [XmlType(Namespace = Ns.Model)]
    public class PauseResponse : BaseResponse { }

    [XmlType(Namespace = Ns.Model)]
    public class SendSmsResponse : BaseResponse
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)] public long smsJobId;
        [XmlIgnore] public bool smsJobIdSpecified;
    }

    [XmlType(Namespace = Ns.Model)]
    public class QueryResponse : BaseResponse
    {
        [XmlElement("smsJobData", Form = XmlSchemaForm.Unqualified, Order = 0)] public SmsJobData[] smsJobData;
    }

    [MessageContract(WrapperName = "sendSmsDelivery", WrapperNamespace = Ns.Service, IsWrapped = true)]
    public class sendSmsDeliveryRequest
    {
        [MessageHeader(Namespace = Ns.Service)] public Authentication Authentication;
        [MessageBodyMember(Namespace = "", Order = 0), XmlElement(Form = XmlSchemaForm.Unqualified)] public string messageRequestXml;
    }

    [MessageContract(WrapperName = "sendSmsDeliveryResponse", WrapperNamespace = Ns.Service, IsWrapped = true)]
    public class sendSmsDeliveryResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0), XmlElement(Form = XmlSchemaForm.Unqualified)] public SendSmsResponse @return;
    }

    [MessageContract(WrapperName = "queryDelivery", WrapperNamespace = Ns.Service, IsWrapped = true)]
    public class queryDeliveryRequest
    {
        [MessageHeader(Namespace = Ns.Service)] public Authentication Authentication;
        [MessageBodyMember(Namespace = "", Order = 0), XmlElement(Form = XmlSchemaForm.Unqualified)] public string queryRequestXml;
    }

    [MessageContract(WrapperName = "queryDeliveryResponse", WrapperNamespace = Ns.Service, IsWrapped = true)]
    public class queryDeliveryResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0), XmlElement(Form = XmlSchemaForm.Unqualified)] public QueryResponse @return;
    }

    // The operations nothing calls.
    [MessageContract] public class cancelDeliveryRequest { }
    [MessageContract] public class cancelDeliveryResponse { }
    [MessageContract] public class pauseDeliveryRequest { }
    [MessageContract] public class pauseDeliveryResponse { }
    [MessageContract] public class sendWapPushDeliveryRequest { }
    [MessageContract] public class sendWapPushDeliveryResponse { }
    [MessageContract] public class unPauseDeliveryRequest { }
    [MessageContract] public class unPauseDeliveryResponse { }
}
