// The ASMX client of the Turkcell TCKN/MSISDN confirmation service and its types, written from their
// callers. Its address is the appSetting "TcellSmartConfirmTcknService" (no address is named in the code).
namespace SMSCenter.TcellSmartConfirmTcknService {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [WebServiceBinding(Name="toskaSecureMernisOperationsWsSoapBinding", Namespace="http://toska.turkcell.com.tr/")]
    public partial class toskaSecureMernisOperationsWs : SoapHttpClientProtocol {
        /// <summary>
        /// The method marked SoapHeader("tokenValue") sends this field as its SOAP header, so the
        /// session id must be set here before each call.
        /// </summary>
        public token tokenValue;

        public toskaSecureMernisOperationsWs() {
            // The address is read once, when the object is built; changing the appSetting later
            // does not affect existing instances.
            this.Url = System.Configuration.ConfigurationManager.AppSettings["TcellSmartConfirmTcknService"];
        }

        [SoapHeader("tokenValue")]
        [SoapDocumentMethod("", RequestNamespace="http://toska.turkcell.com.tr/", ResponseNamespace="http://toska.turkcell.com.tr/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Result confirmTcknMsisdn([XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long tckn, [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long msisdn) {
            // Invoke matches the arguments by position, so the order must follow the method's
            // parameters (tckn, then msisdn).
            object[] results = this.Invoke("confirmTcknMsisdn", new object[] { tckn, msisdn });
            // The reply holds one value, the "return" element, which is deserialized as Result.
            return (Result)results[0];
        }
    }

    [XmlRoot(Namespace="http://toska.turkcell.com.tr/", IsNullable=false)]
    public partial class token : SoapHeader {
        /// <summary>
        /// The only header content the service gets: the id of an open session.
        /// </summary>
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public string sessionId;
    }

    [XmlType(Namespace="http://toska.turkcell.com.tr/")]
    public partial class Result {
        /// <summary>
        /// errorCode and errorDescription describe a failure; resultCode holds the answer as a
        /// number.
        /// </summary>
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public int errorCode;
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public string errorDescription;
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public long resultCode;
    }

    public partial class confirmTcknMsisdnCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;
        internal confirmTcknMsisdnCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        /// <summary>
        /// RaiseExceptionIfNecessary rethrows the call's error, or throws if the call was
        /// cancelled, before the results array is read.
        /// </summary>
        public Result Result { get { this.RaiseExceptionIfNecessary(); return (Result)this.results[0]; } }
    }
}
