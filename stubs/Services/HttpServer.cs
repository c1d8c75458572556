// One HTTP listener on this machine for every stand-in that speaks HTTP (SOAP, REST, form posts):
// each registers its path prefix with Map, and the longest prefix that fits a request serves it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace SMSCenter.Stubs
{
    public sealed class HttpRequest
    {
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public NameValueCollection Headers;
        public string ContentType;
        public byte[] BodyBytes;
        public string Body;
    }

    public sealed class HttpReply
    {
        public int Status = 200;
        public string ContentType = "text/xml; charset=utf-8";
        public string Body = "";

        public HttpReply(string body, string contentType = null, int status = 200)
        {
            Body = body ?? "";
            if (contentType != null) ContentType = contentType;
            Status = status;
        }
    }

    public sealed class HttpServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<HttpRequest, HttpReply>> handlers =
            new Dictionary<string, Func<HttpRequest, HttpReply>>(StringComparer.OrdinalIgnoreCase);
        public readonly int Port;

        public HttpServer(int port)
        {
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>Serves every request whose path starts with prefix (e.g. "/telvirix/").</summary>
        public void Map(string prefix, Func<HttpRequest, HttpReply> handler)
        {
            lock (handlers) handlers[prefix] = handler;
        }

        public void Start()
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context = await listener.GetContextAsync();
                    Task.Run(() => serve(context));
                }
            });
        }

        private void serve(HttpListenerContext context)
        {
            HttpReply reply;
            try
            {
                HttpRequest request = read(context.Request);
                Func<HttpRequest, HttpReply> handler;
                lock (handlers)
                {
                    handler = handlers.Where(h => request.Path.StartsWith(h.Key, StringComparison.OrdinalIgnoreCase))
                        .OrderByDescending(h => h.Key.Length).Select(h => h.Value).FirstOrDefault();
                }
                reply = handler == null ? new HttpReply("no stand-in at " + request.Path, "text/plain", 404) : handler(request);
            }
            catch (Exception e)
            {
                reply = new HttpReply(e.ToString(), "text/plain", 500);
            }
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(reply.Body);
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the caller went away
            }
        }

        private static HttpRequest read(HttpListenerRequest r)
        {
            MemoryStream body = new MemoryStream();
            if (r.HasEntityBody) r.InputStream.CopyTo(body);
            return new HttpRequest
            {
                Method = r.HttpMethod,
                Path = r.Url.AbsolutePath,
                Query = r.QueryString,
                Headers = r.Headers,
                ContentType = r.ContentType ?? "",
                BodyBytes = body.ToArray(),
                Body = Encoding.UTF8.GetString(body.ToArray())
            };
        }

        /// <summary>Appends one line to a stand-in's log in its folder, so a run can be checked from outside.</summary>
        public static void Keep(string folder, string file, string line)
        {
            Directory.CreateDirectory(folder);
            lock (typeof(HttpServer)) File.AppendAllText(System.IO.Path.Combine(folder, file), line.Replace("\r", " ").Replace("\n", " ") + "\n");
        }
    }
}
