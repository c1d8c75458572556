// Stand-in for the Vodafone services, on the shared HTTP host under /vodafone/:
// - /vodafone/form: the form POST (action=sendText); answers "00 <id>", or "04 ORIGINATOR REQUIRED" when the
//   originator is empty; one line per post in form.log.
// - /vodafone/bulk, /vodafone/tckn (SOAP 1.1, the WCF clients) and /vodafone/vftr (SOAP 1.2): sendSmsDelivery
//   takes the <sendMessage> XML (Authentication header, receivers by msisdn or tckn) and answers SUCCESS with a
//   new smsJobId, or FAIL when the originator or the companyId is empty; queryDelivery/queryDeliveryV2 answer
//   the job's receivers: a number ending in 0 is NOT_DELIVERED (a TCKN: no success), the others DELIVERED.
//   One line per request in soap.log.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Xml;

namespace SMSCenter.Stubs
{
    public class VodafoneServer
    {
        private const string Service = "http://service.bmsp.services.oksijen.com";
        private readonly string folder;
        private readonly ConcurrentDictionary<string, string[]> jobs = new ConcurrentDictionary<string, string[]>();
        private int count;

        public VodafoneServer(string folder)
        {
            this.folder = folder;
        }

        /// <summary>An id made of the time and a running number, so ids go on after a restart.</summary>
        private string newId()
        {
            return DateTime.UtcNow.ToString("yyMMddHHmmss") + (Interlocked.Increment(ref count) % 1000).ToString("000");
        }

        public HttpReply Serve(HttpRequest request)
        {
            if (request.Path.StartsWith("/vodafone/form", StringComparison.OrdinalIgnoreCase)) return form(request);
            return soap(request);
        }

        private HttpReply form(HttpRequest request)
        {
            Dictionary<string, string> fields = request.Body.Split('&').Where(p => p.Length > 0)
                .Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
            string get(string key) => fields.TryGetValue(key, out string value) ? value : "";
            string answer = get("action") != "sendText" ? "01 UNKNOWN ACTION"
                : get("originator") == "" ? "04 ORIGINATOR REQUIRED" : "00 " + newId();
            HttpServer.Keep(folder, "form.log", string.Join("\t", DateTime.UtcNow.ToString("o"), string.Join("&", fields.Select(f => f.Key + "=" + f.Value)), answer));
            return new HttpReply(answer, "text/plain");
        }

        private HttpReply soap(HttpRequest request)
        {
            XmlDocument envelope = new XmlDocument();
            envelope.LoadXml(request.Body);
            string soapNs = envelope.DocumentElement.NamespaceURI;
            XmlElement operation = envelope.DocumentElement.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == "Body").ChildNodes.OfType<XmlElement>().First();
            XmlElement auth = envelope.GetElementsByTagName("Authentication", Service).OfType<XmlElement>().FirstOrDefault();
            // The user is an attribute of the Authentication header, or a child element ("user", or the field
            // "userField") where Mono's WCF client writes the header with the DataContractSerializer.
            string user = auth == null ? "" : auth.GetAttribute("user", Service)
                + auth.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "user" || e.LocalName == "userField").Select(e => e.InnerText).FirstOrDefault();
            XmlDocument inner = new XmlDocument();
            inner.LoadXml(operation.ChildNodes.OfType<XmlElement>().First().InnerText.Trim());
            string text(string name) => inner.DocumentElement[name] == null ? "" : inner.DocumentElement[name].InnerText;

            string answer;
            if (operation.LocalName == "sendSmsDelivery")
            {
                string[] receivers = inner.GetElementsByTagName("receiver").OfType<XmlElement>().Select(r => (r["msisdn"] ?? r["tckn"]).InnerText).ToArray();
                if (text("originator") == "" || text("companyId") == "")
                {
                    answer = "<errorMessage>" + (text("originator") == "" ? "originator" : "companyId") + " is required</errorMessage><errorName>INVALID_PARAMETER</errorName><result>FAIL</result>";
                }
                else
                {
                    string id = newId();
                    jobs[id] = receivers;
                    answer = "<result>SUCCESS</result><smsJobId>" + id + "</smsJobId>";
                }
            }
            else
            {
                string id = text("smsJobId").Trim();
                string[] receivers;
                if (!jobs.TryGetValue(id, out receivers))
                {
                    answer = "<errorMessage>no job " + SecurityElement.Escape(id) + "</errorMessage><errorName>JOB_NOT_FOUND</errorName><result>FAIL</result>";
                }
                else if (operation.LocalName == "queryDeliveryV2")
                {
                    answer = "<result>SUCCESS</result>" + string.Concat(receivers.Select(r => "<smsJobData><msisdnState><msisdn>" + r + "</msisdn><smsDeliveryDate>"
                        + DateTime.UtcNow.ToString("dd.MM.yyyy HH:mm:ss") + "</smsDeliveryDate><state>" + (r.EndsWith("0") ? "NOT_DELIVERED" : "DELIVERED")
                        + "</state><stateReason>" + (r.EndsWith("0") ? "UNREACHABLE" : "OK") + "</stateReason></msisdnState><smsJobId>" + id + "</smsJobId></smsJobData>"));
                }
                else
                {
                    answer = "<result>SUCCESS</result>" + string.Concat(receivers.Select(r => "<smsJobData><smsJobId>" + id + "</smsJobId><tcknState><failedCount>"
                        + (r.EndsWith("0") ? 1 : 0) + "</failedCount><successCount>" + (r.EndsWith("0") ? 0 : 1) + "</successCount><tckn>" + r + "</tckn></tcknState></smsJobData>"));
                }
            }
            HttpServer.Keep(folder, "soap.log", string.Join("\t", DateTime.UtcNow.ToString("o"), request.Path, operation.LocalName, user, inner.OuterXml, answer));
            return new HttpReply("<s:Envelope xmlns:s=\"" + soapNs + "\"><s:Body><ns:" + operation.LocalName + "Response xmlns:ns=\"" + Service + "\"><return>"
                + answer + "</return></ns:" + operation.LocalName + "Response></s:Body></s:Envelope>",
                soapNs == "http://www.w3.org/2003/05/soap-envelope" ? "application/soap+xml; charset=utf-8" : "text/xml; charset=utf-8");
        }
    }
}
