/*
 * Serializable per-user FTP address, port, credentials and root folder, stamped with UpdateDate;
 * it holds data only.
 */
using System;
using System.Data.SqlClient;

namespace SMSCenter.Users.Configs
{
    [Serializable]
    public class UserSettingsFtp
    {
        public int UserId;

        public string FtpAddress;
        public int FtpPort;
        public string FtpUsername;
        public string FtpPassword;
        public string FtpRoot;
        public DateTime UpdateDate;        
    }


}
