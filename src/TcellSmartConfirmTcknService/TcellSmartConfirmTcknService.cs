namespace SMSCenter.TcellSmartConfirmTcknService {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.17929")]
    public delegate void confirmTcknMsisdnCompletedEventHandler(object sender, confirmTcknMsisdnCompletedEventArgs e);
}
