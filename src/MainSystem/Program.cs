using System;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

namespace MainSystem
{
    /// <summary>
    /// Starts the system on the given system folder and runs until SIGINT or SIGTERM, then stops
    /// it.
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
            UnixSignal[] stopSignals = { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) };
            Context.Start(args[0]);
            Console.WriteLine("MainSystem started; Ctrl-C stops it.");
            UnixSignal.WaitAny(stopSignals);
            Context.Stop();
            return 0;
        }
    }
}
