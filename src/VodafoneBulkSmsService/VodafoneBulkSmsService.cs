namespace SMSCenter.VodafoneBulkSmsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.bmsp.services.oksijen.com", ConfigurationName="VodafoneBulkSmsService.BMSPWebServicePortType")]
    public interface BMSPWebServicePortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelDelivery", ReplyAction="urn:cancelDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneBulkSmsService.BaseModel))]
        cancelDeliveryResponse cancelDelivery(cancelDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:pauseDelivery", ReplyAction="urn:pauseDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneBulkSmsService.BaseModel))]
        pauseDeliveryResponse pauseDelivery(pauseDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sendWapPushDelivery", ReplyAction="urn:sendWapPushDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneBulkSmsService.BaseModel))]
        sendWapPushDeliveryResponse sendWapPushDelivery(sendWapPushDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sendSmsDelivery", ReplyAction="urn:sendSmsDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneBulkSmsService.BaseModel))]
        sendSmsDeliveryResponse sendSmsDelivery(sendSmsDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:queryDelivery", ReplyAction="urn:queryDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneBulkSmsService.BaseModel))]
        queryDeliveryResponse queryDelivery(queryDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:unPauseDelivery", ReplyAction="urn:unPauseDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneBulkSmsService.BaseModel))]
        unPauseDeliveryResponse unPauseDelivery(unPauseDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:queryDeliveryV2", ReplyAction="urn:queryDeliveryV2Response")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneBulkSmsService.BaseModel))]
        queryDeliveryV2Response queryDeliveryV2(queryDeliveryV2Request request);
    }
}

namespace SMSCenter.VodafoneBulkSmsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://type.bmsp.services.oksijen.com/xsd")]
    public enum MessageType {
        
        SMS,
        
        MMS,
        
        WAP_PUSH,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://type.bmsp.services.oksijen.com/xsd")]
    public enum SendViaType {
        
        TCKN,
        
        MSISDN,
    }

}

namespace SMSCenter.VodafoneTcknSmsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.bmsp.services.oksijen.com", ConfigurationName="VodafoneTcknSmsService.BMSPWebServicePortType")]
    public interface BMSPWebServicePortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:cancelDelivery", ReplyAction="urn:cancelDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneTcknSmsService.BaseModel))]
        cancelDeliveryResponse cancelDelivery(cancelDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:pauseDelivery", ReplyAction="urn:pauseDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneTcknSmsService.BaseModel))]
        pauseDeliveryResponse pauseDelivery(pauseDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sendWapPushDelivery", ReplyAction="urn:sendWapPushDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneTcknSmsService.BaseModel))]
        sendWapPushDeliveryResponse sendWapPushDelivery(sendWapPushDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:sendSmsDelivery", ReplyAction="urn:sendSmsDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneTcknSmsService.BaseModel))]
        sendSmsDeliveryResponse sendSmsDelivery(sendSmsDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:queryDelivery", ReplyAction="urn:queryDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneTcknSmsService.BaseModel))]
        queryDeliveryResponse queryDelivery(queryDeliveryRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:unPauseDelivery", ReplyAction="urn:unPauseDeliveryResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(SMSCenter.VodafoneTcknSmsService.BaseModel))]
        unPauseDeliveryResponse unPauseDelivery(unPauseDeliveryRequest request);
    }
}

namespace SMSCenter.VodafoneTcknSmsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1064.2")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://type.bmsp.services.oksijen.com/xsd")]
    public enum SendViaType {
        
        TCKN,
        
        MSISDN,
    }
}
