/*
 * Progress states for a TCKN query, from Wait = 1 through two completion states.
 */
using System.Xml.Serialization;

namespace SMSCenter.DbJobCommander.TcellServices.SmartCapabilities
{
    public enum ETcellSmartTcknQueryCategory
    {
        Wait = 1,
        Query = 2,
        Completed = 3,
        CompletedWithError = 4
    }
}
