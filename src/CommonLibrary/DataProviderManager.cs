using System.Collections.Generic;
using System.Xml;

namespace CMFNET.CommonLibrary
{
    /// <summary>
    /// Keeps the connection string of each database named in databases.xml.
    /// </summary>
    public class DataProviderManager
    {
        private readonly Dictionary<string, string> providers = new Dictionary<string, string>();

        public static string DefaultDataProvider { get; set; }

        public string this[string name]
        {
            get { return providers[name]; }
        }

        public void LoadDatabases(string xmlPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlPath);
            foreach (XmlNode databaseNode in doc.SelectNodes("/databases/database"))
            {
                providers[databaseNode.Attributes["name"].Value] = databaseNode["cstring"].InnerText;
            }
        }
    }
}
