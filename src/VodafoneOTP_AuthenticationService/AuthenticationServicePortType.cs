namespace SMSCenter.VodafoneOTP_AuthenticationService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://authentication.services.system.sdf.oksijen.com", ConfigurationName="VodafoneOTP_AuthenticationService.AuthenticationServicePortType")]
    public interface AuthenticationServicePortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:authenticate", ReplyAction="urn:authenticateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(SMSCenter.VodafoneOTP_AuthenticationService.Exception1), Action="urn:authenticateException", Name="Exception")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneOTP_AuthenticationService.usernamePassword))]
        authenticateResponse authenticate(authenticateRequest request);
    }
}
