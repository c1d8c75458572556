// Stand-in for the Telvirix operator services on the shared HTTP host, under /telvirix/:
//   pims/    SOAP SendSms (the PimsService ASMX client of TelvirixGateway)
//   corp/    SOAP Login/SendBulkMms/CreateReport/Logout, and the CSV reports it hands out by URL (TelvirixCorpMMSGateway)
//   vip/     XML send and per-message report (TelvirixVIPGateway)
//   hizli/   client-credentials token and REST send (TelvirixHizliOTPGateway)
//   ssg/     REST 1-to-N and N-to-N send (TelvirixSSGGateway); ssgotp/ REST send (TelvirixSSGOTPGateway)
// A login (user and password, client id and secret) is accepted when the password equals the user name.
// Ids are numbers it counts (on from the lines it has kept, so they go on after a restart). Delivery: a number
// ending in 0 is not delivered, any other is. Each request is one line in <folder>/<service>.log.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;

namespace SMSCenter.Stubs
{
    public static class TelvirixServer
    {
        private static string folder;
        private static long counter;
        private static readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private static readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string[]> corpJobs = new ConcurrentDictionary<string, string[]>();
        private static readonly ConcurrentDictionary<string, string> vipMessages = new ConcurrentDictionary<string, string>();

        public static void Map(HttpServer http, string keepFolder)
        {
            folder = keepFolder;
            Directory.CreateDirectory(folder);
            counter = Directory.GetFiles(folder, "*.log").Sum(f => File.ReadLines(f).LongCount());
            http.Map("/telvirix/pims/", Pims);
            http.Map("/telvirix/corp/", Corp);
            http.Map("/telvirix/vip/", Vip);
            http.Map("/telvirix/hizli/", Hizli);
            http.Map("/telvirix/ssg/", Ssg);
            http.Map("/telvirix/ssgotp/", SsgOtp);
        }

        private static long NextId() { return Interlocked.Increment(ref counter); }
        private static bool Login(string user, string password) { return !string.IsNullOrEmpty(user) && user == password; }
        private static bool Delivered(string msisdn) { return !(msisdn ?? "").EndsWith("0"); }
        private static void Keep(string service, string line) { HttpServer.Keep(folder, service + ".log", DateTime.UtcNow.ToString("s") + " " + line); }

        private static XmlDocument Xml(string body)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(body.TrimStart('\uFEFF'));
            return doc;
        }

        /// <summary>Text of the first element on the path of local names (namespaces ignored), "" when absent.</summary>
        private static string Get(XmlNode node, params string[] path)
        {
            foreach (string name in path)
            {
                node = node?.SelectSingleNode(".//*[local-name()='" + name + "']");
            }
            return node == null ? "" : node.InnerText;
        }

        private static string Soap(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + body + "</soap:Body></soap:Envelope>";
        }

