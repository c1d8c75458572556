namespace SMSCenter.TelekomServices.GetCustomerInfoQueryService {
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.telvirix.com.tr/CompositeCustomerQueryOperations", ConfigurationName="TelekomServices.GetCustomerInfoQueryService.GetCustomerInfoQueryPort")]
    public interface GetCustomerInfoQueryPort {
        
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="getCustomerInfoQuery", ReplyAction="*")]
        [System.ServiceModel.FaultContractAttribute(typeof(SMSCenter.TelekomServices.GetCustomerInfoQueryService.Fault), Action="getCustomerInfoQuery", Name="Fault", Namespace="http://schemas.xmlsoap.org/soap/envelope/")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SMSCenter.TelekomServices.GetCustomerInfoQueryService.getCustomerInfoQueryResponse getCustomerInfoQuery(SMSCenter.TelekomServices.GetCustomerInfoQueryService.getCustomerInfoQueryRequest request);
    }
}
