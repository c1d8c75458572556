// Stand-in for the Türk Telekom customer services, over HTTPS on 127.0.0.1:8443 (the program's clients use
// transport security): its certificate is tls/stub.pfx, which the start and test commands make the program
// trust (tls/stub.crt in Mono's certificate store under $TMPDIR/smscenter-tls). The client id ends the path.
//   /telekom/msisdn/<client>    getMSISDNlistwithTCID: the numbers of a TCID (the TCKN rules of TcellServer);
//                               a TCID it does not know is the fault "No Msisdn found", a malformed one "Invalid TCID".
//   /telekom/customer/<client>  getCustomerInfoQuery: ResultCode 0 when the number is one of the TCID's, else 1.
// Each request is a line in <folder>/telekom.log.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace SMSCenter.Stubs
{
    public static class TelekomServer
    {
        private static string folder;
        private static X509Certificate2 certificate;

        public static void Start(int port, string keepFolder)
        {
            folder = keepFolder;
            certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tls", "stub.pfx"), "");
            Program.Accept(new TcpListener(IPAddress.Loopback, port), Serve);
        }

        /// <summary>One request a connection: the HTTP request read from the TLS stream, its answer, close.</summary>
        private static void Serve(TcpClient client)
        {
            using (client)
            using (SslStream tls = new SslStream(client.GetStream()))
            {
                try
                {
                    tls.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                    string head = "";
                    while (!head.EndsWith("\r\n\r\n"))
                    {
                        int b = tls.ReadByte();
                        if (b < 0) return;
                        head += (char)b;
                    }
                    string[] lines = head.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    var request = new HttpRequest { Method = lines[0].Split(' ')[0], Path = lines[0].Split(' ')[1], Headers = new System.Collections.Specialized.NameValueCollection() };
                    foreach (string line in lines.Skip(1)) request.Headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                    if ((request.Headers["Expect"] ?? "").Contains("100-continue")) Write(tls, "HTTP/1.1 100 Continue\r\n\r\n");
                    byte[] body = new byte[int.Parse(request.Headers["Content-Length"] ?? "0")];
                    for (int read = 0; read < body.Length;)
                    {
                        int n = tls.Read(body, read, body.Length - read);
                        if (n <= 0) return;
                        read += n;
                    }
                    request.BodyBytes = body;
                    request.Body = Encoding.UTF8.GetString(body);
                    HttpReply reply;
                    try { reply = Telekom(request); }
                    catch (Exception e) { reply = new HttpReply(e.ToString(), "text/plain", 500); }
                    byte[] answer = Encoding.UTF8.GetBytes(reply.Body);
                    Write(tls, "HTTP/1.1 " + reply.Status + " " + (reply.Status == 200 ? "OK" : "Error") + "\r\nContent-Type: " + reply.ContentType
                        + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n");
                    tls.Write(answer, 0, answer.Length);
                    tls.Flush();
                }
                catch (IOException)
                {
                    // the caller went away
                }
                catch (AuthenticationException)
                {
                    // a caller that does not trust the certificate
                }
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static HttpReply Telekom(HttpRequest request)
        {
            XmlDocument doc = TcellServer.Xml(request.Body);
            XmlElement body = (XmlElement)doc.SelectSingleNode("//*[local-name()='Body']");
            XmlElement message = body.ChildNodes.OfType<XmlElement>().First();
            // the answer's elements take the namespaces of the request's
            string ns = message.NamespaceURI;
            string tid = TcellServer.Get(doc.DocumentElement, "Tid"), tcid = TcellServer.Get(doc.DocumentElement, "TCID");
            string client = request.Path.TrimEnd('/').Split('/').Last();
            bool known = TcellServer.KnownTckn(tcid);
            if (request.Path.StartsWith("/telekom/msisdn/"))
            {
                string[] numbers = known ? TcellServer.Msisdns(tcid) : new string[0];
                string fault = known ? null : Regex.IsMatch(tcid, "^[0-9]{11}$") ? "No Msisdn found" : "Invalid TCID";
                HttpServer.Keep(folder, "telekom.log", DateTime.UtcNow.ToString("s") + " getMSISDNlistwithTCID client=" + client + " tid=" + tid + " tcid=" + tcid + " -> " + (fault ?? string.Join(",", numbers)));
                if (fault != null) return TcellServer.Fault(fault);
                string inner = message.ChildNodes.OfType<XmlElement>().Select(e => e.NamespaceURI).FirstOrDefault() ?? ns;
                return TcellServer.Soap("<getMSISDNlistwithTCIDReply xmlns=\"" + ns + "\"><ResponseHeader xmlns=\"" + inner + "\"><Tid>" + tid
                    + "</Tid></ResponseHeader><ReplyBody xmlns=\"" + inner + "\">" + string.Concat(numbers.Select(n => "<MSISDN_LIST>" + n + "</MSISDN_LIST>"))
                    + "</ReplyBody></getMSISDNlistwithTCIDReply>");
            }
            string msisdn = TcellServer.Get(message, "Msisdn");
            bool owner = known && TcellServer.Msisdns(tcid).Any(n => msisdn.Length >= 10 && n.EndsWith(msisdn.TrimStart('0')));
            HttpServer.Keep(folder, "telekom.log", DateTime.UtcNow.ToString("s") + " getCustomerInfoQuery client=" + client + " tid=" + tid + " tcid=" + tcid + " msisdn=" + msisdn + " -> " + (owner ? 0 : 1));
            string bodyNs = message.ChildNodes.OfType<XmlElement>().Select(e => e.NamespaceURI).FirstOrDefault() ?? ns;
            return TcellServer.Soap("<ResponseBody xmlns=\"" + ns + "\"><ResultCode xmlns=\"" + bodyNs + "\">" + (owner ? 0 : 1) + "</ResultCode><ResultMessage xmlns=\""
                + bodyNs + "\">" + (owner ? "MSISDN belongs to TCID" : known ? "MSISDN does not belong to TCID" : "TCID not found") + "</ResultMessage></ResponseBody>");
        }
    }
}
