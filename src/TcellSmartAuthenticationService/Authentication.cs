namespace SMSCenter.TcellSmartAuthenticationService {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:SPGW", ConfigurationName="TcellSmartAuthenticationService.Authentication")]
    public interface Authentication {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://spgw.turkcell.com.tr/service/createsession", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="sessionId")]
        string createSession(string spId, string serviceVariantId, string password);
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="http://spgw.turkcell.com.tr/service/createsession", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SMSCenter.TcellSmartAuthenticationService.createSessionResponse1 createSession1(SMSCenter.TcellSmartAuthenticationService.createSessionRequest1 request);
    }
}
