/*
 * Serializable per-user holder of a service URL, credentials and sender value, keyed by UserId,
 * with no behavior.
 */
using System;
using System.Data.SqlClient;

namespace SMSCenter.Users.Configs
{
    [Serializable]
    public class UserSettingsOTP
    {
        public int UserId;

        public string ServiceUrl;             
        public string Username;
        public string Password;        
        public string Sender;        
    }
}
