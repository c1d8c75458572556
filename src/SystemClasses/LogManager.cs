/*
 * Provides the named log4net loggers for the system and for each service connector. The static
 * constructor fetches every logger once by name through GetCustomLogger, and the properties only
 * return those instances. Initialize loads logConfig.xml from the given folder into log4net, which
 * is where the appenders and levels for these logger names are defined.
 */
using System.IO;
using log4net;
using log4net.Config;

namespace SMSCenter.SystemClasses
{
    public static class LogManager
    {
        private static ILog systemLog;
        private static ILog smppLog;
        private static ILog turkcellServiceLog;
        private static ILog webServicesLog;
        private static ILog kievstarServiceLog;
        private static ILog turkcellMMSServiceLog;
        private static ILog bulkMailLog;
        private static ILog telvirixCorpLog;
        private static ILog telvirixSSGLog;
        private static ILog vodafoneServiceLog;
        private static ILog addressbookApiLog;


        public static ILog SystemLog
        {
            get { return systemLog; }
        }

        public static ILog SmppLog
        {
            get { return smppLog; }
        }

        public static ILog TurkcellServiceLog
        {
            get { return turkcellServiceLog; }
        }

        public static ILog WebServicesLog
        {
            get { return webServicesLog; }
        }

        public static ILog KievstarServiceLog
        {
            get { return kievstarServiceLog; }
        }
        public static ILog TurkcellMMSServiceLog
        {
            get { return turkcellMMSServiceLog; }
        }

        public static ILog BulkMailLog
        {
            get { return bulkMailLog; }
        }

        public static ILog TelvirixCorpLog
        {
            get { return telvirixCorpLog; }
        }

        public static ILog TelvirixSSGLog
        {
            get { return telvirixSSGLog; }
        }

        public static ILog VodafoneServiceLog
        {
            get { return vodafoneServiceLog; }
        }
        public static ILog AddressBookApiLog
        {
            get { return addressbookApiLog; }
        }
        
        /// <summary>
        /// Runs once before any member of the class is first used, so each property is already set
        /// when it is read; each name must match a logger name in logConfig.xml to get its own
        /// settings.
        /// </summary>
        static LogManager()
        {
            systemLog = GetCustomLogger("systemLog");
            smppLog = GetCustomLogger("smppLog");
            turkcellServiceLog = GetCustomLogger("turkcellServiceLog");
            webServicesLog = GetCustomLogger("webServicesLog");
            kievstarServiceLog = GetCustomLogger("kievstarServiceLog");
            turkcellMMSServiceLog = GetCustomLogger("turkcellMMSServiceLog");
            bulkMailLog = GetCustomLogger("bulkMailLog");
            telvirixCorpLog = GetCustomLogger("telvirixCorpLog");
            telvirixSSGLog = GetCustomLogger("telvirixSSGLog");
            vodafoneServiceLog = GetCustomLogger("vodafoneServiceLog");
            addressbookApiLog = GetCustomLogger("addressbookApiLog");
        }

        /// <summary>
        /// Passes straight to log4net, which returns the same logger for the same name, so callers
        /// can also fetch loggers beyond the fixed set.
        /// </summary>
        public static ILog GetCustomLogger(string logerName)
        {
            return log4net.LogManager.GetLogger(logerName);
        }

        public static void Initialize(string configFolder)
        {
            // Combines the folder with the fixed file name, e.g. C:\sms\config gives
            // C:\sms\config\logConfig.xml.
            XmlConfigurator.Configure(new FileInfo(Path.Combine(configFolder, "logConfig.xml")));
        }
    }
}
