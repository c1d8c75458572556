/*
 * Serializable per-user record of eight alert flags, an Admin and a Stuff variant for each of four
 * alert kinds, keyed by UserId and holding data only.
 */
using System;
using System.Data.SqlClient;

namespace SMSCenter.Users.Configs
{
    [Serializable]
    public class UserSettingsAlert
    {
        public int UserId;

        public bool NewsletterAdmin;
        public bool NewsletterStuff;
        public bool CyriticalSystemAdmin;
        public bool CyriticalSystemStuff;
        public bool WeeklyBalanceAdmin;
        public bool WeeklyBalanceStuff;
        public bool MessageSendAdmin;
        public bool MessageSendStuff;
    }


}
