// Stand-in for the Turkcell MMSC's MM7 endpoint (its own port): reads one HTTP/1.0 POST per connection whose
// body is a MIME multipart/related (the SOAP SubmitReq first, then the content parts), keeps the request as
// <n>.txt and a line in submitted.log (transaction, sender, service, subject, recipients, the parts' types and
// texts), and answers the MM7 status: 2601 without a ServiceId, 2007 without a content part, else 1000 with a
// MessageID per recipient (in national form, without 90), or 2502 for a recipient that is no mobile number.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace SMSCenter.Stubs
{
    public class Mm7Server
    {
        private readonly TcpListener listener;
        private readonly string folder;
        private int count;

        public Mm7Server(int port, string folder)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.folder = folder;
            Directory.CreateDirectory(folder);
            count = Directory.GetFiles(folder, "*.txt").Length;
        }

        public void Start()
        {
            Program.Accept(listener, serve);
        }

        private static string readLine(Stream stream)
        {
            List<byte> line = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n') line.Add((byte)b);
            return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
        }

        private void serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                string requestLine = readLine(stream), line;
                Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                while ((line = readLine(stream)) != "")
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                byte[] body = new byte[int.Parse(headers["Content-Length"])];
                for (int read = 0; read < body.Length;) read += stream.Read(body, read, body.Length - read);
                string text = Encoding.UTF8.GetString(body);
                int n = Interlocked.Increment(ref count);
                File.WriteAllText(Path.Combine(folder, n + ".txt"), requestLine + "\r\n" + string.Join("\r\n", headers.Select(h => h.Key + ": " + h.Value)) + "\r\n\r\n" + text);

                string boundary = Regex.Match(headers["Content-Type"], "boundary=\"?([^\";]+)").Groups[1].Value;
                List<KeyValuePair<string, string>> parts = text.Split(new[] { "--" + boundary }, StringSplitOptions.None).Skip(1)
                    .Where(p => !p.StartsWith("--")).Select(p =>
                    {
                        int split = p.IndexOf("\r\n\r\n");
                        string type = Regex.Match(p.Substring(0, split), "Content-Type: *([^\r\n]*)", RegexOptions.IgnoreCase).Groups[1].Value;
                        return new KeyValuePair<string, string>(type, p.Substring(split + 4, p.Length - split - 6));
                    }).ToList();
                XmlDocument soap = new XmlDocument();
                soap.LoadXml(parts[0].Value);
                string field(string name) => soap.SelectSingleNode("//*[local-name()='" + name + "']")?.InnerText ?? "";
                // Only Number elements under Bcc that carry no namespace count as recipients,
                // because an unprefixed XPath name matches only the empty namespace. To and Cc
                // recipients, which an MM7 SubmitReq may also hold, are not read here, unlike the
                // field lookups above, which ignore namespaces.
                string[] recipients = soap.SelectNodes("//Recipients/Bcc/Number").OfType<XmlNode>().Select(x => x.InnerText).ToArray();

                int status = field("ServiceId") == "" ? 2601 : parts.Count < 2 ? 2007 : 1000;
                string responses = status != 1000 ? "" : string.Concat(recipients.Select(r =>
                {
                    string national = r.StartsWith("90") ? r.Substring(2) : r;
                    bool valid = Regex.IsMatch(national, "^5[0-9]{9}$");
                    return "<Response><Recepient>" + national + "</Recepient><Status><StatusCode>" + (valid ? 1000 : 2502) + "</StatusCode><StatusText>"
                        + (valid ? "Success" : "Invalid recipient") + "</StatusText></Status><MessageID>" + (valid ? "MM7-" + n + "-" + national : "") + "</MessageID></Response>";
                }));
                string statusText = status == 1000 ? "Success" : status == 2601 ? "Missing parameter: ServiceId" : "Message format corrupt";
                HttpServer.Keep(folder, "submitted.log", string.Join("\t", DateTime.UtcNow.ToString("o"), n, field("TransactionID").Trim(), field("SenderAddress"),
                    field("ServiceId"), field("Subject"), string.Join(",", recipients), string.Join(" | ", parts.Select(p => p.Key + ": " + p.Value)), status));

                string reply = "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body><Status><StatusCode>" + status
                    + "</StatusCode><StatusText>" + statusText + "</StatusText></Status><Turkcell><Responses>" + responses + "</Responses></Turkcell></SOAP-ENV:Body></SOAP-ENV:Envelope>";
                byte[] answer = Encoding.UTF8.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + Encoding.UTF8.GetByteCount(reply) + "\r\n\r\n" + reply);
                stream.Write(answer, 0, answer.Length);
            }
        }
    }
}
