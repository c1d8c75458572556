/*
 * Builds the application's database handles from an XML file. Each /databases/database element
 * yields a name, an optionally encrypted connection string and its named command texts, and
 * becomes a Database for dbType "sql" or a MySqlDatabase for "mysql". SQL Server entries are
 * stored by name for the indexer and, when the name matches a known role case-insensitively, are
 * also exposed through the matching property. The same file is then handed to DataProviderManager,
 * whose "system" entry becomes its default provider, so all loading happens inside the
 * constructor.
 */
using CMFNET.CommonLibrary;
using CMFNET.CommonLibrary.Misc;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SMSCenter.DatabaseBlock
{
    /// <summary>
    ///     Veri tabanı bağlantılarını sağlayan sınıf.
    /// </summary>
    public class DatabaseProvider : ServiceBase
    {
        //---------------------------------------------------------------------------
        private readonly SerializableDictionary<string, Database> m_Databases;
        //---------------------------------------------------------------------------
        /// <summary>
        ///     Yapıcı Fonksiyon.
        /// </summary>
        /// <param name="databasexml">Veri tabanı xml dosyasının yolu</param>
        public DatabaseProvider(string databasexml)
        {
            // The dictionary must exist before LoadDatabases runs, since loading adds to it.
            m_Databases = new SerializableDictionary<string, Database>();
            LoadDatabases(databasexml);
        }


        /// <summary>
        ///     Yapıcı Fonksiyon.
        /// </summary>
        public DatabaseProvider() : this(Path.Combine(MainSystem.Context.Paths.Config, "databases.xml"))
        {

        }
        //---------------------------------------------------------------------------

        #region Properties

        public Database System { get; private set; }

        /// <summary>
        /// Each role property stays null when the file has no sql entry with that name.
        /// </summary>
        public Database AddressBook { get; private set; }

        public Database Backup { get; private set; }

        public Database Mail { get; private set; }

        /// <summary>
        /// Set only from a mysql entry named kreamail, matched in any letter case; other mysql
        /// entries are built and then not kept.
        /// </summary>
        public MySqlDatabase GarterixMail { get; private set; }

        public Database User { get; private set; }

        public Database Archive { get; private set; }

        public Database this[string name]
        {
            // Only sql entries are stored, keyed by the name attribute as written, so mysql
            // entries cannot be found here.
            get { return m_Databases[name]; }
        }
        #endregion
        //---------------------------------------------------------------------------

        #region Private Methods

        private void LoadDatabases(string databasexml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs and external entities referenced in the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(databasexml);
            foreach (XmlNode databaseNode in doc.SelectNodes("/databases/database"))
            {
                string name = databaseNode.Attributes["name"].Value;
                // name, isCrypt and the cstring element are required. A missing one throws
                // NullReferenceException, and an isCrypt value other than true or false (in any
                // letter case) throws FormatException, which aborts the whole constructor.
                bool isCrypt = Boolean.Parse(databaseNode.Attributes["isCrypt"].Value);
                string dbType = databaseNode.Attributes["dbType"] != null ? databaseNode.Attributes["dbType"].Value : "sql";
                string connectionString = databaseNode["cstring"].InnerText;
                if (isCrypt)
                {
                    // Decrypted with the shared salt key from the application context before the
                    // string is stored anywhere.
                    connectionString = CryptographyUtils.Decrypt(connectionString, MainSystem.Context.Variables.SaltKey);
                }

                Dictionary<string, string> commands = new Dictionary<string, string>();
                foreach (XmlNode commandNode in databaseNode.SelectNodes("command"))
                {
                    // Dictionary.Add throws ArgumentException when a command name is repeated
                    // within one database element.
                    commands.Add(commandNode.Attributes["name"].InnerText, commandNode.InnerText);
                }
                // dbType is compared case-sensitively, so a value such as "SQL" matches neither
                // branch, and the entry is skipped after its commands are read.
                if ("sql" == dbType)
                {
                    Database database = new Database(name, connectionString, commands);
                    m_Databases.Add(database.Name, database);
                    switch (database.Name.ToLower())
                    {
                        case "system":
                            System = database;
                            break;
                        case "addressbook":
                            AddressBook = database;
                            break;
                        case "backup":
                            Backup = database;
                            break;
                        case "mail":
                            Mail = database;
                            break;
                        case "user":
                            User = database;
                            break;
                        case "archive":
                            Archive = database;
                            break;
                    }
                }
                else if ("mysql" == dbType)
                {
                    MySqlDatabase database = new MySqlDatabase(name, connectionString, commands);
                    if (name.ToLower() == "kreamail")
                    {
                        GarterixMail = database;
                    }
                }
            }
            DataProviderManager dpm = new DataProviderManager();
            dpm.LoadDatabases(databasexml);
            // DataProviderManager reads the same path again, so the file must still be readable at
            // this point.
            DataProviderManager.DefaultDataProvider = dpm["system"];
        }
        //---------------------------------------------------------------------------
        #endregion

    }
}
