/*
 * Result of a posted item: checked, unchecked or left at default.
 */
using System.Xml.Serialization;
namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    public enum EPostItemResultValue : int
    {
        Checked = 1,
        Unchecked = 2,
        Default = 3
    }
}