        private static HttpReply Fault(string text)
        {
            return new HttpReply(Soap("<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(text) + "</faultstring></soap:Fault>"), null, 500);
        }

        private static HttpReply Json(object value, int status = 200) { return new HttpReply(json.Serialize(value), "application/json; charset=utf-8", status); }

        private static HttpReply Pims(HttpRequest request)
        {
            XmlDocument doc = Xml(request.Body);
            string user = Get(doc, "PimsApiUsername"), msisdn = Get(doc, "ReceiverAddress", "Msisdn");
            bool ok = Login(user, Get(doc, "PimsApiPassword"));
            string key = ok ? "PIMS" + NextId() : "";
            Keep("pims", string.Format("SendSms user={0} smsType={1} msisdn={2} header={3} serviceKey={4} accessChannel={5} chargingAddress={6} message={7} -> {8} {9}",
                user, Get(doc, "SmsType"), msisdn, Get(doc, "SmsHeader"), Get(doc, "ServiceKey"), Get(doc, "AccessChannel"),
                Get(doc, "ChargingAddress", "Msisdn"), Get(doc, "Message"), ok ? "OK" : "AUTHENTICATION_FAILED", key));
            string ns = doc.SelectSingleNode("//*[local-name()='SendSms']").NamespaceURI;
            return new HttpReply(Soap("<SendSmsResponse xmlns=\"" + ns + "\"><SendSmsResult><ResultCode>" + (ok ? "OK" : "AUTHENTICATION_FAILED")
                + "</ResultCode><ResultCodeDescription>" + (ok ? "Accepted" : "Invalid username or password") + "</ResultCodeDescription><MessageKey>" + key
                + "</MessageKey><TransactionKey>" + (ok ? "T" + key : "") + "</TransactionKey><OfferKey></OfferKey><PartnerReference>" + SecurityElement.Escape(msisdn)
                + "</PartnerReference></SendSmsResult></SendSmsResponse>"));
        }

        private static HttpReply Corp(HttpRequest request)
        {
            if (request.Method == "GET")
            {
                // a report handed out by CreateReport: msisdn,txId,delivery,date
                string jobId = Path.GetFileNameWithoutExtension(request.Path);
                string[] numbers;
                if (!corpJobs.TryGetValue(jobId, out numbers)) return new HttpReply("no report " + jobId, "text/plain", 404);
                string date = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
                string csv = "#msisdn,txId,delivery,date\n" + string.Concat(numbers.Select((n, i) =>
                    string.Format("{0},{1}-{2},{3},{4}\n", n, jobId, i + 1, Delivered(n) ? "Message delivered" : "Notification failed", date)));
                Keep("corp", "Report " + jobId + " -> " + csv.Replace("\n", " | "));
                return new HttpReply(csv, "text/csv");
            }
            XmlDocument doc = Xml(request.Body);
            XmlNode operation = doc.SelectSingleNode("//*[local-name()='Body']/*");
            string ns = operation.NamespaceURI, token = Get(doc, "token"), user;
            switch (operation.LocalName)
            {
                case "LoginRequest":
                    user = Get(doc, "username");
                    if (!Login(user, Get(doc, "password")))
                    {
                        Keep("corp", "Login user=" + user + " -> rejected");
                        return Fault("Invalid username or password");
                    }
                    token = Guid.NewGuid().ToString("N");
                    tokens[token] = user;
                    Keep("corp", "Login user=" + user + " -> token " + token);
                    return new HttpReply(Soap("<LoginResponse xmlns=\"" + ns + "\"><token>" + token + "</token></LoginResponse>"));
                case "SendBulkMmsRequest":
                    if (!tokens.TryGetValue(token, out user)) return Fault("Invalid token");
                    string[] numbers = doc.SelectNodes("//*[local-name()='inlineList']/*[local-name()='msisdn']").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
                    string jobId = NextId().ToString();
                    corpJobs[jobId] = numbers;
                    XmlNode job = doc.SelectSingleNode("//*[local-name()='job']");
                    Keep("corp", "SendBulkMms user=" + user + " msisdn=" + string.Join(",", numbers) + " job=" + string.Join(" ",
                        job.ChildNodes.Cast<XmlNode>().Where(n => n is XmlElement).Select(n => n.LocalName + "=" + n.InnerXml)) + " -> jobId " + jobId);
                    return new HttpReply(Soap("<SendBulkMmsResponse xmlns=\"" + ns + "\"><jobId>" + jobId + "</jobId></SendBulkMmsResponse>"));
                case "CreateReportRequest":
                    string reportJob = Get(doc, "mmsCriteria", "jobId");
                    if (!tokens.TryGetValue(token, out user) || !corpJobs.ContainsKey(reportJob)) return Fault("Invalid token or job");
                    string url = "http://" + request.Headers["Host"] + "/telvirix/corp/report/" + reportJob + ".csv";
                    Keep("corp", "CreateReport user=" + user + " jobId=" + reportJob + " rangeStart=" + Get(doc, "rangeStart") + " rangeEnd=" + Get(doc, "rangeEnd") + " -> " + url);
                    return new HttpReply(Soap("<CreateReportResponse xmlns=\"" + ns + "\"><url>" + url + "</url></CreateReportResponse>"));
                case "LogoutRequest":
                    tokens.TryRemove(token, out user);
                    Keep("corp", "Logout user=" + user);
                    return new HttpReply(Soap("<LogoutResponse xmlns=\"" + ns + "\"><result>" + (user == null ? "unknown token" : "OK") + "</result></LogoutResponse>"));
            }
            return Fault("Unknown operation " + operation.LocalName);
        }

        private static HttpReply Vip(HttpRequest request)
        {
            XmlDocument doc = Xml(request.Body);
            string user = Get(doc, "USERCODE");
            bool ok = Login(user, Get(doc, "PASSWORD"));
            if (request.Path.EndsWith("/report"))
            {
                string id = Get(doc, "BULKMESSAGEID"), msisdn;
                if (!ok || !vipMessages.TryGetValue(id, out msisdn))
                {
                    Keep("vip", "Report user=" + user + " id=" + id + " -> unknown");
                    return new HttpReply("<VIPSMS_REPORT></VIPSMS_REPORT>");
                }
                bool delivered = Delivered(msisdn);
                Keep("vip", "Report user=" + user + " id=" + id + " -> " + (delivered ? "DELIVRD" : "UNDELIV"));
                return new HttpReply("<VIPSMS_REPORT><SMS><MESSAGEID>" + SecurityElement.Escape(id) + "</MESSAGEID><STATUS>0</STATUS><STATUSDESC>OK</STATUSDESC><DELIVERSTATUS>"
                    + (delivered ? "DELIVRD" : "UNDELIV") + "</DELIVERSTATUS><DELIVEREDDATE>" + (delivered ? DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) : "")
                    + "</DELIVEREDDATE><DCODE>" + (delivered ? "000" : "001") + "</DCODE></SMS></VIPSMS_REPORT>");
            }
            string messageId = Get(doc, "MESSAGEID");
            if (ok) vipMessages[messageId] = Get(doc, "GSMNO");
            Keep("vip", string.Format("Send user={0} gsmno={1} header={2} smstype={3} duration={4} onnetsimchange={5} otpsim={6} messageid={7} message={8} -> {9}",
                user, Get(doc, "GSMNO"), Get(doc, "HEADER"), Get(doc, "SMSTYPE"), Get(doc, "DURATION"), Get(doc, "ONNETSIMCHANGE"), Get(doc, "OTPSIM"),
                messageId, Get(doc, "MESSAGE"), ok ? "0" : "rejected"));
            return new HttpReply("<VIPSMS><SMS><RETURNCODE>" + (ok ? "0" : "-2") + "</RETURNCODE><RETURNMESSAGE>" + (ok ? "OK" : "Invalid user code or password")
                + "</RETURNMESSAGE><MESSAGEID>" + SecurityElement.Escape(messageId) + "</MESSAGEID></SMS></VIPSMS>");
        }

        private static HttpReply Hizli(HttpRequest request)
        {
            if (request.Path.EndsWith("/token"))
            {
                Dictionary<string, string> form = request.Body.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
                string id, secret, grant, scope;
                form.TryGetValue("client_id", out id); form.TryGetValue("client_secret", out secret);
                form.TryGetValue("grant_type", out grant); form.TryGetValue("scope", out scope);
                if (grant != "client_credentials" || !Login(id, secret))
                {
                    Keep("hizli", "Token client_id=" + id + " grant_type=" + grant + " scope=" + scope + " -> invalid_client");
                    return Json(new { error = "invalid_client" }, 401);
                }
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = id;
                Keep("hizli", "Token client_id=" + id + " grant_type=" + grant + " scope=" + scope + " -> " + token);
                return Json(new { access_token = token, token_type = "Bearer", expires_in = 3600, scope });
            }
            string bearer = (request.Headers["Authorization"] ?? "").Replace("Bearer ", ""), client;
            if (!tokens.TryGetValue(bearer, out client))
            {
                Keep("hizli", "Send with unknown token -> 401");
                return Json(new { error = "invalid_token" }, 401);
            }
            var body = (IDictionary<string, object>)json.DeserializeObject(request.Body);
            string content = "HZ" + NextId();
            Keep("hizli", "Send client=" + client + " " + Fields(body, "password") + " -> " + content);
            return Json(new { resultCode = 0, desc = "success", content });
        }

        private static HttpReply Ssg(HttpRequest request)
        {
            var body = (IDictionary<string, object>)json.DeserializeObject(request.Body);
            bool ok = Login(body["username"] as string, body["password"] as string);
            string transactionId = NextId().ToString();
            Keep("ssg", (request.Path.EndsWith("/nton") ? "SendNToN " : "Send1ToN ") + Fields(body, "password") + " -> " + (ok ? "success " : "rejected ") + transactionId);
            return ok ? Json(new { errorCode = "SSG-SUCCESS-100", errorReason = "success", transactionId })
                : Json(new { errorCode = "SSG-ERR-101", errorReason = "Invalid username or password", transactionId });
        }

        private static HttpReply SsgOtp(HttpRequest request)
        {
            var body = (IDictionary<string, object>)json.DeserializeObject(request.Body);
            bool ok = Login(body["username"] as string, body["password"] as string);
            string messageId = NextId().ToString();
            Keep("ssgotp", "Send " + Fields(body, "password") + " -> " + (ok ? "success " : "rejected ") + messageId);
            return ok ? Json(new { messageId, errorCode = "0", errorReason = "success", success = "true" })
                : Json(new { messageId, errorCode = "101", errorReason = "Invalid username or password", success = "false" });
        }

        /// <summary>name=value of each field sent (lists joined with ','), the secret one left out.</summary>
        private static string Fields(IDictionary<string, object> body, string secret)
        {
            return string.Join(" ", body.Where(f => f.Key != secret).Select(f => f.Key + "=" + Text(f.Value)));
        }

        private static string Text(object value)
        {
            if (value is IDictionary<string, object>) return "{" + Fields((IDictionary<string, object>)value, null) + "}";
            if (value is IEnumerable && !(value is string)) return string.Join(",", ((IEnumerable)value).Cast<object>().Select(Text));
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
