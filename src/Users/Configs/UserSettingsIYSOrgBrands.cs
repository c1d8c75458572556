/*
 * Serializable row of brand and IYS codes for a user, plus a separate Sms-prefixed set with its
 * own active flag, codes and byte permission status; data only.
 */
using System;
using System.Data.SqlClient;

namespace SMSCenter.Users.Configs
{
    [Serializable]
    public class UserSettingsIYSOrgBrands
    {
        public int Id;
        public int UserId;
        public bool IsActive;
        public int BrandCode;
        public int IYSCode;

        public bool SmsIsActive;
        public int SmsBrandCode;
        public int SmsIYSCode; 
        public byte SmsPermissionStatus;
    }


}
