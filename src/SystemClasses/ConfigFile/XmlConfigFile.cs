/*
 * Maps named string settings kept in an XML file onto the public fields and properties of a
 * derived class. Construction runs initialize: loadItems reads the options and items from the
 * file, _margeFields adds an item for each public member that has a ConfigAttribute, and
 * bindLocalFields converts each item's string into its member. SaveAs goes the other way:
 * updateItemValues reads members back into items, cryptic values are encrypted on copies, and save
 * merges them into the XML. The items dictionary, keyed by name, is the state all these paths
 * share, and isSlient and isAutoSave come from the file's config options.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using CMFNET.CommonLibrary.Misc;

namespace SMSCenter.SystemClasses.ConfigFile
{
    [Serializable]
    public class XmlConfigFile
    {
        /// <summary>
        /// Read from the 'slient' option; when true, bindLocalFields falls back to the attribute
        /// default instead of failing on a value that won't convert.
        /// </summary>
        protected bool isSlient = false;
        /// <summary>
        /// Set from the 'autosave' option or by any '@@'-prefixed value during load; when true, the
        /// constructor and refresh save right after loading.
        /// </summary>
        protected bool isAutoSave = false;
        /// <summary>
        /// Holds values in plain form keyed by item name; decryption happens on load and encryption
        /// only on the copies written by SaveAs.
        /// </summary>
        private Utils.SerializableDictionary<string, ConfigItem> items = new Utils.SerializableDictionary<string, ConfigItem>();
        private string configFileName;

        /// <summary>
        /// With an empty file name nothing is loaded, so bound members get their ConfigAttribute
        /// defaults, and saving throws until ConfigFileName is set.
        /// </summary>
        public XmlConfigFile()
            : this("")
        { }

        /// <summary>
        /// Template used by save when the current file doesn't exist yet; it supplies the
        /// /root/items node that addItemToXmlDocument appends to.
        /// </summary>
        private string defult_xml = @"
        <root>
            <config>
                <option name=""slient"" value=""false""/>
                <option name=""autosave"" value=""false""/>            
            </config>
            <items/>            
        </root>
        ";          

        public XmlConfigFile(string configFileName)
        {
            this.configFileName = configFileName;
            // Runs from the constructor, so a derived constructor's body runs after binding, and
            // any assignment there overwrites the loaded values.
            initialize();
            // Example: a file value '@@secret' is loaded as 'secret', marked cryptic and turns
            // isAutoSave on, so this Save immediately rewrites the file with that value encrypted.
            if (isAutoSave)
                Save();
        }

        public string ConfigFileName
        {
            get { return configFileName; }
            set { configFileName = value; }
        }

        public ConfigItem this[string itemName]
        {
            // Reads straight from the dictionary; GetItem checks ContainsKey first and returns
            // null for a missing name.
            get { return items[itemName]; }
            set { items[itemName] = value; }
        }

        public bool IsExist(string configItemName)
        {
            return items.ContainsKey(configItemName);
        }

        public ConfigItem GetItem(string configItemName)
        {
            return items.ContainsKey(configItemName) ? items[configItemName] : null;
        }

        public ConfigItem[] GetItems()
        {
            // The array is new, but the ConfigItem objects in it are the stored ones, so changing
            // one changes the setting.
            var temp = new ConfigItem[items.Count];
            items.Values.CopyTo(temp, 0);
            return temp;
        }

        public void AddItem(string name, string value)
        {
            AddItem(name, value, "", false, "");
        }

        public void AddItem(string name, string value, string comment)
        {
            AddItem(name, value, comment, false, "");
        }

        public void AddItem(string name, string value, string comment, bool isCryptic)
        {
            AddItem(name, value, comment, isCryptic, "");
        }

        public void AddItem(string name, string value, string comment, bool isCryptic, string type)
        {
            var configItem = new ConfigItem();
            configItem.Name = name;
            configItem.Value = value;
            configItem.Comment = comment;
            configItem.Cryptic = isCryptic;
            configItem.Type = type;

            AddItem(configItem);
        }

        public void AddItem(ConfigItem configItem)
        {
            // Items added here have no TargetMemberInfo, so they are saved as they are and never
            // bound to a member.
            items.Add(configItem.Name, configItem);
        }

        public void RemoveItem(string configItemName)
        {
            items.Remove(configItemName);
        }

        public void Save()
        {
            // An empty name makes save fall back to ConfigFileName.
            SaveAs(string.Empty);
        }

        public void SaveAs(string fileName)
        {
            // Pulls current member values into their items first, so edits made through bound
            // fields or properties are what gets written.
            updateItemValues();

            var foundItems = new Utils.SerializableList<ConfigItem>();

            foreach (ConfigItem item in items.Values)
            {
                // Each item is copied so encryption changes only what is written; the in-memory
                // Value stays plain for later reads.
                ConfigItem targetItem = new ConfigItem();
                targetItem.Name = item.Name;
                targetItem.Comment = item.Comment;
                targetItem.Type = item.Type;
                targetItem.Cryptic = item.Cryptic;

                if (targetItem.Cryptic)
                {
                    targetItem.Value = CryptographyUtils.Encrypt(item.Value, MainSystem.Context.Variables.SaltKey);
                }
                else
                {
                    targetItem.Value = item.Value;
                }

                targetItem.TargetMemberInfo = item.TargetMemberInfo;
                foundItems.Add(targetItem);
            }
            save(foundItems.ToArray(), fileName);
        }

        public void Refresh()
        {
            
        }

        public bool IsFileExist()
        {
            return !string.IsNullOrEmpty(configFileName) && File.Exists(configFileName);
        }

        protected void initialize()
        {
            items.Clear();

            // File values are loaded before merging so connectField keeps them and uses attribute
            // defaults only for names the file lacks; merging must come before binding because it
            // sets TargetMemberInfo.
            loadItems();
            _margeFields();
            bindLocalFields();
        }

        protected void addItemWithDecrpyt(ConfigItem configItem)
        {
            if (configItem.Cryptic)
                configItem.Value = CryptographyUtils.Decrypt(configItem.Value, MainSystem.Context.Variables.SaltKey);

            items.Add(configItem.Name, configItem);
        }

        protected void loadItems()
        {
            // A missing file or empty name leaves items empty and isSlient and isAutoSave
            // unchanged.
            if (!IsFileExist()) return;

            XmlDocument xdoc = new XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.Load(configFileName);

            XmlNodeList configNodes = xdoc.SelectNodes("/root/config/option");
            foreach (XmlNode configNode in configNodes)
            {
                // Options other than 'slient' and 'autosave' are ignored, and any value except
                // exactly 'true' reads as false.
                string value = configNode.Attributes["value"].Value;
                switch (configNode.Attributes["name"].Value)
                {
                    case "slient":
                        isSlient = value == "true";
                        break;
                    case "autosave":
                        isAutoSave = value == "true";
                        break;
                    default:
                        break;
                }
            }

            XmlNodeList itemNodes = xdoc.SelectNodes("/root/items/item");
            foreach (XmlNode itemNode in itemNodes)
            {
                var item = new ConfigItem();
                item.Name = itemNode.Attributes["name"].Value;

                if (itemNode.Attributes["type"] != null)
                {
                    item.Type = itemNode.Attributes["type"].Value;
                }
                else
                {
                    item.Type = "";
                }

                // Compared in lower case because addItemToXmlDocument writes Boolean.ToString(),
                // which gives 'True' or 'False'.
                item.Cryptic = (itemNode.Attributes["cryptic"] != null) && (itemNode.Attributes["cryptic"].Value.ToLower() == "true");

                if (itemNode.SelectSingleNode("value") != null)
                    item.Value = itemNode.SelectSingleNode("value").InnerText;                
                else
                    item.Value = "";

                if (itemNode.SelectSingleNode("comment") != null)
                    item.Comment = itemNode.SelectSingleNode("comment").InnerText;                
                else
                    item.Comment = "";

                // A '@@' prefix marks a plain value that should become cryptic; it skips
                // decryption and forces a save so the file gets the encrypted form.
                if (item.Value.StartsWith("@@"))
                {
                    item.Value = item.Value.Substring(2);
                    item.Cryptic = true;
                    isAutoSave = true;
                    AddItem(item);
                }
                else
                    addItemWithDecrpyt(item);
            }
        }

        protected void save(ConfigItem[] items, string fileName)
        {
            // ConfigFileName is required even when a separate target fileName is passed, because
            // the current file is the base document.
            if (string.IsNullOrEmpty(ConfigFileName))
                throw new ApplicationException("Set 'ConfigFileName' before save.");

            if (string.IsNullOrEmpty(fileName))
                fileName = configFileName;

            var xDoc = new XmlDocument();
            xDoc.XmlResolver = null;

            // The current file, not the target, is loaded as the base, so SaveAs to a new name
            // carries over its other nodes; item nodes whose names are no longer in items stay in
            // the document unchanged.
            if (IsFileExist())
            {
                xDoc.Load(configFileName);
            }
            else
            {
                xDoc.LoadXml(defult_xml);
            }


            XmlNode configNode = xDoc.SelectSingleNode("/root/config");
            if (configNode == null)
                configNode = xDoc.DocumentElement.AppendChild(xDoc.CreateElement("config"));

            XmlNode slientOption = configNode.SelectSingleNode("option[@name='slient']");
            if (slientOption == null)
            {
                slientOption = configNode.AppendChild(xDoc.CreateElement("option"));
                slientOption.Attributes.Append(xDoc.CreateAttribute("name"));
                slientOption.Attributes["name"].Value = "slient";
            }

            XmlAttribute slientValue = slientOption.Attributes["value"];
            if (slientValue == null)
                slientValue = slientOption.Attributes.Append(xDoc.CreateAttribute("value"));
            slientValue.Value = isSlient ? "true" : "false";

            XmlNode autosaveOption = configNode.SelectSingleNode("option[@name='autosave']");
            if (autosaveOption == null)
            {
                autosaveOption = configNode.AppendChild(xDoc.CreateElement("option"));
                autosaveOption.Attributes.Append(xDoc.CreateAttribute("name"));
                autosaveOption.Attributes["name"].Value = "autosave";
            }

            XmlAttribute autosaveValue = autosaveOption.Attributes["value"];
            if (autosaveValue == null)
                autosaveValue = autosaveOption.Attributes.Append(xDoc.CreateAttribute("value"));
            // Written as false on every save, so an autosave triggered by '@@' values during load
            // doesn't stay on in the file.
            autosaveValue.Value = "false";

            foreach (var configItem in items)
            {
                addItemToXmlDocument(xDoc, configItem);
            }

            // The document is written to a temp file before the target is deleted, so a failure
            // while serialising leaves the existing target in place.
            string tempFileName = Path.GetTempFileName();
            xDoc.Save(tempFileName);

            if (File.Exists(fileName))
                File.Delete(fileName);
            File.Copy(tempFileName, fileName);
            File.Delete(tempFileName);
        }

        protected void refresh()
        {
            // Reloads from disk and rebinds members, discarding unsaved changes to items and to
            // bound members.
            initialize();
            if (isAutoSave)
                Save();
        }

        #region private methods

        private void addItemToXmlDocument(XmlDocument xdoc, ConfigItem configItem)
        {
            // An existing node with the same name attribute is updated in place; otherwise a new
            // one is appended under /root/items.
            string xpath = string.Format("/root/items/item[@name='{0}']", configItem.Name);
            XmlNode itemNode = xdoc.SelectSingleNode(xpath);
            if (itemNode == null)
            {
                itemNode = xdoc.CreateElement("item");
                itemNode.Attributes.Append(xdoc.CreateAttribute("name"));
                itemNode.Attributes["name"].Value = configItem.Name;

                xdoc.SelectSingleNode("/root/items").AppendChild(itemNode);
            }

            XmlAttribute itemTypeAttr = itemNode.Attributes["type"];
            if (itemTypeAttr == null)
                itemTypeAttr = itemNode.Attributes.Append(xdoc.CreateAttribute("type"));
            itemTypeAttr.Value = configItem.Type;

            XmlAttribute itemCrypticAttr = itemNode.Attributes["cryptic"];
            if (itemCrypticAttr == null)
                itemCrypticAttr = itemNode.Attributes.Append(xdoc.CreateAttribute("cryptic"));
            itemCrypticAttr.Value = configItem.Cryptic.ToString();

            XmlAttribute itemBindingAttr = itemNode.Attributes["binding"];
            if (itemBindingAttr == null)
                itemBindingAttr = itemNode.Attributes.Append(xdoc.CreateAttribute("binding"));
            // Records whether the item is tied to a member; loadItems does not read this attribute
            // back.
            itemBindingAttr.Value = configItem.TargetMemberInfo == null ? "false" : "true";

            XmlNode valueNode = itemNode.SelectSingleNode("value");
            if (valueNode == null)
                valueNode = itemNode.AppendChild(xdoc.CreateElement("value"));
            valueNode.InnerText = configItem.Value;

            XmlNode commentNode = itemNode.SelectSingleNode("comment");
            if (commentNode == null)
                commentNode = itemNode.AppendChild(xdoc.CreateElement("comment"));
            commentNode.InnerText = configItem.Comment;
        }

        private void _margeFields()
        {
            // GetType gives the runtime type, so members declared on derived classes are found;
            // only public instance fields and properties are considered.
            Type _type = GetType();
            var bindingFlags = BindingFlags.Instance | BindingFlags.Public;
            ConfigAttribute _attribute;
            foreach (FieldInfo fieldInfo in _type.GetFields(bindingFlags))
            {
                if (tryGetConfigAttribute(fieldInfo, out _attribute))
                {
                    connectField(fieldInfo, _attribute);
                }
            }

            foreach (PropertyInfo propertyInfo in _type.GetProperties(bindingFlags))
            {
                if (tryGetConfigAttribute(propertyInfo, out _attribute))
                {
                    connectField(propertyInfo, _attribute);
                }
            }
        }

        private void connectField(MemberInfo memberInfo, ConfigAttribute attribute)
        {
            string name = memberInfo.Name;
            string description = getFieldDescription(memberInfo);

            var item = (ConfigItem)null;
            // Example: a public int Port with default '80' and no file entry becomes a new item
            // with Type 'System.Int32' and Value '80'; if the file had Port, its value is kept and
            // only an empty Type or Comment is filled in.
            if (IsExist(name))
            {
                item = GetItem(name);
                if (item.Type == string.Empty)
                    item.Type = getMemberUnderlyingType(memberInfo).FullName;
                if (item.Comment == string.Empty)
                    item.Comment = description;
            }
            else
            {
                item = new ConfigItem();
                item.Name = name;
                item.Comment = description;
                // Cryptic comes from the attribute only for new items; an item read from the file
                // keeps the file's flag.
                item.Cryptic = attribute.IsCryptic;
                item.Type = getMemberUnderlyingType(memberInfo).FullName;
                item.Value = attribute.DefaultValue;

                items.Add(name, item);
            }
            // Set in both branches; this link is what bindLocalFields and updateItemValues use.
            item.TargetMemberInfo = memberInfo;
        }

        private string getFieldDescription(MemberInfo memberInfo)
        {
            var descriptionAttributes = (DescriptionAttribute[])memberInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
            return descriptionAttributes.Length > 0 ? descriptionAttributes[0].Description : "";
        }

        private bool tryGetConfigAttribute(MemberInfo memberInfo, out ConfigAttribute attribute)
        {
            var configAttributes = (ConfigAttribute[])memberInfo.GetCustomAttributes(typeof(ConfigAttribute), true);
            // Only the first ConfigAttribute is used, and inherited ones count because the lookup
            // passes true.
            attribute = configAttributes.Length > 0 ? configAttributes[0] : null;

            return attribute != null;
        }

        private string getFieldValue(MemberInfo memberInfo)
        {
            object fieldValue = memberInfo.MemberType == MemberTypes.Field ?
                ((FieldInfo)memberInfo).GetValue(this) :
                ((PropertyInfo)memberInfo).GetValue(this, null);

            // Convert.ToString turns a null member value into an empty string, which is then saved
            // as the item's value.
            return Convert.ToString(fieldValue);
        }

        private void setFieldValue(MemberInfo memberInfo, string fieldValue)
        {
            // For an int member the Int32 converter turns '80' into 80; a value such as 'abc'
            // fails, and the error is rethrown wrapped with the member name.
            var converter = TypeDescriptor.GetConverter(getMemberUnderlyingType(memberInfo));
            if (converter == null || !converter.CanConvertFrom(typeof(string)))
                throw new ApplicationException(string.Format("Parameter '{0}' can't build from string", memberInfo.Name));
            try
            {
                var convertedFieldValue = converter.ConvertFrom(fieldValue);
                if (memberInfo.MemberType == MemberTypes.Field)
                    ((FieldInfo)memberInfo).SetValue(this, convertedFieldValue);
                else
                    ((PropertyInfo)memberInfo).SetValue(this, convertedFieldValue, null);
            }
            catch (Exception exp)
            {
                throw new ApplicationException(string.Format("Can' convert member {0} from {1}", memberInfo.Name, fieldValue), exp);
            }
        }

        private Type getMemberUnderlyingType(MemberInfo memberInfo)
        {
            switch (memberInfo.MemberType)
            {
                case MemberTypes.Field: 
                    return ((FieldInfo)memberInfo).FieldType;
                case MemberTypes.Property:
                    return ((PropertyInfo)memberInfo).PropertyType;
                default:
                    // Reached for members other than fields and properties.
                    throw new ArgumentException("Expected a FieldInfo or PropertyInfo", "member");
            }
        }

        private void bindLocalFields()
        {
            foreach (var item in items.Values)
            {
                if (item.TargetMemberInfo == null)
                    continue;

                // In silent mode a bad value is replaced by the attribute default; if that default
                // also fails to convert, the second exception propagates.
                if (isSlient)
                {
                    try
                    {
                        setFieldValue(item.TargetMemberInfo, item.Value);
                    }
                    catch (Exception)
                    {
                        ConfigAttribute attribute;
                        if (tryGetConfigAttribute(item.TargetMemberInfo, out attribute))
                        {
                            setFieldValue(item.TargetMemberInfo, attribute.DefaultValue);
                        }
                        else
                        { 
                            throw;
                        }
                    }
                }
                else
                {
                    // Without the silent option a bad value propagates out of initialize, and so
                    // out of the constructor.
                    setFieldValue(item.TargetMemberInfo, item.Value);
                }
            }
        }

        private void updateItemValues()
        {
            foreach (ConfigItem item in items.Values)
            {
                // Items without a member keep their stored value.
                if (item.TargetMemberInfo != null)
                    item.Value = getFieldValue(item.TargetMemberInfo);
            }
        }

        #endregion private methods
    }
}
