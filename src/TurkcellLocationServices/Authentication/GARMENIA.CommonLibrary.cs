namespace SMSCenter.TurkcellLocationServices.Authentication {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://turkcellteknoloji.com.tr/LBM/AuthenticationWs", ConfigurationName="TurkcellLocationServices.Authentication.AuthenticationWs")]
    public interface AuthenticationWs {
        
        [System.ServiceModel.OperationContractAttribute(Action="authenticate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        authenticateResponse authenticate(authenticateRequest request);
    }
}

namespace SMSCenter.TurkcellLocationServices.Campaign {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://turkcellteknoloji.com.tr/LBM/CampaignWs", ConfigurationName="TurkcellLocationServices.Campaign.CampaignWs")]
    public interface CampaignWs {
        
        [System.ServiceModel.OperationContractAttribute(Action="registerCampaign", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        registerCampaignResponse registerCampaign(registerCampaignRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="readCampaign", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        readCampaignResponse readCampaign(readCampaignRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="editCampaign", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        editCampaignResponse editCampaign(editCampaignRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="deleteCampaign", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        deleteCampaignResponse deleteCampaign(deleteCampaignRequest request);
    }
}

namespace SMSCenter.TurkcellLocationServices.KristalQuery {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservices.harita.turkcellteknoloji.com/", ConfigurationName="TurkcellLocationServices.KristalQuery.KristalQueryArea")]
    public interface KristalQueryArea {
        
        [System.ServiceModel.OperationContractAttribute(Action="process", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        processResponse process(processRequest request);
    }
}

namespace SMSCenter.TurkcellLocationServices.Msisdn {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://turkcellteknoloji.com.tr/LBM/MsisdnWs", ConfigurationName="TurkcellLocationServices.Msisdn.MsisdnWs")]
    public interface MsisdnWs {
        
        [System.ServiceModel.OperationContractAttribute(Action="uploadMsisdn", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        uploadMsisdnResponse uploadMsisdn(uploadMsisdnRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getMsisdnCount", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getMsisdnCountResponse getMsisdnCount(getMsisdnCountRequest request);
    }
}

namespace SMSCenter.TurkcellServices.GetCounter {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/getCounter", ConfigurationName="TurkcellServices.GetCounter.GetCounterWebService")]
    public interface GetCounterWebService {
        
        [System.ServiceModel.OperationContractAttribute(Action="getCounter", ReplyAction="http://www.turkcell.com.tr/sms/webservices/getCounter/GetCounterWebService/get" +
            "CounterResponse")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        string getCounter(string @string);
    }
}

namespace SMSCenter.TurkcellServices.GetStatus {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/getstatus", ConfigurationName="TurkcellServices.GetStatus.GetStatus")]
    public interface GetStatus {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.turkcell.com.tr/sms/webservices/getstatus/GetStatus/getStatusRequest", ReplyAction="http://www.turkcell.com.tr/sms/webservices/getstatus/GetStatus/getStatusResponse")]
        getStatusResponse getStatus(getStatusRequest request);
    }
}

namespace SMSCenter.TurkcellServices.Register {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/register", ConfigurationName="TurkcellServices.Register.Register")]
    public interface Register {
        
        [System.ServiceModel.OperationContractAttribute(Action="register", ReplyAction="http://www.turkcell.com.tr/sms/webservices/register/Register/registerRes" +
            "ponse")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        string register(string @string);
    }
}

namespace SMSCenter.TurkcellServices.SendConcat {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/sendconcat", ConfigurationName="TurkcellServices.SendConcat.SendConcat")]
    public interface SendConcat {
        
        [System.ServiceModel.OperationContractAttribute(Action="sendConcat", ReplyAction="http://www.turkcell.com.tr/sms/webservices/sendconcat/SendConcat/sendCo" +
            "ncatResponse")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        string sendConcat(string @string);
    }
}

namespace SMSCenter.TurkcellServices.SendSms {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/sendsms", ConfigurationName="TurkcellServices.SendSms.SendSMS")]
    public interface SendSMS {
        
        [System.ServiceModel.OperationContractAttribute(Action="sendSMS", ReplyAction="http://www.turkcell.com.tr/sms/webservices/sendsms/SendSMS/sendSMSRespon" +
            "se")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        string sendSMS(string @string);
    }
}

namespace SMSCenter.TurkcellServices.SendSmsWithTcNo {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/sendSmsWithTC", ConfigurationName="TurkcellServices.SendSmsWithTcNo.SendSmsWithTCWebService")]
    public interface SendSmsWithTCWebService {
        
        [System.ServiceModel.OperationContractAttribute(Action="sendSmsWithTCNo", ReplyAction="http://www.turkcell.com.tr/sms/webservices/sendSmsWithTC/SendSms" +
            "WithTCWebService/sendSmsWithTCNoResponse")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        string sendSmsWithTCNo(string @string);
    }
}

namespace SMSCenter.TurkcellServices.SendSmsWithVergiNo {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/sendSmsWithTaxNo", ConfigurationName="TurkcellServices.SendSmsWithVergiNo.SendSmsWithTaxNoWebService")]
    public interface SendSmsWithTaxNoWebService {
        
        [System.ServiceModel.OperationContractAttribute(Action="sendSmsWithTaxNo", ReplyAction="*")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        string sendSmsWithTaxNo(string @string);
    }
}

namespace SMSCenter.TurkcellServices.SendWapPush {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/sendwappush", ConfigurationName="TurkcellServices.SendWapPush.SendWapPushPort")]
    public interface SendWapPushPort {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc, Use=System.ServiceModel.OperationFormatUse.Encoded, SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        string sendWapPush(string @string);
    }
}

namespace SMSCenter.TurkcellSgsServices.GetStatus {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/getstatus", ConfigurationName="TurkcellSgsServices.GetStatus.GetStatus")]
    public interface GetStatus {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.turkcell.com.tr/sms/webservices/getstatus/GetStatus/getStatusRequest", ReplyAction="http://www.turkcell.com.tr/sms/webservices/getstatus/GetStatus/getStatusResponse")]
        getStatusResponse getStatus(getStatusRequest request);
    }
}

namespace SMSCenter.TurkcellSgsServices.Register {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/register", ConfigurationName="TurkcellSgsServices.Register.Register")]
    public interface Register {
        
        [System.ServiceModel.OperationContractAttribute(Action="register", ReplyAction="http://www.turkcell.com.tr/sms/webservices/register/Register/registerRes" +
            "ponse")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        string register(string @string);
    }
}

namespace SMSCenter.TurkcellSgsServices.SendConcat {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/sendconcat", ConfigurationName="TurkcellSgsServices.SendConcat.SendConcat")]
    public interface SendConcat {
        
        [System.ServiceModel.OperationContractAttribute(Action="sendConcat", ReplyAction="http://www.turkcell.com.tr/sms/webservices/sendconcat/SendConcat/sendCo" +
            "ncatResponse")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        string sendConcat(string @string);
    }
}

namespace SMSCenter.TurkcellSgsServices.SendSMS {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.turkcell.com.tr/sms/webservices/sendsms", ConfigurationName="TurkcellSgsServices.SendSMS.SendSMS")]
    public interface SendSMS {
        
        [System.ServiceModel.OperationContractAttribute(Action="sendSMS", ReplyAction="http://www.turkcell.com.tr/sms/webservices/sendsms/SendSMS/sendSMSRespon" +
            "se")]
        [System.ServiceModel.DataContractFormatAttribute(Style=System.ServiceModel.OperationFormatStyle.Rpc)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="result")]
        string sendSMS(string @string);
    }
}
