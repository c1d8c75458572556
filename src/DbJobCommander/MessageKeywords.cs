/*
 * A serializable pairing of a keyword with its reply and an optional match count.
 */
using System;

namespace SMSCenter.DbJobCommander
{
    [Serializable]
    public class MessageKeywords
    {
        public string Key { get; set; }
        public string Reply { get; set; }
        public int? MatchCount { get; set; }
    }
}
