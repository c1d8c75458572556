using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using LogManager = SMSCenter.SystemClasses.LogManager;
using SMSCenter.Authorizes;
using SMSCenter.BulkMailGateway.Provider;
using SMSCenter.DatabaseBlock;
using SMSCenter.DbJobCommander;
using SMSCenter.Gateway;
using SMSCenter.SystemClasses;
using SMSCenter.SystemClasses.Address;
using SMSCenter.SystemClasses.Schedule;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Users;

namespace MainSystem
{
    /// <summary>
    /// The hub of the running system: creates the services in the order their constructors need,
    /// starts them, and stops them in reverse order.
    /// </summary>
    public static class Context
    {
        private static readonly ILog tTelekomServiceLog = LogManager.GetCustomLogger("tTelekomServiceLog");
        private static readonly Stack<Service> startedServices = new Stack<Service>();

        public static Paths Paths { get; private set; }
        public static Variable Variables { get; private set; }
        public static DatabaseProvider Databases { get; private set; }
        public static UserProvider Users { get; private set; }
        public static AuthorizeManager Authorize { get; private set; }
        public static GatewayProvider Gateway { get; private set; }
        public static BulkMailGatewayProvider MailGateway { get; private set; }
        public static AddressListManager AddressListManager { get; private set; }
        public static DBJobCommander DbJobCommander { get; private set; }
        public static ScheduleManager ScheduleManager { get; private set; }

        public static bool IsStarted { get; private set; }

        public static void Start(string systemFolder)
        {
            if (IsStarted)
            {
                throw new InvalidOperationException("MainSystem is already started.");
            }
            Paths = new Paths(Path.GetFullPath(systemFolder));
            LogManager.Initialize(Paths.Config);
            LogSystemInfo("MainSystem starts - 1 : Paths " + Paths.System);
            Variables = new Variable(Path.Combine(Paths.Config, "variables.xml"));
            LogSystemInfo("MainSystem starts - 2 : Variables");
            Databases = new DatabaseProvider();
            LogSystemInfo("MainSystem starts - 3 : Databases");
            Users = new UserProvider();
            LogSystemInfo("MainSystem starts - 4 : Users");
            Authorize = new AuthorizeManager();
            start(Authorize);
            AddressListManager = new AddressListManager();
            Gateway = new GatewayProvider();
            start(Gateway);
            if (Variables.BulkMailActive)
            {
                MailGateway = new BulkMailGatewayProvider();
                start(MailGateway);
            }
            DbJobCommander = new DBJobCommander(Variables.DbJobThreadSize, Variables.DbJobQueCheckSecond, Variables.DbJobQueLimit);
            start(DbJobCommander);
            ScheduleManager = new ScheduleManager();
            start(ScheduleManager);
            IsStarted = true;
            LogSystemInfo("MainSystem started.");
        }

        public static void Stop()
        {
            if (!IsStarted)
            {
                throw new SystemNotReadyException();
            }
            IsStarted = false;
            while (startedServices.Count > 0)
            {
                Service service = startedServices.Pop();
                service.Stop();
                LogSystemInfo("MainSystem stopped " + service.Name);
            }
            LogSystemInfo("MainSystem stopped.");
        }

        /// <summary>
        /// Services reach each other through the Context while they start, so each is set on the
        /// Context before it is started.
        /// </summary>
        private static void start(Service service)
        {
            service.Start();
            startedServices.Push(service);
            LogSystemInfo("MainSystem started " + service.Name);
        }

        public static void LogSystemInfo(string message)
        {
            LogManager.SystemLog.Info(message);
        }

        public static void LogSystemInfoFormat(string format, params object[] args)
        {
            LogManager.SystemLog.InfoFormat(format, args);
        }

        public static void LogSystemError(string message)
        {
            LogManager.SystemLog.Error(message);
        }

        public static void LogSystemError(string message, Exception exception)
        {
            LogManager.SystemLog.Error(message, exception);
        }

        public static void LogTcellServiceInfo(string message)
        {
            LogManager.TurkcellServiceLog.Info(message);
        }

        public static void LogTcellServiceInfoFormat(string format, params object[] args)
        {
            LogManager.TurkcellServiceLog.InfoFormat(format, args);
        }

        public static void LogTcellServiceError(string message)
        {
            LogManager.TurkcellServiceLog.Error(message);
        }

        public static void LogTTelekomInfo(string message)
        {
            tTelekomServiceLog.Info(message);
        }

        public static void LogTTelekomInfoFormat(string format, params object[] args)
        {
            tTelekomServiceLog.InfoFormat(format, args);
        }

        public static void LogTTelekomError(string message)
        {
            tTelekomServiceLog.Error(message);
        }
    }
}
