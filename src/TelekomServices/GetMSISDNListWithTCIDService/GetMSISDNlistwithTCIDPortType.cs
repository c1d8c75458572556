namespace SMSCenter.TelekomServices.GetMSISDNListWithTCIDService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.telvirix.com.tr/tpbs/TpbsCustomerOperations", ConfigurationName="TelekomServices.GetMSISDNListWithTCIDService.GetMSISDNlistwithTCIDPortType")]
    public interface GetMSISDNlistwithTCIDPortType {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="getMSISDNlistwithTCID", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(SMSCenter.TelekomServices.GetMSISDNListWithTCIDService.Fault), Action="getMSISDNlistwithTCID", Name="Fault", Namespace="http://schemas.xmlsoap.org/soap/envelope/")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SMSCenter.TelekomServices.GetMSISDNListWithTCIDService.getMSISDNlistwithTCIDResponse getMSISDNlistwithTCID(SMSCenter.TelekomServices.GetMSISDNListWithTCIDService.getMSISDNlistwithTCIDRequest1 request);
    }
}
