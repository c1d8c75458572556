namespace SMSCenter.MikroOdeme3Pay {
    using System.Diagnostics;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SaleServiceSoapClient : System.ServiceModel.ClientBase<SaleServiceSoap>, SaleServiceSoap {
        
        public SaleServiceSoapClient() {
        }
        
        public SaleServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SaleServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SaleServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SaleServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public MSaleOutput SaleWithConfirm(MikroOdeme3Pay.MAuthToken token, MikroOdeme3Pay.MSaleInput input) {
            return base.Channel.SaleWithConfirm(token, input);
        }
        
        public MSaleOutput SaleWithoutConfirm(MikroOdeme3Pay.MAuthToken token, MikroOdeme3Pay.MSaleInput input) {
            return base.Channel.SaleWithoutConfirm(token, input);
        }
        
        public MSaleOutput SaleWithoutConfirmTest(MikroOdeme3Pay.MAuthToken token, MikroOdeme3Pay.MSaleInput input) {
            return base.Channel.SaleWithoutConfirmTest(token, input);
        }
        
        public MSaleOutput GetSaleResult(MikroOdeme3Pay.MAuthToken token, System.Guid orderId) {
            return base.Channel.GetSaleResult(token, orderId);
        }
        
        public MSaleOutput GetSaleResultMPAY(MikroOdeme3Pay.MAuthToken token, string MPAY) {
            return base.Channel.GetSaleResultMPAY(token, MPAY);
        }
        
        public MikroOdeme3Pay.MSaleResult GetSaleResult2(MikroOdeme3Pay.MAuthToken token, System.Guid orderId) {
            return base.Channel.GetSaleResult2(token, orderId);
        }
        
        public MQueryOutput QueryMicroPayments(MikroOdeme3Pay.MAuthToken token, MQueryInput input) {
            return base.Channel.QueryMicroPayments(token, input);
        }
        
        public MSaleTicketOutput SaleWithTicket(MikroOdeme3Pay.MAuthToken token, MikroOdeme3Pay.MSaleTicketInput input) {
            return base.Channel.SaleWithTicket(token, input);
        }
        
        public MResult CancelTicket(MikroOdeme3Pay.MAuthToken token, System.Guid ticketObjectId) {
            return base.Channel.CancelTicket(token, ticketObjectId);
        }
        
        public MResult CheckTicket(MikroOdeme3Pay.MAuthToken token, System.Guid ticketObjectId) {
            return base.Channel.CheckTicket(token, ticketObjectId);
        }
        
        public string GetBokuPricePoints(string country) {
            return base.Channel.GetBokuPricePoints(country);
        }
        
        public MikroOdeme3Pay.MSaleOutput1 CreditCardProxy(MikroOdeme3Pay.MAuthToken1 token, CreditCardProxyInput input) {
            return base.Channel.CreditCardProxy(token, input);
        }
        
        public MikroOdeme3Pay.MSaleOutput StartSaleWithOtp(MikroOdeme3Pay.MAuthToken token, MikroOdeme3Pay.MSaleInput input) {
            return base.Channel.StartSaleWithOtp(token, input);
        }
        
        public MikroOdeme3Pay.MSaleOutput ResumeSaleWithOtp(MikroOdeme3Pay.MAuthToken token, System.Guid orderId, string otp) {
            return base.Channel.ResumeSaleWithOtp(token, orderId, otp);
        }
        
        public TicketOutput CreateTicketForMsisdnForwarding(MikroOdeme3Pay.MAuthToken token, string redirectUrl) {
            return base.Channel.CreateTicketForMsisdnForwarding(token, redirectUrl);
        }
    }
}
