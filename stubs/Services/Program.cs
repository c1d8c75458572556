// Stand-ins for the outside services the program talks to (see the README): each listens on
// this machine and keeps what it is sent under the folder given as the first argument.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace SMSCenter.Stubs
{
    public static class Program
    {
        public static HttpServer Http;

        public static int Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "stubs-data");
            Directory.CreateDirectory(folder);
            new SmtpServer(2525, Path.Combine(folder, "smtp")).Start();
            SmppServer smpp = new SmppServer(2775, Path.Combine(folder, "smpp"));
            smpp.Start();
            new Mm7Server(8077, Path.Combine(folder, "mm7")).Start();
            Http = new HttpServer(8088);
            // Each HTTP stand-in maps its path prefix here, before Http.Start().
            Http.Map("/smpp/", smpp.Control);
            Http.Map("/billing/", new BillingServer(Path.Combine(folder, "billing")).Serve);
            Http.Map("/panel/", new PanelServer(Path.Combine(folder, "panel")).Serve);
            Http.Map("/vodafone/", new VodafoneServer(Path.Combine(folder, "vodafone")).Serve);
            Http.Map("/addressbook/", new AddressBookServer(Path.Combine(folder, "addressbook")).Serve);
            TelvirixServer.Map(Http, Path.Combine(folder, "telvirix"));
            Http.Map("/iys/", new IysServer(Path.Combine(folder, "iys")).Serve);
            Http.Start();
            Console.WriteLine("stubs: listening (smtp 127.0.0.1:2525, smpp 127.0.0.1:2775, http 127.0.0.1:8088), keeping what they get in " + folder);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            return 0;
        }

        /// <summary>
        /// Starts the listener and serves each connection on its own task.
        /// </summary>
        public static void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    Task.Run(() => serve(client));
                }
            });
        }
    }
}
