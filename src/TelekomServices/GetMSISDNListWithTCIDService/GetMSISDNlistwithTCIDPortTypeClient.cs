// The client and message types of the Telekom MSISDN-by-TCID contract (GetMSISDNlistwithTCIDPortType.cs),
// written from their callers; the caller builds the binding and the address.
namespace SMSCenter.TelekomServices.GetMSISDNListWithTCIDService {
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://schemas.xmlsoap.org/soap/envelope/")]
    public partial class Fault {
        /// <summary>
        /// Unqualified form writes faultcode and faultstring with no namespace, the way SOAP 1.1
        /// places the children of a Fault element, while the Fault type itself sits in the envelope
        /// namespace.
        /// </summary>
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public string faultcode;
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public string faultstring;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations")]
    public partial class RequestHeaderType {
        /// <summary>
        /// The header members are plain strings sent as given; this client sets none of them, and a
        /// member left null is left out of the XML.
        /// </summary>
        public string BusinessProcessId;
        public string System;
        public string Tid;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations")]
    public partial class ResponseHeaderType {
        public string Tid;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations")]
    public partial class getMSISDNlistwithTCIDRequestType {
        public string TCID;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations")]
    public partial class getMSISDNlistwithTCIDRequest {
        public RequestHeaderType RequestHeader;
        public getMSISDNlistwithTCIDRequestType RequestBody;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations")]
    public partial class getMSISDNlistwithTCIDReplyBodyType {
        /// <summary>
        /// Flattened array: each number arrives as its own sibling MSISDN_LIST element with no
        /// wrapping element, so three such elements give an array of length three.
        /// </summary>
        [XmlElement("MSISDN_LIST")] public string[] MSISDN_LIST;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations")]
    public partial class getMSISDNlistwithTCIDReply {
        public ResponseHeaderType ResponseHeader;
        public getMSISDNlistwithTCIDReplyBodyType ReplyBody;
    }

    [MessageContract(IsWrapped=false)]
    public partial class getMSISDNlistwithTCIDRequest1 {
        /// <summary>
        /// With IsWrapped false the single body member is the whole SOAP body, so
        /// getMSISDNlistwithTCIDRequest is sent as is, with no operation wrapper around it.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations", Order=0)]
        public getMSISDNlistwithTCIDRequest getMSISDNlistwithTCIDRequest;
        public getMSISDNlistwithTCIDRequest1() { }
        public getMSISDNlistwithTCIDRequest1(getMSISDNlistwithTCIDRequest request) { this.getMSISDNlistwithTCIDRequest = request; }
    }

    [MessageContract(IsWrapped=false)]
    public partial class getMSISDNlistwithTCIDResponse {
        [MessageBodyMember(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations", Order=0)]
        public getMSISDNlistwithTCIDReply getMSISDNlistwithTCIDReply;
    }

    public partial class GetMSISDNlistwithTCIDPortTypeClient : ClientBase<GetMSISDNlistwithTCIDPortType>, GetMSISDNlistwithTCIDPortType {
        public GetMSISDNlistwithTCIDPortTypeClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        /// <summary>
        /// Explicit interface member that hands the message straight to the channel; it stays off
        /// the class's public surface, so callers use the unwrapped overload below.
        /// </summary>
        getMSISDNlistwithTCIDResponse GetMSISDNlistwithTCIDPortType.getMSISDNlistwithTCID(getMSISDNlistwithTCIDRequest1 request) {
            return Channel.getMSISDNlistwithTCID(request);
        }

        /// <summary>
        /// Wraps the request in the message contract, calls through the interface and unwraps the
        /// reply; a SOAP fault or transport failure comes out of the channel call as an exception,
        /// not as a null reply.
        /// </summary>
        public getMSISDNlistwithTCIDReply getMSISDNlistwithTCID(getMSISDNlistwithTCIDRequest request) {
            return ((GetMSISDNlistwithTCIDPortType)this).getMSISDNlistwithTCID(new getMSISDNlistwithTCIDRequest1(request)).getMSISDNlistwithTCIDReply;
        }
    }
}
