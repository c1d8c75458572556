/*
 * Builds an in-memory lookup of cultures from an XML config file. The constructor lets the base
 * class load the file, then turns each config item into a Culture keyed by its code, with the item
 * name as the code and the item value as the display name. GetCulture looks a culture up by code,
 * and GetAllCultures returns the values as an array.
 */
using System;
using System.Xml.Serialization;
using SMSCenter.SystemClasses.ConfigFile;
using SMSCenter.Utils;

namespace SMSCenter.SystemClasses
{
    [Serializable]
    public class Culture
    {
        private string name;
        private string code;

        public string Name { get { return name; } set { name = value; } }
        public string Code { get { return code; } set { code = value; } }
    }

    [Serializable]
    public class Cultures : ConfigFile.XmlConfigFile
    {
        private readonly SerializableDictionary<string, Culture> cultures;
        private Culture[] allCultures;

        public Cultures(string configFile) : base(configFile)
        {
            cultures = new SerializableDictionary<string, Culture>();
            loadCultures();
        }

        public Culture[] GetAllCultures()
        {
            // The array is built on the first call and the same array is returned afterwards;
            // cultures is only filled in the constructor, so the cached copy stays in step with
            // it.
            if (allCultures == null)
            {
                allCultures = new Culture[cultures.Values.Count];
                cultures.Values.CopyTo(allCultures, 0);
            }
            return allCultures;
        }

        public Culture GetCulture(string cultureCode)
        {
            return cultures[cultureCode];
        }

        private void loadCultures()
        {
            foreach (ConfigItem item in GetItems())
            {
                Culture c = new Culture { Code = item.Name, Name = item.Value };
                cultures.Add(c.Code, c);
            }
        }
    }
}
