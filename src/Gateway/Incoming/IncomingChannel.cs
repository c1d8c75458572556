/*
 * Routes an incoming key to a destination mapping. Plain-text maps are looked up directly by key,
 * and regex maps are tried in the order they were added when no text map matches. The channel also
 * compiles its own key-selector pattern for callers to read through the Regex property.
 */
using System;
using System.Text.RegularExpressions;
using SMSCenter.Utils;
namespace SMSCenter.Gateway.Incoming
{
    class IncomingChannel
    {
        private SerializableDictionary<String, IncomingMap> textMaps;
        private SerializableList<IncomingMap> regexMaps;

        private string name;
        private string keySelector;
        private Regex regex = null;
     

        public IncomingChannel(string name, string keySelector)
        {
            this.name          = name;
            this.keySelector   = keySelector;
            this.textMaps      = new SerializableDictionary<string, IncomingMap>();
            this.regexMaps     = new SerializableList<IncomingMap>();
            // The selector is compiled case-insensitive and single-line, so a null or invalid
            // pattern throws here when the channel is constructed.
            this.regex = new Regex(keySelector, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
        public string Name { get { return name; } }
        public string KeySelector { get { return  keySelector; } }
        public Regex Regex { get { return regex; } }
        public void AddMap(IncomingMap map)
        {
            if (map.IsRegex)
                regexMaps.Add(map);
            else
                textMaps.Add(map.Key.ToLower(), map);
        }
        public IncomingMap FindMap(string key)
        {
            IncomingMap result = null;
            // The key is used exactly as passed. A miss here, including a case mismatch, falls
            // through to the regex scan, and null comes back if nothing matches.
            if (!textMaps.TryGetValue(key, out result))
            {
                result = getByRegex(key);
            }
            return result;
        }
        private IncomingMap getByRegex(string key)
        {
            IncomingMap result = null;
            // The first regex map that matches wins, so the order of AddMap calls decides which
            // map handles overlapping patterns.
            for (int i = 0; i < regexMaps.Count; i++)
            {
                if (regexMaps[i].Regex.IsMatch(key))                     
                {
                    result = regexMaps[i];
                    break;
                }
            }
            return result;
        }
    }
}
