/*
 * Serializable per-user record of two user/password pairs plus product, short code and variant
 * strings, stamped with UpdateDate; it holds data only.
 */
using System;
using System.Data.SqlClient;

namespace SMSCenter.Users.Configs
{
    [Serializable]
    public class UserSettingsTcellLocationSms
    {
        public int UserId;

        public string LbsUser;             
        public string LbsPassword;
        public string ServiceUser;
        public string ServicePassword;        
        public string ProductId;
        public string ShortCode;
        public string VariantId;
        public DateTime UpdateDate;        
    }
}
