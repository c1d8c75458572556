// The generated contract and data types that SaleServiceSoapClient.cs names and that are missing from the
// first commit: the contract follows the client's calls; the members of the sale's token, input and output
// are the least a sale needs (the 3Pay settings in Variable.cs: user code, pin, service id); the other
// data types carry none, as nothing reads them.
namespace SMSCenter.MikroOdeme3Pay {
    using System.ServiceModel;
    using System.Xml.Serialization;

    /// <summary>
    /// ConfigurationName is the contract name that an endpoint in the client configuration must
    /// name; Namespace sets the XML namespace of the messages.
    /// </summary>
    [ServiceContract(Namespace="http://tempuri.org/", ConfigurationName="MikroOdeme3Pay.SaleServiceSoap")]
    public interface SaleServiceSoap {

        /// <summary>
        /// Action is the SOAPAction sent with the call, and ReplyAction "*" accepts a reply with
        /// any action. XmlSerializerFormat makes XmlSerializer read and write the bodies, and
        /// SupportFaults lets SOAP faults reach the caller as exceptions.
        /// </summary>
        [OperationContract(Action="http://tempuri.org/SaleWithConfirm", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleOutput SaleWithConfirm(MAuthToken token, MSaleInput input);

        [OperationContract(Action="http://tempuri.org/SaleWithoutConfirm", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleOutput SaleWithoutConfirm(MAuthToken token, MSaleInput input);

        /// <summary>
        /// Same input and output as SaleWithoutConfirm; only the action name differs.
        /// </summary>
        [OperationContract(Action="http://tempuri.org/SaleWithoutConfirmTest", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleOutput SaleWithoutConfirmTest(MAuthToken token, MSaleInput input);

        /// <summary>
        /// Looks a sale up by the Guid that an earlier MSaleOutput returned in OrderId.
        /// </summary>
        [OperationContract(Action="http://tempuri.org/GetSaleResult", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleOutput GetSaleResult(MAuthToken token, System.Guid orderId);

        /// <summary>
        /// Looks a sale up by a string key instead of the order Guid.
        /// </summary>
        [OperationContract(Action="http://tempuri.org/GetSaleResultMPAY", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleOutput GetSaleResultMPAY(MAuthToken token, string MPAY);

        /// <summary>
        /// Same lookup as GetSaleResult, but it answers with the MSaleResult type, which carries no
        /// members here.
        /// </summary>
        [OperationContract(Action="http://tempuri.org/GetSaleResult2", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleResult GetSaleResult2(MAuthToken token, System.Guid orderId);

        [OperationContract(Action="http://tempuri.org/QueryMicroPayments", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MQueryOutput QueryMicroPayments(MAuthToken token, MQueryInput input);

        [OperationContract(Action="http://tempuri.org/SaleWithTicket", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleTicketOutput SaleWithTicket(MAuthToken token, MSaleTicketInput input);

        [OperationContract(Action="http://tempuri.org/CancelTicket", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MResult CancelTicket(MAuthToken token, System.Guid ticketObjectId);

        [OperationContract(Action="http://tempuri.org/CheckTicket", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MResult CheckTicket(MAuthToken token, System.Guid ticketObjectId);

        /// <summary>
        /// This is the only operation that takes no MAuthToken.
        /// </summary>
        [OperationContract(Action="http://tempuri.org/GetBokuPricePoints", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        string GetBokuPricePoints(string country);

        /// <summary>
        /// Uses its own token and output types (MAuthToken1, MSaleOutput1), so an MAuthToken built
        /// for the other calls cannot be passed here.
        /// </summary>
        [OperationContract(Action="http://tempuri.org/CreditCardProxy", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleOutput1 CreditCardProxy(MAuthToken1 token, CreditCardProxyInput input);

        /// <summary>
        /// Works in two steps with ResumeSaleWithOtp, which takes an order Guid and the one-time
        /// code.
        /// </summary>
        [OperationContract(Action="http://tempuri.org/StartSaleWithOtp", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleOutput StartSaleWithOtp(MAuthToken token, MSaleInput input);

        [OperationContract(Action="http://tempuri.org/ResumeSaleWithOtp", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        MSaleOutput ResumeSaleWithOtp(MAuthToken token, System.Guid orderId, string otp);

        [OperationContract(Action="http://tempuri.org/CreateTicketForMsisdnForwarding", ReplyAction="*")]
        [XmlSerializerFormat(SupportFaults=true)]
        TicketOutput CreateTicketForMsisdnForwarding(MAuthToken token, string redirectUrl);
    }

    [XmlType(Namespace="http://tempuri.org/")]
    public partial class MAuthToken {
        /// <summary>
        /// XmlSerializer writes these public fields as elements in declaration order, in the
        /// namespace given by XmlType.
        /// </summary>
        public string UserCode;
        public string Pin;
    }

    [XmlType(Namespace="http://tempuri.org/")]
    public partial class MSaleInput {
        /// <summary>
        /// ServiceId and MSISDN are plain strings, so the caller's formatting is sent unchanged.
        /// </summary>
        public string ServiceId;
        public string MSISDN;
        /// <summary>
        /// A decimal, so amounts are not rounded by binary floating point on the way to XML.
        /// </summary>
        public decimal Amount;
    }

    [XmlType(Namespace="http://tempuri.org/")]
    public partial class MSaleOutput {
        /// <summary>
        /// OrderId is the key for the GetSaleResult and ResumeSaleWithOtp calls; IsPaid and Message
        /// report the outcome.
        /// </summary>
        public System.Guid OrderId;
        public bool IsPaid;
        public string Message;
    }

    public partial class MAuthToken1 {
    }

    public partial class MSaleOutput1 {
    }

    public partial class MSaleResult {
    }

    public partial class MQueryInput {
    }

    public partial class MQueryOutput {
    }

    public partial class MSaleTicketInput {
    }

    public partial class MSaleTicketOutput {
    }

    public partial class MResult {
    }

    public partial class CreditCardProxyInput {
    }

    public partial class TicketOutput {
    }
}
