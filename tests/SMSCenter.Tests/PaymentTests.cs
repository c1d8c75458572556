/*
 * Calls the payment SOAP client's SaleWithConfirm and then GetSaleResult for the returned order,
 * using the credentials and service id from MainSystem.Context.Variables. The billing service used
 * in the tests is expected to leave the order unpaid and echo the phone number in its result
 * message.
 */
using System;
using SMSCenter.MikroOdeme3Pay;
using Xunit;

namespace SMSCenter.Tests
{
    /// <summary>The 3Pay payment client, through the program's App.config endpoint, against the billing stand-in.</summary>
    [Collection("system")]
    public class PaymentTests
    {
        public PaymentTests(SystemFixture system) { }

        [Fact]
        public void SaleThroughThePaymentClientComesBackUnpaid()
        {
            SaleServiceSoapClient client = new SaleServiceSoapClient();
            MAuthToken token = new MAuthToken { UserCode = MainSystem.Context.Variables.PAYUserCode, Pin = MainSystem.Context.Variables.PAYPin };
            MSaleOutput sale = client.SaleWithConfirm(token, new MSaleInput { ServiceId = MainSystem.Context.Variables.PAYTcellServiceId, MSISDN = "905321234567", Amount = 10 });
            // The result is looked up by the OrderId from the sale.
            MSaleOutput result = client.GetSaleResult(token, sale.OrderId);
            // The client is closed after both calls, before any assertion can throw.
            client.Close();

            Assert.NotEqual(Guid.Empty, sale.OrderId);
            Assert.False(sale.IsPaid);
            Assert.Equal(sale.OrderId, result.OrderId);
            Assert.False(result.IsPaid);
            Assert.Contains("905321234567", result.Message);
        }
    }
}
