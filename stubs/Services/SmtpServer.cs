// Stand-in for the SMTP server the e-mail gateway sends through: accepts any login and keeps
// each message as an .eml file (envelope in X-Envelope-* headers) in its folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SMSCenter.Stubs
{
    public class SmtpServer
    {
        private readonly TcpListener listener;
        private readonly string folder;
        private int count;

        public SmtpServer(int port, string folder)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.folder = folder;
            Directory.CreateDirectory(folder);
            count = Directory.GetFiles(folder, "*.eml").Length;
        }

        public void Start()
        {
            Program.Accept(listener, serve);
        }

        private void serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, new UTF8Encoding(false)))
            using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 smscenter-stub ESMTP");
                string from = "", to = "", line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    if (verb == "EHLO") { writer.WriteLine("250-smscenter-stub"); writer.WriteLine("250 AUTH PLAIN LOGIN"); }
                    else if (verb == "HELO") writer.WriteLine("250 smscenter-stub");
                    else if (verb == "AUTH")
                    {
                        // LOGIN asks for the user name and the password; PLAIN may carry them inline.
                        string[] parts = line.Split(' ');
                        if (parts.Length > 1 && parts[1].ToUpperInvariant() == "LOGIN")
                        {
                            if (parts.Length < 3) { writer.WriteLine("334 VXNlcm5hbWU6"); reader.ReadLine(); }
                            writer.WriteLine("334 UGFzc3dvcmQ6"); reader.ReadLine();
                        }
                        else if (parts.Length < 3) { writer.WriteLine("334 "); reader.ReadLine(); }
                        writer.WriteLine("235 2.7.0 Authentication successful");
                    }
                    else if (verb == "MAIL") { from = line.Substring(line.IndexOf(':') + 1).Trim(); to = ""; writer.WriteLine("250 OK"); }
                    else if (verb == "RCPT") { to += (to.Length > 0 ? ", " : "") + line.Substring(line.IndexOf(':') + 1).Trim(); writer.WriteLine("250 OK"); }
                    else if (verb == "DATA")
                    {
                        // DATA is taken even without an earlier MAIL or RCPT, and the message is
                        // kept with empty envelope headers. An RFC 5321 server answers 503 to such
                        // a bad sequence of commands.
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                        {
                            data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                        }
                        int number = Interlocked.Increment(ref count);
                        string file = Path.Combine(folder, number.ToString("D6") + ".eml");
                        File.WriteAllText(file, "X-Envelope-From: " + from + "\r\nX-Envelope-To: " + to + "\r\n" + data);
                        Console.WriteLine("stubs: smtp kept " + file + " from " + from + " to " + to);
                        writer.WriteLine("250 OK queued as " + number);
                    }
                    else if (verb == "QUIT") { writer.WriteLine("221 Bye"); break; }
                    else writer.WriteLine(verb == "RSET" || verb == "NOOP" ? "250 OK" : "502 Command not implemented");
                }
            }
        }
    }
}
