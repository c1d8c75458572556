// Stand-in for the İYS consent registry's REST API (the program's gatewayVariables IYSOrgAddress points here, at
// /iys): it issues bearer tokens for a user name and password (oauth2/token), takes a brand's consents in bulk
// (consents/request: 202 with a request id and one sub-request per consent, or 422 with the index of each consent it
// can't take), gives each request's statuses (consents/request/{id}), takes a consent made on the registry's own side
// (POST consents) and lists those as changes after a cursor (consents/changes). Every call is a line in iys/calls.log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SMSCenter.Stubs
{
    public sealed class IysServer
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private readonly string folder;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly Dictionary<string, JArray> requests = new Dictionary<string, JArray>();
        private readonly List<JObject> changes = new List<JObject>();

        public IysServer(string folder)
        {
            this.folder = folder;
        }

        public HttpReply Serve(HttpRequest request)
        {
            HttpServer.Keep(folder, "calls.log", request.Method + " " + request.Path + "\t" + request.Body);
            lock (this)
            {
                if (request.Path.EndsWith("/oauth2/token"))
                {
                    JObject login = JObject.Parse(request.Body);
                    // Any non-empty user name and password get a token here, while the real
                    // registry turns away wrong credentials.
                    if ((string)login["grant_type"] != "password" || string.IsNullOrEmpty((string)login["username"]) || string.IsNullOrEmpty((string)login["password"]))
                        return Json(new JObject { ["message"] = "invalid credentials" }, 401);
                    string token = Guid.NewGuid().ToString("N");
                    // Tokens are kept until the process ends and never expire, though expiresIn
                    // says 7200 seconds; the real registry stops taking an access token once that
                    // time has passed.
                    tokens.Add(token);
                    return Json(new JObject { ["accessToken"] = token, ["refreshToken"] = Guid.NewGuid().ToString("N"), ["expiresIn"] = 7200, ["tokenType"] = "bearer" });
                }
                if (!tokens.Contains((request.Headers["Authorization"] ?? "").Replace("Bearer ", "")))
                    return Json(new JObject { ["message"] = "unauthorized" }, 401);
                Match m = Regex.Match(request.Path, "/sps/([^/]+)/brands/([^/]+)/consents(/request(/([0-9a-fA-F-]+))?|/changes)?$");
                if (!m.Success) return Json(new JObject { ["message"] = "no such resource" }, 404);
                string brand = m.Groups[1].Value + "/" + m.Groups[2].Value;
                if (m.Groups[3].Value == "/request" && request.Method == "POST") return Accept(brand, JArray.Parse(request.Body));
                if (m.Groups[5].Success) return Status(brand, m.Groups[5].Value);
                if (m.Groups[3].Value == "/changes") return Changes(brand, request.Query["after"], int.Parse(request.Query["limit"] ?? "999"));
                if (m.Groups[3].Value == "" && request.Method == "POST") return Change(brand, JObject.Parse(request.Body));
                return Json(new JObject { ["message"] = "no such resource" }, 404);
            }
        }

        private static HttpReply Json(JToken body, int status = 200) => new HttpReply(body.ToString(Formatting.None), "application/json; charset=utf-8", status);

        /// <summary>Why the registry can't take a consent (its code and the field), or null.</summary>
        private static string[] Invalid(JObject consent)
        {
            string type = (string)consent["type"], recipient = (string)consent["recipient"] ?? "";
            if (type != "MESAJ" && type != "ARAMA" && type != "EPOSTA") return new[] { "INVALID_TYPE", "type" };
            if (type == "EPOSTA" ? !Regex.IsMatch(recipient, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") : !Regex.IsMatch(recipient, @"^\+90[0-9]{10}$"))
                return new[] { "INVALID_RECIPIENT", "recipient" };
            if ((string)consent["status"] != "ONAY" && (string)consent["status"] != "RET") return new[] { "INVALID_STATUS", "status" };
            if ((string)consent["recipientType"] == "TACIR") return null;
            if ((string)consent["recipientType"] != "BIREYSEL") return new[] { "INVALID_RECIPIENT_TYPE", "recipientType" };
            if (!((string)consent["source"] ?? "").StartsWith("HS_") && !((string)consent["source"] ?? "").StartsWith("IYS_")) return new[] { "INVALID_SOURCE", "source" };
            DateTime date;
            if (!DateTime.TryParseExact((string)consent["consentDate"], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || date > DateTime.Now.AddMinutes(1))
                return new[] { "INVALID_CONSENT_DATE", "consentDate" };
            return null;
        }

        private static JObject Stamp(JObject consent)
        {
            consent["creationDate"] = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
            consent["transactionId"] = Guid.NewGuid().ToString("N");
            return consent;
        }

        private HttpReply Accept(string brand, JArray consents)
        {
            JArray errors = new JArray();
            for (int i = 0; i < consents.Count; i++)
            {
                string[] invalid = Invalid((JObject)consents[i]);
                if (invalid != null)
                    errors.Add(new JObject { ["index"] = i, ["location"] = new JArray("body", i, invalid[1]), ["code"] = invalid[0], ["message"] = invalid[1] + " is not valid" });
            }
            if (errors.Count > 0) return Json(new JObject { ["errors"] = errors }, 422);
            string requestId = Guid.NewGuid().ToString();
            foreach (JObject consent in consents)
            {
                consent["subRequestId"] = Guid.NewGuid().ToString();
                Stamp(consent);
            }
            requests[brand + "/" + requestId.Replace("-", "")] = consents;
            return Json(new JObject { ["requestId"] = requestId, ["subRequests"] = consents }, 202);
        }

        private HttpReply Status(string brand, string requestId)
        {
            JArray consents;
            requestId = requestId.Replace("-", "").ToLowerInvariant();
            if (!requests.TryGetValue(brand + "/" + requestId, out consents)) return Json(new JObject { ["message"] = "no such request" }, 404);
            // Every sub-request is reported as success here, while the real registry can also
            // report a sub-request as failed.
            return Json(new JArray(consents.Select((c, i) => new JObject
            {
                ["requestId"] = Guid.ParseExact(requestId, "N").ToString(), ["subRequestId"] = c["subRequestId"], ["index"] = i,
                ["status"] = "success", ["creationDate"] = c["creationDate"], ["transactionId"] = c["transactionId"]
            })));
        }

        private HttpReply Change(string brand, JObject consent)
        {
            if (consent["recipientType"] == null) consent["recipientType"] = "BIREYSEL";
            if (consent["source"] == null) consent["source"] = "IYS_" + (string)consent["recipientType"];
            if (consent["consentDate"] == null) consent["consentDate"] = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
            string[] invalid = Invalid(consent);
            if (invalid != null) return Json(new JObject { ["errors"] = new JArray(new JObject { ["index"] = 0, ["code"] = invalid[0], ["message"] = invalid[1] + " is not valid" }) }, 422);
            Stamp(consent)["brand"] = brand;
            changes.Add(consent);
            return Json(new JObject { ["transactionId"] = consent["transactionId"], ["creationDate"] = consent["creationDate"] });
        }

        /// <summary>The brand's changes after the cursor (the count of changes already seen), with the next cursor.</summary>
        private HttpReply Changes(string brand, string after, int limit)
        {
            int seen = string.IsNullOrEmpty(after) ? 0 : int.Parse(after);
            List<JObject> list = changes.Where(c => (string)c["brand"] == brand).Skip(seen).Take(limit).ToList();
            return Json(new JObject
            {
                ["after"] = (seen + list.Count).ToString(),
                ["list"] = new JArray(list.Select(c => { JObject o = (JObject)c.DeepClone(); o.Remove("brand"); return o; }))
            });
        }
    }
}
