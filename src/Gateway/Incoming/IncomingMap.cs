/*
 * Holds one routing rule: a key, a destination, a user id and an alert mail address. The key is
 * treated either as literal text or as a pattern, and IncomingChannel sorts each map into its text
 * or regex collection by IsRegex.
 */
using System.Text.RegularExpressions;

namespace SMSCenter.Gateway.Incoming
{
    class IncomingMap
    {
        private string key;
        private string to;
        private int userId;
        private Regex regex;
        private bool isRegex;
        private string alertMail;

        public IncomingMap(string key, string to, int userId, string alertMail, bool isRegex)
        {
            this.key = key;
            this.to = to;
            this.userId = userId;
            this.alertMail = alertMail;
            this.isRegex = isRegex;

            if (isRegex)
            {
                // The pattern is compiled only for regex maps. For text maps Regex stays null,
                // which is fine because only regex maps are ever matched against it.
                this.regex = new Regex(key, RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
            }
        }

        public string Key { get { return key; } }
        public string TO { get { return to; } }
        public int UserId { get { return userId; } }
        public bool IsRegex { get { return isRegex; } }
        public string AlertMail { get { return alertMail; } }
        public Regex Regex { get { return regex; } }
    }
}
