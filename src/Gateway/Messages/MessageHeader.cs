using System;
using System.Collections.Generic;

namespace SMSCenter.Gateway.Messages
{
    /// <summary>
    /// Named values carried with a message (template path, subject, sender overrides, ...).
    /// Names are case-insensitive and a name that is not set reads as "".
    /// </summary>
    [Serializable]
    public class MessageHeader
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string name]
        {
            get
            {
                string value;
                return values.TryGetValue(name, out value) && value != null ? value : string.Empty;
            }
            set { values[name] = value; }
        }

        public string[] AllKeys
        {
            get { return new List<string>(values.Keys).ToArray(); }
        }

        public void Add(string name, string value)
        {
            values.Add(name, value);
        }
    }
}
