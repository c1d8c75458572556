/*
 * Kinds of page content, numbered 1 to 5, so a default value of 0 matches no member.
 */
using System.Xml.Serialization;
namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{

    public enum EPageContentType : int
    {
        Text = 1,
        Image = 2,
        Interactive = 3,
        Video = 4,
        Text_HTML = 5
    }
}
