using System.Xml.Serialization;
namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    /// <summary>
    /// Values start at 1, so a zero-initialised field holds no named member.
    /// </summary>
    public enum EContentItemType : int
    {
        Input = 1,
        Radio = 2,
        Check = 3,
        None = 4,
        Rating = 5,
        /// <summary>
        /// Demographic Data is the variable for demographic information. Just one demographic field can be entered for each mobil info
        /// </summary>
        Demographic = 6
    }
}
