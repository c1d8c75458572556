using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Gateway.Messages
{
    /// <summary>
    /// The gateway's CSV report part; nothing in the program calls it beyond creating it.
    /// </summary>
    public class MessageCsvReportProvider : ServiceBase
    {
    }
}
