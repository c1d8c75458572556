// The client and message types of the Telekom customer-info contract (GetCustomerInfoQueryPort.cs),
// written from their callers; the caller builds the binding and the address.
namespace SMSCenter.TelekomServices.GetCustomerInfoQueryService {
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://schemas.xmlsoap.org/soap/envelope/")]
    public partial class Fault {
        /// <summary>
        /// Reads faultcode and faultstring, the two unqualified elements of a SOAP 1.1 fault in the
        /// envelope namespace.
        /// </summary>
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public string faultcode;
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public string faultstring;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations")]
    public partial class RequestHeaderType {
        /// <summary>
        /// Header fields the request carries; Tid is also returned in ResponseHeaderType.
        /// </summary>
        public string BusinessProcessId;
        public string System;
        public string Tid;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations")]
    public partial class ResponseHeaderType {
        public string Tid;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations")]
    public partial class getCustomerInfoQueryRequestBodyType {
        /// <summary>
        /// The body carries both identifiers as strings; nothing here requires either one to be
        /// set.
        /// </summary>
        public string Msisdn;
        public string TCID;
    }

    [XmlType(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations")]
    public partial class getCustomerInfoQueryResponseBodyType {
        /// <summary>
        /// ResultCode is a string, so the caller compares it as text.
        /// </summary>
        public string ResultCode;
        public string ResultMessage;
    }

    [MessageContract(IsWrapped=false)]
    public partial class getCustomerInfoQueryRequest {
        /// <summary>
        /// IsWrapped=false puts RequestHeader into the SOAP Header and RequestBody straight into
        /// the Body, with no wrapping operation element.
        /// </summary>
        [MessageHeader(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations")] public RequestHeaderType RequestHeader;
        [MessageBodyMember(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations", Order=0)] public getCustomerInfoQueryRequestBodyType RequestBody;
        /// <summary>
        /// The parameterless constructor lets the types be created empty; the second one fills both
        /// parts at once.
        /// </summary>
        public getCustomerInfoQueryRequest() { }
        public getCustomerInfoQueryRequest(RequestHeaderType header, getCustomerInfoQueryRequestBodyType body) { RequestHeader = header; RequestBody = body; }
    }

    [MessageContract(IsWrapped=false)]
    public partial class getCustomerInfoQueryResponse {
        /// <summary>
        /// The reply is split the same way: ResponseHeader from the SOAP Header, ResponseBody from
        /// the Body.
        /// </summary>
        [MessageHeader(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations")] public ResponseHeaderType ResponseHeader;
        [MessageBodyMember(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations", Order=0)] public getCustomerInfoQueryResponseBodyType ResponseBody;
    }

    public partial class GetCustomerInfoQueryPortClient : ClientBase<GetCustomerInfoQueryPort>, GetCustomerInfoQueryPort {
        /// <summary>
        /// No parameterless constructor is given, so every client must receive its binding and
        /// address from the caller.
        /// </summary>
        public GetCustomerInfoQueryPortClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        /// <summary>
        /// An explicit interface implementation, so callers of the class see only the header, body
        /// and out form below.
        /// </summary>
        getCustomerInfoQueryResponse GetCustomerInfoQueryPort.getCustomerInfoQuery(getCustomerInfoQueryRequest request) {
            return Channel.getCustomerInfoQuery(request);
        }

        public ResponseHeaderType getCustomerInfoQuery(RequestHeaderType RequestHeader, getCustomerInfoQueryRequestBodyType RequestBody, out getCustomerInfoQueryResponseBodyType ResponseBody) {
            // The cast to the interface is needed to reach the explicit implementation above,
            // which does the actual channel call.
            getCustomerInfoQueryResponse response = ((GetCustomerInfoQueryPort)this).getCustomerInfoQuery(new getCustomerInfoQueryRequest(RequestHeader, RequestBody));
            ResponseBody = response.ResponseBody;
            // The response body comes back through the out parameter, and the header is the return
            // value.
            return response.ResponseHeader;
        }
    }
}
