/*
 * Holds one named configuration value together with its comment and type. Only the value can
 * change after construction, and setting it marks the owning XmlConfigFile as changed when one is
 * linked.
 */
namespace SMSCenter.SystemClasses
{
    using System;
    using System.Web;

    public class XmlConfigItem
    {
        /// <summary>
        /// The constructor leaves this null, and while it stays null, changes to Value are reported
        /// to no file.
        /// </summary>
        internal XmlConfigFile _pranet = null;
        
        private string name;
        private string value;
        private string comment;
        Type type;
        

        public XmlConfigItem(string name, string value, string comment, Type type)
        {
            this.name = name;
            this.value = value;
            this.comment = comment;
            this.type = type;
        }
        
        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (_pranet != null)
                {
                    _pranet.IsChange = true;
                }
            }
        }

        public string Comment
        {
            get { return comment; }
        }

        public Type Type
        {
            get { return type; }
        }
    }
}
