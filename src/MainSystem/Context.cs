/*
 * Builds every service of the system in a fixed order, starts those that are Service objects,
 * makes the MarshalByRefObject ones reachable over .NET Remoting, and later tears all of it down.
 * Start fills the static properties one after another, and later steps read earlier ones: logging
 * needs Paths, and most services read Variables. Each started service goes onto a stack, so Stop
 * halts them in the reverse order of starting. Stop disconnects the remote endpoints before
 * stopping any service. The logging helpers only pass messages on to three log4net loggers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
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
        /// <summary>
        /// Fetched by name when the class is first used; only the LogTTelekom* helpers write to it.
        /// </summary>
        private static readonly ILog tTelekomServiceLog = LogManager.GetCustomLogger("tTelekomServiceLog");
        /// <summary>
        /// A service is pushed only after its Start returns, so one whose Start throws is never
        /// stopped by Stop.
        /// </summary>
        private static readonly Stack<Service> startedServices = new Stack<Service>();
        /// <summary>
        /// Holds what publish marshaled, so unpublish can disconnect exactly those objects.
        /// </summary>
        private static readonly List<MarshalByRefObject> publishedServices = new List<MarshalByRefObject>();
        /// <summary>
        /// Registered by publish and unregistered by unpublish; it stays unset until Start reaches
        /// publish.
        /// </summary>
        private static TcpChannel remotingChannel;

        /// <summary>
        /// publish reflects over these public static properties, so each value that is a
        /// MarshalByRefObject gets the property's name as its remoting URI; renaming a property
        /// changes the address remote programs must use.
        /// </summary>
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

        /// <summary>
        /// A boxed bool is not a MarshalByRefObject, so publish never exposes this flag even though
        /// it is a public static property.
        /// </summary>
        public static bool IsStarted { get; private set; }

        public static void Start(string systemFolder)
        {
            if (IsStarted)
            {
                throw new InvalidOperationException("MainSystem is already started.");
            }
            // The folder is resolved to a full path once, against the current directory, so later
            // relative changes of directory do not move the system folder.
            Paths = new Paths(Path.GetFullPath(systemFolder));
            // Logging is set up from the config folder before the first LogSystemInfo call; the
            // earlier steps cannot log.
            LogManager.Initialize(Paths.Config);
            LogSystemInfo("MainSystem starts - 1 : Paths " + Paths.System);
            // The later steps read settings from this object (BulkMailActive, the DbJob sizes,
            // RemotingPort), so it must be loaded before them.
            Variables = new Variable(Path.Combine(Paths.Config, "variables.xml"));
            LogSystemInfo("MainSystem starts - 2 : Variables");
            // Databases, Users and AddressListManager are only constructed and never passed to
            // start, so Stop does not stop them.
            Databases = new DatabaseProvider();
            LogSystemInfo("MainSystem starts - 3 : Databases");
            Users = new UserProvider();
            LogSystemInfo("MainSystem starts - 4 : Users");
            Authorize = new AuthorizeManager();
            start(Authorize);
            AddressListManager = new AddressListManager();
            Gateway = new GatewayProvider();
            start(Gateway);
            // When bulk mail is off, MailGateway stays null; publish skips it because null fails
            // the MarshalByRefObject test.
            if (Variables.BulkMailActive)
            {
                MailGateway = new BulkMailGatewayProvider();
                start(MailGateway);
            }
            DbJobCommander = new DBJobCommander(Variables.DbJobThreadSize, Variables.DbJobQueCheckSecond, Variables.DbJobQueLimit);
            start(DbJobCommander);
            ScheduleManager = new ScheduleManager();
            start(ScheduleManager);
            // Publishing comes after every property is set, so remote callers cannot reach a
            // service that is still half built.
            publish();
            // Set last: if any step above throws, the flag stays false and Stop refuses to run.
            IsStarted = true;
            LogSystemInfo("MainSystem started.");
        }

        public static void Stop()
        {
            if (!IsStarted)
            {
                throw new SystemNotReadyException();
            }
            // Cleared before teardown, so a second Stop throws even if this one fails partway
            // through.
            IsStarted = false;
            // Remote callers are cut off before the services they call are stopped.
            unpublish();
            // With bulk mail on, the pop order is ScheduleManager, DbJobCommander, MailGateway,
            // Gateway, Authorize.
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

        /// <summary>
        /// Other programs (the panel, an incoming-message receiver) reach the services over .NET
        /// Remoting: each MarshalByRefObject of the Context is published under its member name,
        /// tcp://127.0.0.1:RemotingPort/Users, /Authorize, /Gateway, ...
        /// </summary>
        private static void publish()
        {
            Hashtable properties = new Hashtable { { "port", Variables.RemotingPort }, { "bindTo", "127.0.0.1" }, { "machineName", "127.0.0.1" } };
            // TypeFilterLevel.Full lets the binary formatter accept any serializable type from
            // clients, including object references passed as arguments.
            remotingChannel = new TcpChannel(properties, null, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(remotingChannel, false);
            foreach (PropertyInfo property in typeof(Context).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // The pattern test also skips null values and any value that is not a
                // MarshalByRefObject, such as Paths.
                if (property.GetValue(null, null) is MarshalByRefObject service)
                {
                    RemotingServices.Marshal(service, property.Name);
                    publishedServices.Add(service);
                }
            }
            LogSystemInfoFormat("MainSystem published {0} services on tcp://127.0.0.1:{1}/", publishedServices.Count, Variables.RemotingPort);
        }

        private static void unpublish()
        {
            // Disconnect is called before the channel is unregistered, so no published object
            // stays reachable through another channel.
            publishedServices.ForEach(service => RemotingServices.Disconnect(service));
            publishedServices.Clear();
            ChannelServices.UnregisterChannel(remotingChannel);
        }

        /// <summary>
        /// These helpers write to LogManager.SystemLog; the LogTcell* ones write to
        /// LogManager.TurkcellServiceLog, and the LogTTelekom* ones to the custom logger above.
        /// </summary>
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
