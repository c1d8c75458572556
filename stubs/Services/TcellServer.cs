// Stand-ins for the Turkcell services on the shared HTTP host, under /tcell/ (each request a line in
// <folder>/<service>.log):
//   smart/Authentication    SOAP createSession (WCF): a plain sign-in, every call gets a new session id.
//   smart/TCKNSearch        SOAP getMsisdnListForTCKN (ASMX, session in the token header): the numbers of a TCKN.
//   smart/MernisOperations  SOAP confirmTcknMsisdn (ASMX): resultCode 1 when the number is one of the TCKN's, else 0.
//     A TCKN is known when its check digits are right; its numbers are 9053 and 9054 followed by its digits 4-11.
//     An unknown TCKN answers errorCode 102, a session this stand-in did not give errorCode 101.
//   lbm/AuthenticationWs, MsisdnWs, CampaignWs, KristalQueryArea: the location-based SMS services (TSO_DATA
//     documents, the operation in SOAPAction): sessions, the numbers uploaded under each MSISDN_ID, campaigns
//     registered on them (with the uploaded numbers) and the areas of the map.
//   voice/api.php           the bulk voice (IVR) project API: form posts (files as multipart), answered as
//     <xml><response>code</response>...</xml>; a login passes when the password equals the user name.
//   interactive/            the SIM interactive message XML post: one transaction per number.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace SMSCenter.Stubs
{
    public static class TcellServer
    {
        private static string folder;
        private static long counter;
        private static readonly ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();

        public static void Map(HttpServer http, string keepFolder)
        {
            folder = keepFolder;
            Directory.CreateDirectory(folder);
            counter = Directory.GetFiles(folder, "*.log").Sum(f => File.ReadLines(f).LongCount());
            http.Map("/tcell/smart/", Smart);
            http.Map("/tcell/lbm/", Lbm);
            http.Map("/tcell/voice/", Voice);
            http.Map("/tcell/interactive/", Interactive);
        }

        private static long NextId() { return Interlocked.Increment(ref counter); }
        private static void Keep(string service, string line) { HttpServer.Keep(folder, service + ".log", DateTime.UtcNow.ToString("s") + " " + line); }

        /// <summary>A TCKN with right check digits (11 digits, not starting with 0).</summary>
        public static bool KnownTckn(string tckn)
        {
            if (tckn == null || !Regex.IsMatch(tckn, "^[1-9][0-9]{10}$")) return false;
            int[] d = tckn.Select(c => c - '0').ToArray();
            int odd = d[0] + d[2] + d[4] + d[6] + d[8], even = d[1] + d[3] + d[5] + d[7];
            return ((odd * 7 - even) % 10 + 10) % 10 == d[9] && d.Take(10).Sum() % 10 == d[10];
        }

        /// <summary>The numbers of a known TCKN.</summary>
        public static string[] Msisdns(string tckn)
        {
            return new[] { "9053" + tckn.Substring(3, 8), "9054" + tckn.Substring(3, 8) };
        }

        internal static XmlDocument Xml(string body)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(body.TrimStart('\uFEFF'));
            return doc;
        }

        /// <summary>Text of the first element of that local name under node (namespaces ignored), "" when absent.</summary>
        internal static string Get(XmlNode node, string name)
        {
            XmlNode found = node?.SelectSingleNode(".//*[local-name()='" + name + "']");
            return found == null ? "" : found.InnerText.Trim();
        }

        internal static HttpReply Soap(string body)
        {
            return new HttpReply("<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>"
                + body + "</s:Body></s:Envelope>");
        }

        internal static HttpReply Fault(string text)
        {
            HttpReply reply = Soap("<s:Fault><faultcode>s:Server</faultcode><faultstring>" + SecurityElement.Escape(text) + "</faultstring></s:Fault>");
            reply.Status = 500;
            return reply;
        }

        private static string E(string s) { return SecurityElement.Escape(s ?? ""); }

        // Smart services ---------------------------------------------------------------------------------------

        private const string Toska = "http://toska.turkcell.com.tr/";

        private static HttpReply Smart(HttpRequest request)
        {
            XmlDocument doc = Xml(request.Body);
            XmlElement body = (XmlElement)doc.SelectSingleNode("//*[local-name()='Body']");
            XmlElement operation = body.ChildNodes.OfType<XmlElement>().First();
            string session = Get(doc.SelectSingleNode("//*[local-name()='Header']"), "sessionId");
            string tckn = Get(operation, "tckn");
            switch (operation.LocalName)
            {
                case "createSession":
                    string id = "TS" + NextId();
                    sessions[id] = Get(operation, "spId");
                    Keep("smart", "createSession spId=" + Get(operation, "spId") + " variant=" + Get(operation, "serviceVariantId") + " -> " + id);
                    // the parts are answered in the namespace the request's parts came in
                    string partNs = operation.ChildNodes.OfType<XmlElement>().Select(e => e.NamespaceURI).FirstOrDefault() ?? "";
                    return Soap("<ns:createSessionResponse xmlns:ns=\"urn:SPGW\"><sessionId xmlns=\"" + partNs + "\">" + id + "</sessionId></ns:createSessionResponse>");
                case "getMsisdnListForTCKN":
                {
                    int code = !sessions.ContainsKey(session) ? 101 : !KnownTckn(tckn) ? 102 : 0;
                    string[] numbers = code == 0 ? Msisdns(tckn) : new string[0];
                    Keep("smart", "getMsisdnListForTCKN session=" + session + " tckn=" + tckn + " -> " + code + " " + string.Join(",", numbers));
                    return Soap("<ns:getMsisdnListForTCKNResponse xmlns:ns=\"" + Toska + "\"><return><errorCode>" + code + "</errorCode><errorDescription>"
                        + Describe(code) + "</errorDescription>" + string.Concat(numbers.Select(n => "<resultCode>" + n + "</resultCode>"))
                        + "</return></ns:getMsisdnListForTCKNResponse>");
                }
                case "confirmTcknMsisdn":
                {
                    int code = !sessions.ContainsKey(session) ? 101 : !KnownTckn(tckn) ? 102 : 0;
                    string msisdn = Get(operation, "msisdn");
                    int result = code == 0 && Msisdns(tckn).Any(n => n.EndsWith(msisdn.TrimStart('0')) && msisdn.Length >= 10) ? 1 : 0;
                    Keep("smart", "confirmTcknMsisdn session=" + session + " tckn=" + tckn + " msisdn=" + msisdn + " -> " + code + " " + result);
                    return Soap("<ns:confirmTcknMsisdnResponse xmlns:ns=\"" + Toska + "\"><return><errorCode>" + code + "</errorCode><errorDescription>"
                        + Describe(code) + "</errorDescription><resultCode>" + result + "</resultCode></return></ns:confirmTcknMsisdnResponse>");
                }
            }
            return Fault("unknown operation " + operation.LocalName);
        }

        private static string Describe(int code)
        {
            return code == 0 ? "OK" : code == 101 ? "Invalid session" : "TCKN not found";
        }

        // Location-based SMS -----------------------------------------------------------------------------------

        private class Attributes
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public readonly List<XmlElement> Lists = new List<XmlElement>();
            public string this[string name] { get { return Values.TryGetValue(name, out string v) ? v : ""; } }
        }

        private class Campaign
        {
            public Dictionary<string, string> Values;
            public List<string[]> Areas;
            public string[] Numbers;
        }

        private static readonly ConcurrentDictionary<string, List<string>> msisdnLists = new ConcurrentDictionary<string, List<string>>();
        private static readonly ConcurrentDictionary<string, Campaign> campaigns = new ConcurrentDictionary<string, Campaign>();
        /// <summary>The map's areas: id, name, type (0 custom, 1 indoor, 2 point of interest).</summary>
        private static readonly string[][] areas =
        {
            new[] { "101", "Kizilay", "0" }, new[] { "102", "Taksim", "0" }, new[] { "201", "Forum Istanbul", "1" },
            new[] { "202", "Armada", "1" }, new[] { "301", "Galata Kulesi", "2" }, new[] { "302", "Anitkabir", "2" }
        };

        private static HttpReply Lbm(HttpRequest request)
        {
            XmlDocument doc = Xml(request.Body);
            XmlElement data = (XmlElement)doc.SelectSingleNode("//*[local-name()='TSO_DATA']");
            // the answer's TSO_DATA and its content take the namespaces of the request's
            string ns = data.NamespaceURI, contentNs = data.ChildNodes.OfType<XmlElement>().Select(e => e.NamespaceURI).FirstOrDefault() ?? ns;
            string action = (request.Headers["SOAPAction"] ?? "").Trim('"');
            Attributes a = new Attributes();
            XmlElement attributes = data.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "TSOattributes");
            foreach (XmlElement e in attributes?.ChildNodes.OfType<XmlElement>() ?? new XmlElement[0])
            {
                if (e.LocalName == "attribute") a.Values[Get(e, "name")] = Get(e, "value");
                else if (e.LocalName == "list") a.Lists.Add(e);
            }

            string error = null, description = null;
            var answer = new List<KeyValuePair<string, string>>();
            string lists = "";
            Func<string, bool> fail = (code) => { error = code; return false; };
            bool sessionOk = action == "authenticate" || action == "process" || sessions.ContainsKey(a["SESSION_ID"]) || fail("-1000");
            if (sessionOk)
            {
                switch (action)
                {
                    case "authenticate":
                        // Any non-empty user name, password and product id open a session, because
                        // no credential is compared. A real sign-in service would turn away a
                        // wrong password.
                        if (a["USERNAME"] == "") fail("-1202");
                        else if (a["PASSWORD"] == "") fail("-1203");
                        else if (a["PRODUCT_ID"] == "") fail("-1204");
                        else
                        {
                            string id = "LS" + NextId();
                            sessions[id] = a["USERNAME"];
                            answer.Add(Pair("SESSION_ID", id));
                        }
                        break;
                    case "uploadMsisdn":
                    {
                        string[] numbers = a.Lists.Where(l => Get(l, "name") == "MSISDN_LIST")
                            .SelectMany(l => l.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "attribute").Select(e => Get(e, "value"))).ToArray();
                        if (a["VARIANT_ID"] == "") fail("-1305");
                        else if (a["MSISDN_ID"] == "") fail("-1306");
                        else if (numbers.Length == 0) fail("-1308");
                        else if (numbers.Any(n => !Regex.IsMatch(n, "^5[0-9]{9}$"))) fail("-1310");
                        else
                        {
                            List<string> list = msisdnLists.GetOrAdd(a["MSISDN_ID"], k => new List<string>());
                            lock (list) list.AddRange(numbers.Where(n => !list.Contains(n)));
                        }
                        break;
                    }
                    case "getMsisdnCount":
                    {
                        if (!msisdnLists.TryGetValue(a["MSISDN_ID"], out List<string> list)) fail("-1313");
                        else lock (list) answer.Add(Pair("MSISDN_COUNT", list.Count.ToString()));
                        break;
                    }
                    case "registerCampaign":
                    {
                        List<string[]> chosen = a.Lists.Where(l => Get(l, "name") == "AREA_LIST")
                            .SelectMany(l => l.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "list"))
                            .Select(l => new[] { Value(l, "AREA_ID"), Value(l, "AREA_TYPE") }).ToList();
                        if (!msisdnLists.TryGetValue(a["MSISDN_ID"], out List<string> list)) fail("-1437");
                        else if (!int.TryParse(a["MAX_MSISDN_COUNT"], out int max)) fail("-1406");
                        else if (max <= 0) fail("-1407");
                        else if (!Date(a["START_DATE"])) fail("-1408");
                        else if (!Date(a["STOP_DATE"])) fail("-1409");
                        else if (a["CAMPAIGN_TYPE"] == "") fail("-1410");
                        else if (a["VARIANT_ID"] == "") fail("-1411");
                        else if (a["ALPHANUMERIC"] == "") fail("-1412");
                        else if (a["SMS_TEXT"] == "") fail("-1415");
                        else if (chosen.Count == 0) fail("-1417");
                        else if (chosen.Any(c => !areas.Any(m => m[0] == c[0]))) fail("-1420");
                        else
                        {
                            string id = NextId().ToString();
                            lock (list) campaigns[id] = new Campaign { Values = new Dictionary<string, string>(a.Values), Areas = chosen, Numbers = list.ToArray() };
                            campaigns[id].Values.Remove("SESSION_ID");
                            campaigns[id].Values["CAMPAIGN_ID"] = id;
                            Describe(campaigns[id], answer, out lists);
                        }
                        break;
                    }
                    case "readCampaign":
                    case "editCampaign":
                    case "deleteCampaign":
                    {
                        if (!campaigns.TryGetValue(a["CAMPAIGN_ID"], out Campaign campaign)) fail("-1448");
                        else if (action == "deleteCampaign") campaigns.TryRemove(a["CAMPAIGN_ID"], out campaign);
                        else
                        {
                            if (action == "editCampaign")
                            {
                                foreach (string key in new[] { "START_DATE", "STOP_DATE", "MAX_MSISDN_COUNT", "SMS_TEXT", "DAY_HOUR_INTERVAL" })
                                    if (a.Values.ContainsKey(key)) campaign.Values[key] = a[key];
                            }
                            Describe(campaign, answer, out lists);
                        }
                        break;
                    }
                    case "process":
                    {
                        string type = a["AREA_TYPE"];
                        lists = "<list><name>AREA_LIST</name>" + string.Concat(areas.Where(m => type == "-1" || type == m[2]).Select(Area)) + "</list>";
                        break;
                    }
                    default:
                        fail("-1201");
                        description = "unknown operation " + action;
                        break;
                }
            }
            if (error != null)
            {
                // the request's own attributes come back with the error
                answer = a.Values.Select(v => Pair(v.Key, v.Value)).ToList();
                description = description ?? "error " + error;
            }
            Keep("lbm", action + " " + string.Join(" ", a.Values.Select(v => v.Key + "=" + v.Value)) + " lists=" + a.Lists.Count + " -> " + (error ?? "0")
                + " " + string.Join(" ", answer.Select(v => v.Key + "=" + v.Value)));
            return Soap("<TSO_DATA xmlns=\"" + ns + "\"><TSOattributes xmlns=\"" + contentNs + "\">"
                + string.Concat(answer.Select(v => "<attribute><name>" + E(v.Key) + "</name><value>" + E(v.Value) + "</value></attribute>")) + lists
                + "</TSOattributes><TSOresult xmlns=\"" + contentNs + "\"><statusCode>" + (error == null ? "0" : "1") + "</statusCode><errorCode>" + (error ?? "")
                + "</errorCode><errorDescription>" + E(description) + "</errorDescription></TSOresult></TSO_DATA>");
        }

        private static KeyValuePair<string, string> Pair(string key, string value) { return new KeyValuePair<string, string>(key, value); }

        private static bool Date(string value)
        {
            return DateTime.TryParseExact(value, "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d);
        }

        /// <summary>The value of the attribute of that name directly in the list element.</summary>
        private static string Value(XmlElement list, string name)
        {
            XmlElement attribute = list.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "attribute" && Get(e, "name") == name);
            return attribute == null ? "" : Get(attribute, "value");
        }

        private static string Area(string[] area)
        {
            return "<list><name>AREA</name><attribute><name>AREA_ID</name><value>" + area[0] + "</value></attribute><attribute><name>AREA_NAME</name><value>"
                + E(area[1]) + "</value></attribute><attribute><name>AREA_TYPE</name><value>" + area[2] + "</value></attribute></list>";
        }

        private static void Describe(Campaign campaign, List<KeyValuePair<string, string>> answer, out string lists)
        {
            answer.AddRange(campaign.Values.Select(v => Pair(v.Key, v.Value)));
            answer.Add(Pair("MSISDN_COUNT", campaign.Numbers.Length.ToString()));
            lists = "<list><name>AREA_LIST</name>" + string.Concat(campaign.Areas.Select(c => Area(areas.First(m => m[0] == c[0])))) + "</list>";
        }

        // Voice projects ---------------------------------------------------------------------------------------

        private class Project
        {
            public int Id;
            public Dictionary<string, string> Fields;
            public int Status;
            public readonly List<string[]> Numbers = new List<string[]>();
            public readonly List<int> Tones = new List<int>();
        }

        private static readonly ConcurrentDictionary<int, Project> projects = new ConcurrentDictionary<int, Project>();

        private static HttpReply Voice(HttpRequest request)
        {
            List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
            Dictionary<string, int> files = new Dictionary<string, int>();
            if (request.ContentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)) Multipart(request, form, files);
            else form.AddRange(request.Body.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                .Select(p => Pair(WebUtility.UrlDecode(p[0]), p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "")));
            string get(string key) => form.Where(f => f.Key == key).Select(f => f.Value).FirstOrDefault() ?? "";
            string[] numbers = form.Where(f => f.Key.StartsWith("msisdn[")).Select(f => f.Value).ToArray();
            string action = get("action");
            Project project;
            projects.TryGetValue(int.TryParse(get("projectid"), out int projectId) ? projectId : -1, out project);
            int code = 0;
            string extra = "";
            if (get("user") == "" || get("user") != get("pass")) code = 101;
            else switch (action)
            {
                case "newproject":
                case "updateproject":
                    if (action == "updateproject" && project == null) code = 3;
                    else if (get("name") == "") code = 3;
                    else if (!files.TryGetValue("file", out int size) || size == 0) code = 4;
                    else if (action == "newproject" && !new[] { "1", "2", "3" }.Contains(get("method"))) code = 5;
                    else if (!DateTime.TryParseExact(get("startdate"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime start)) code = 6;
                    else if (!DateTime.TryParseExact(get("enddate"), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime end) || end < start) code = 7;
                    else if (!TimeSpan.TryParse(get("starthour"), out TimeSpan from)) code = 9;
                    else if (!TimeSpan.TryParse(get("endhour"), out TimeSpan to)) code = 10;
                    else if (!int.TryParse(get("retry"), out int retry)) code = 11;
                    else if (!int.TryParse(get("retryminutes"), out int retryMinutes)) code = 12;
                    else if (numbers.Length > 1000) code = 13;
                    else if (from < TimeSpan.FromHours(10)) code = 14;
                    else if (to > TimeSpan.FromHours(21)) code = 15;
                    else if (retryMinutes % 5 != 0) code = 16;
                    else if (action == "updateproject") project.Fields = form.ToDictionary(f => f.Key, f => f.Value);
                    else
                    {
                        project = new Project { Id = (int)NextId(), Fields = form.Where(f => !f.Key.StartsWith("msisdn[")).ToDictionary(f => f.Key, f => f.Value) };
                        project.Numbers.AddRange(numbers.Select(n => new[] { n, "P" }));
                        projects[project.Id] = project;
                        extra = "<projectid>" + project.Id + "</projectid>";
                    }
                    break;
                case "addmsisdn":
                    if (numbers.Length == 0) code = 3;
                    else if (numbers.Length > 1000) code = 4;
                    else if (project == null) code = 5;
                    else if (numbers.Any(n => !Regex.IsMatch(n, "^0[0-9]{10}$"))) code = 6;
                    else if (get("testprod") != "P" && get("testprod") != "T") code = 7;
                    else lock (project) project.Numbers.AddRange(numbers.Select(n => new[] { n, get("testprod") }));
                    break;
                case "addtone":
                    if (project == null) code = 3;
                    else if (get("toneid") != "" && !project.Tones.Contains(int.TryParse(get("toneid"), out int parent) ? parent : -1)) code = 5;
                    else if (!files.TryGetValue("file", out int size) || size == 0) code = 6;
                    else
                    {
                        int tone = (int)NextId();
                        lock (project) project.Tones.Add(tone);
                        extra = "<toneid>" + tone + "</toneid>";
                    }
                    break;
                case "listproject":
                    if (project == null) code = 3;
                    else extra = "<status>" + project.Status + "</status>";
                    break;
                case "cancelproject":
                    if (project == null) code = 3;
                    else project.Status = 3;
                    break;
                case "commitproject":
                    if (project == null || (project.Status != 0 && project.Status != 6)) code = 3;
                    else project.Status = 1;
                    break;
                case "starttestrun":
                    if (project == null) code = 3;
                    else if (!project.Numbers.Any(n => n[1] == "T")) code = 4;
                    else project.Status = 6;
                    break;
                case "getmsisdnlist":
                case "report":
                    if (project == null) code = 3;
                    else lock (project)
                    {
                        // 1000 numbers a page, from the number after msisdnstart
                        IEnumerable<string[]> page = project.Numbers.SkipWhile(n => get("msisdnstart") != "" && n[0] != get("msisdnstart"))
                            .Skip(get("msisdnstart") != "" ? 1 : 0).Take(1000);
                        extra = action == "getmsisdnlist" ? string.Concat(page.Select(n => "<msisdn>" + n[0] + "</msisdn>"))
                            : string.Concat(page.Select(n => "<row><msisdn>" + n[0] + "</msisdn><testprod>" + n[1] + "</testprod><result>"
                                + (project.Status == 0 ? "WAIT" : "CALLED") + "</result></row>"));
                    }
                    break;
                default:
                    code = 102;
                    break;
            }
            Keep("voice", action + " " + string.Join(" ", form.Where(f => f.Key != "pass").Select(f => f.Key + "=" + f.Value))
                + string.Concat(files.Select(f => " " + f.Key + "(" + f.Value + " bytes)")) + " -> " + code + " " + extra);
            return new HttpReply("<?xml version=\"1.0\" encoding=\"utf-8\"?><xml><response>" + code + "</response>" + extra + "</xml>");
        }

        /// <summary>The fields and file sizes of a multipart/form-data body.</summary>
        private static void Multipart(HttpRequest request, List<KeyValuePair<string, string>> form, Dictionary<string, int> files)
        {
            string boundary = "--" + request.ContentType.Split(';').Select(p => p.Trim()).First(p => p.StartsWith("boundary=")).Substring(9).Trim('"');
            Encoding latin = Encoding.GetEncoding(28591);
            string body = latin.GetString(request.BodyBytes);
            foreach (string part in body.Split(new[] { boundary }, StringSplitOptions.None).Skip(1))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                string head = part.Substring(0, split), content = part.Substring(split + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                string name = Regex.Match(head, "name=\"([^\"]*)\"").Groups[1].Value;
                if (Regex.IsMatch(head, "filename=\"")) files[name] = content.Length;
                else form.Add(Pair(name, Encoding.UTF8.GetString(latin.GetBytes(content))));
            }
        }

        // Interactive SIM messages -----------------------------------------------------------------------------

        private static HttpReply Interactive(HttpRequest request)
        {
            XmlDocument doc = Xml(request.Body);
            XmlElement auth = (XmlElement)doc.SelectSingleNode("/packet/header/auth");
            XmlNode service = doc.SelectSingleNode("/packet/body/callSimInteraktiveService");
            string msisdn = Get(service, "msisdn"), type = Get(service, "serviceType");
            string parameters = string.Join(" ", service?.SelectNodes("parameterList/simInteraktifParameter").OfType<XmlNode>()
                .Select(p => Get(p, "key") + "=" + Get(p, "value")) ?? new string[0]);
            // Only a non-empty userName attribute is needed to pass authentication, because no
            // password is read from the auth element. A real service would check the credentials.
            string code = auth == null || auth.GetAttribute("userName") == "" ? "101" : Get(service, "serviceDomain") != "2" ? "102"
                : type == "" || type == "0" ? "103" : !Regex.IsMatch(msisdn, "^5[0-9]{9}$") ? "104" : null;
            string transaction = code == null ? "TX" + NextId() : "";
            Keep("interactive", "user=" + auth?.GetAttribute("userName") + " type=" + type + " msisdn=" + msisdn + " " + parameters + " -> " + (code ?? transaction));
            if (code != null)
            {
                return new HttpReply("<?xml version=\"1.0\" encoding=\"utf-8\"?><packet version=\"1.0\" type=\"error\"><error><code>" + code
                    + "</code><description>" + (code == "101" ? "Authentication failed" : code == "102" ? "Unknown service domain"
                    : code == "103" ? "Unknown service type" : "Invalid msisdn") + "</description></error></packet>");
            }
            return new HttpReply("<?xml version=\"1.0\" encoding=\"utf-8\"?><packet version=\"1.0\" type=\"response\"><callSimInteraktiveService>"
                + "<simInteraktifOutputResult><statusCode>0</statusCode></simInteraktifOutputResult><simInteraktifOutputParameters><keys><key>"
                + msisdn + "</key></keys><values><value>SENT</value></values></simInteraktifOutputParameters><transactionId>" + transaction
                + "</transactionId></callSimInteraktiveService></packet>");
        }
    }
}
