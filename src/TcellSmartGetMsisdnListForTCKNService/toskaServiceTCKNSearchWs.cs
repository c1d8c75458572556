// The ASMX client of the Turkcell TCKN search service and its types, written from their callers. Its
// address is the appSetting "TcellSmartGetMsisdnListForTCKNService" (no address is named in the code).
namespace SMSCenter.TcellSmartGetMsisdnListForTCKNService {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [WebServiceBinding(Name="toskaServiceTCKNSearchWsSoapBinding", Namespace="http://toska.turkcell.com.tr/")]
    public partial class toskaServiceTCKNSearchWs : SoapHttpClientProtocol {
        /// <summary>
        /// The method marked SoapHeader("tokenValue") sends this field as its SOAP header, so the
        /// session id must be set here before each call.
        /// </summary>
        public token tokenValue;

        public toskaServiceTCKNSearchWs() {
            // The address is read once, when the object is built; a later change to the appSetting
            // does not reach existing instances.
            this.Url = System.Configuration.ConfigurationManager.AppSettings["TcellSmartGetMsisdnListForTCKNService"];
        }

        [SoapHeader("tokenValue")]
        [SoapDocumentMethod("", RequestNamespace="http://toska.turkcell.com.tr/", ResponseNamespace="http://toska.turkcell.com.tr/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("return", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public TCKNResult getMsisdnListForTCKN([XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] long tckn, [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] int count) {
            // The arguments go by position as tckn, then count; count is passed to the service
            // unchanged.
            object[] results = this.Invoke("getMsisdnListForTCKN", new object[] { tckn, count });
            // The reply holds one value, the "return" element, which is deserialized as
            // TCKNResult.
            return (TCKNResult)results[0];
        }
    }

    [XmlRoot(Namespace="http://toska.turkcell.com.tr/", IsNullable=false)]
    public partial class token : SoapHeader {
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public string sessionId;
    }

    [XmlType(Namespace="http://toska.turkcell.com.tr/")]
    public partial class TCKNResult {
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public int errorCode;
        [XmlElement(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public string errorDescription;
        /// <summary>
        /// An XmlElement on an array makes each item a repeated resultCode element with no wrapping
        /// element, so the list comes back as a long per element.
        /// </summary>
        [XmlElement("resultCode", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] public long[] resultCode;
    }

    public partial class getMsisdnListForTCKNCompletedEventArgs : AsyncCompletedEventArgs {
        private readonly object[] results;
        internal getMsisdnListForTCKNCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        /// <summary>
        /// RaiseExceptionIfNecessary throws the stored error, or a cancellation, before the results
        /// array is read.
        /// </summary>
        public TCKNResult Result { get { this.RaiseExceptionIfNecessary(); return (TCKNResult)this.results[0]; } }
    }
}
