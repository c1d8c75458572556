/*
 * Accepted input kinds for a content item, numbered from 0.
 */
using System.Xml.Serialization;
namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    public enum EInputValueType : int
    {
        NUMERIC = 0,
        ALPHANUMERIC = 1,
        PASSWORD_NUMERIC = 2
    }
}
