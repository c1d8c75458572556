namespace SMSCenter.VodafoneTcknSmsService {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://service.bmsp.services.oksijen.com")]
    public class Authentication : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string userField;
        
        private string passwordField;
        
        private string sessionidField;
        
        private string serviceidField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string user {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
                this.RaisePropertyChanged("user");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
                this.RaisePropertyChanged("password");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string sessionid {
            get {
                return this.sessionidField;
            }
            set {
                this.sessionidField = value;
                this.RaisePropertyChanged("sessionid");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string serviceid {
            get {
                return this.serviceidField;
            }
            set {
                this.serviceidField = value;
                this.RaisePropertyChanged("serviceid");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TcknState))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MsisdnState))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SmsJobData))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CancelResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PauseResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendSmsResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QueryResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://model.bmsp.services.oksijen.com/xsd")]
    public class BaseModel : object, System.ComponentModel.INotifyPropertyChanged {

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://model.bmsp.services.oksijen.com/xsd")]
    public class TcknState : BaseModel {
        
        private int failedCountField;
        
        private bool failedCountFieldSpecified;
        
        private int successCountField;
        
        private bool successCountFieldSpecified;
        
        private string tcknField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=0)]
        public int failedCount {
            get {
                return this.failedCountField;
            }
            set {
                this.failedCountField = value;
                this.RaisePropertyChanged("failedCount");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool failedCountSpecified {
            get {
                return this.failedCountFieldSpecified;
            }
            set {
                this.failedCountFieldSpecified = value;
                this.RaisePropertyChanged("failedCountSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Order=1)]
        public int successCount {
            get {
                return this.successCountField;
            }
            set {
                this.successCountField = value;
                this.RaisePropertyChanged("successCount");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool successCountSpecified {
            get {
                return this.successCountFieldSpecified;
            }
            set {
                this.successCountFieldSpecified = value;
                this.RaisePropertyChanged("successCountSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=2)]
        public string tckn {
            get {
                return this.tcknField;
            }
            set {
                this.tcknField = value;
                this.RaisePropertyChanged("tckn");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://model.bmsp.services.oksijen.com/xsd")]
    public class MsisdnState : BaseModel {
        
        private string msisdnField;
        
        private string opaqueIdField;
        
        private string smsDeliveryDateField;
        
        private string smsRequestDateField;
        
        private string stateField;
        
        private string stateReasonField;
        
        private string tcknField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=0)]
        public string msisdn {
            get {
                return this.msisdnField;
            }
            set {
                this.msisdnField = value;
                this.RaisePropertyChanged("msisdn");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=1)]
        public string opaqueId {
            get {
                return this.opaqueIdField;
            }
            set {
                this.opaqueIdField = value;
                this.RaisePropertyChanged("opaqueId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=2)]
        public string smsDeliveryDate {
            get {
                return this.smsDeliveryDateField;
            }
            set {
                this.smsDeliveryDateField = value;
                this.RaisePropertyChanged("smsDeliveryDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=3)]
        public string smsRequestDate {
            get {
                return this.smsRequestDateField;
            }
            set {
                this.smsRequestDateField = value;
                this.RaisePropertyChanged("smsRequestDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=4)]
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
                this.RaisePropertyChanged("state");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=5)]
        public string stateReason {
            get {
                return this.stateReasonField;
            }
            set {
                this.stateReasonField = value;
                this.RaisePropertyChanged("stateReason");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=6)]
        public string tckn {
            get {
                return this.tcknField;
            }
            set {
                this.tcknField = value;
                this.RaisePropertyChanged("tckn");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://model.bmsp.services.oksijen.com/xsd")]
    public class SmsJobData : BaseModel {
        
        private MsisdnState msisdnStateField;
        
        private System.Nullable<SendViaType> sentViaField;
        
        private bool sentViaFieldSpecified;
        
        private string smsJobIdField;
        
        private TcknState tcknStateField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=0)]
        public MsisdnState msisdnState {
            get {
                return this.msisdnStateField;
            }
            set {
                this.msisdnStateField = value;
                this.RaisePropertyChanged("msisdnState");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=1)]
        public System.Nullable<SendViaType> sentVia {
            get {
                return this.sentViaField;
            }
            set {
                this.sentViaField = value;
                this.RaisePropertyChanged("sentVia");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sentViaSpecified {
            get {
                return this.sentViaFieldSpecified;
            }
            set {
                this.sentViaFieldSpecified = value;
                this.RaisePropertyChanged("sentViaSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=2)]
        public string smsJobId {
            get {
                return this.smsJobIdField;
            }
            set {
                this.smsJobIdField = value;
                this.RaisePropertyChanged("smsJobId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=3)]
        public TcknState tcknState {
            get {
                return this.tcknStateField;
            }
            set {
                this.tcknStateField = value;
                this.RaisePropertyChanged("tcknState");
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CancelResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PauseResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SendSmsResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QueryResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://model.bmsp.services.oksijen.com/xsd")]
    public class BaseResponse : BaseModel {
        
        private string errorMessageField;
        
        private string errorNameField;
        
        private string resultField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=0)]
        public string errorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                this.errorMessageField = value;
                this.RaisePropertyChanged("errorMessage");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=1)]
        public string errorName {
            get {
                return this.errorNameField;
            }
            set {
                this.errorNameField = value;
                this.RaisePropertyChanged("errorName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true, Order=2)]
        public string result {
            get {
                return this.resultField;
            }
            set {
                this.resultField = value;
                this.RaisePropertyChanged("result");
            }
        }
    }
}
