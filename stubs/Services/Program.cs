// Stand-ins for the outside services the program talks to (see the README): each listens on
// this machine and keeps what it is sent under the folder given as the first argument.
using System;
using System.IO;
using System.Threading;

namespace SMSCenter.Stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "stubs-data");
            Directory.CreateDirectory(folder);
            new SmtpServer(2525, Path.Combine(folder, "smtp")).Start();
            new SmppServer(2775, Path.Combine(folder, "smpp")).Start();
            Console.WriteLine("stubs: listening (smtp 127.0.0.1:2525, smpp 127.0.0.1:2775), keeping what they get in " + folder);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            return 0;
        }
    }
}
