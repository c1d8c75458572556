/*
 * Serializable per-user record of a byte subscription type and its start date, with no behavior.
 */
using System;
using System.Data.SqlClient;

namespace SMSCenter.Users.Configs
{
    [Serializable]
    public class UserSettingsSubscription
    {
        public int UserId;
        public byte AllInOneSubscriptionType;
        public DateTime AllInOneSubscriptionStartDate;
    }
}
