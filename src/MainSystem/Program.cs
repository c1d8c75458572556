using System;
using System.Threading;

namespace MainSystem
{
    /// <summary>
    /// Starts the system on the given system folder and runs until SIGINT or SIGTERM.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: SMSCenter.exe <system folder>");
                return 2;
            }
            ManualResetEvent stopSignal = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopSignal.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopSignal.Set();
            Context.Start(args[0]);
            Console.WriteLine("MainSystem started; Ctrl-C stops it.");
            stopSignal.WaitOne();
            Context.Stop();
            return 0;
        }
    }
}
