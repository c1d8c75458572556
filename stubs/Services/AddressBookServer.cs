// Stand-in for a customer's own address-book service (the program pushes to the URL in the user's
// AddressBookServiceUrl setting): the SOAP service (a URL ending in ".asmx": NewRecipient, ETKPermStateChanged,
// KVKKPermStateChanged, namespace http://tempuri.org/) and the REST one (POST <url>/recipients, /etkpermissions,
// /kvkkpermissions, /SmsPermChange, /EmailPermChange, /CallcenterPermChange with a JSON body), both under
// http://127.0.0.1:8088/addressbook/. Each call is a line in addressbook/received.log; the last recipient sent
// under an id is read back with GET /addressbook/recipients/<id> (JSON of the fields it got).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SMSCenter.Stubs
{
    public sealed class AddressBookServer
    {
        private readonly string folder;
        private readonly Dictionary<string, Dictionary<string, string>> recipients = new Dictionary<string, Dictionary<string, string>>();

        public AddressBookServer(string folder)
        {
            this.folder = folder;
        }

        public HttpReply Serve(HttpRequest request)
        {
            Match read = Regex.Match(request.Path, "/recipients/([^/]+)$", RegexOptions.IgnoreCase);
            if (request.Method == "GET" && read.Success)
            {
                lock (recipients)
                {
                    Dictionary<string, string> fields;
                    return recipients.TryGetValue(read.Groups[1].Value, out fields)
                        ? new HttpReply(Json(fields), "application/json")
                        : new HttpReply("{}", "application/json", 404);
                }
            }
            if (request.Method != "POST") return new HttpReply("POST only", "text/plain", 405);
            string method;
            Dictionary<string, string> got;
            bool soap = request.Path.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase);
            if (soap)
            {
                XElement call = XDocument.Parse(request.Body).Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
                method = call.Name.LocalName;
                got = call.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            }
            else
            {
                method = request.Path.Substring(request.Path.LastIndexOf('/') + 1);
                got = Regex.Matches(request.Body, "\"(\\w+)\"\\s*:\\s*(\"((?:[^\"\\\\]|\\\\.)*)\"|[^,}\\s]+)").Cast<Match>()
                    .ToDictionary(m => m.Groups[1].Value, m => m.Groups[3].Success ? Regex.Unescape(m.Groups[3].Value) : m.Groups[2].Value);
            }
            HttpServer.Keep(folder, "received.log", DateTime.Now.ToString("s") + " " + method + " " + Json(got));
            string id;
            if ((method == "NewRecipient" || method.Equals("recipients", StringComparison.OrdinalIgnoreCase))
                && (got.TryGetValue("listRecipientId", out id) || got.TryGetValue("ListRecipientId", out id)))
            {
                lock (recipients) recipients[id] = got;
            }
            return soap
                ? new HttpReply("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"
                    + "<soap:Body><" + method + "Response xmlns=\"http://tempuri.org/\" /></soap:Body></soap:Envelope>")
                : new HttpReply("{\"received\":\"" + method + "\"}", "application/json");
        }

        private static string Json(Dictionary<string, string> fields)
        {
            return "{" + string.Join(",", fields.Select(f => "\"" + f.Key + "\":\"" + f.Value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")) + "}";
        }
    }
}
