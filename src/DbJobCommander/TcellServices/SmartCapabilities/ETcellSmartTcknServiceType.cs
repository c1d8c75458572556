/*
 * Selects which of the two smart TCKN services a request uses.
 */
using System.Xml.Serialization;

namespace SMSCenter.DbJobCommander.TcellServices.SmartCapabilities
{
    public enum ETcellSmartTcknServiceType
    {
        SearchMsisdn = 1,
        ConfirmMsisdn = 2
    }
}
