// Stand-in for the 3Pay billing service (the SOAP 1.1 service SaleServiceSoapClient calls), served on the
// shared HTTP host under /billing/. A sale gets an order id made here and is kept unpaid: no sale is ever
// paid. GetSaleResult and ResumeSaleWithOtp answer the kept order; any other call is a SOAP fault.
// Each call is a line in billing/calls.log.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Linq;

namespace SMSCenter.Stubs
{
    public class BillingServer
    {
        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace ns = "http://tempuri.org/";
        private readonly ConcurrentDictionary<Guid, string> orders = new ConcurrentDictionary<Guid, string>();
        private readonly string folder;

        public BillingServer(string folder)
        {
            this.folder = folder;
        }

        public HttpReply Serve(HttpRequest request)
        {
            HttpServer.Keep(folder, "calls.log", request.Body);
            XElement call = XDocument.Parse(request.Body).Root.Element(soap + "Body").Elements().First();
            string op = call.Name.LocalName;
            Guid orderId;
            switch (op)
            {
                case "SaleWithConfirm":
                case "SaleWithoutConfirm":
                case "SaleWithoutConfirmTest":
                case "StartSaleWithOtp":
                    orderId = Guid.NewGuid();
                    orders[orderId] = (string)call.Element(ns + "input")?.Element(ns + "MSISDN") ?? "";
                    break;
                case "GetSaleResult":
                case "ResumeSaleWithOtp":
                    orderId = Guid.Parse((string)call.Element(ns + "orderId"));
                    if (!orders.ContainsKey(orderId)) return fault("no order " + orderId);
                    break;
                default:
                    return fault(op + " is not served by the stand-in");
            }
            return new HttpReply(envelope(new XElement(ns + op + "Response", new XElement(ns + op + "Result",
                new XElement(ns + "OrderId", orderId), new XElement(ns + "IsPaid", false),
                new XElement(ns + "Message", "order " + orderId + " for " + orders[orderId] + " is not paid")))).ToString());
        }

        private static HttpReply fault(string text)
        {
            return new HttpReply(envelope(new XElement(soap + "Fault", new XElement("faultcode", "soap:Client"),
                new XElement("faultstring", text))).ToString(), null, 500);
        }

        private static XElement envelope(XElement body)
        {
            return new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", body));
        }
    }
}
