/*
 * Reads an XML settings file from the system path into a name-keyed dictionary of XmlConfigItem
 * objects and writes them back in an items/item layout. The constructor builds the full path,
 * creates and saves an empty file when opened writable and the file is missing, and then loads it.
 * Add and the FileName and FileComment setters mark the object changed. Save refuses in read-only
 * mode, does nothing when unchanged, and otherwise rebuilds the whole document from the
 * dictionary. Each item is linked back to this object both when added and when loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.IO;

using SMSCenter.Utils;

namespace SMSCenter.SystemClasses
{
    /// <summary>
    /// Belirtilen file özelliklerinde accesor class'ını oluşturur 
    /// ayrıca dosya load ve save işlemi de örnekleyebilir
    /// </summary>
    public class XmlConfigFile : IEnumerable<XmlConfigItem>
    {
        #region Fields
        
        /// <summary>
        /// Holds the path after it is combined with the system folder, not the name given to the
        /// constructor.
        /// </summary>
        private string fileName;
        private bool isReadOnly;

        //Eğer dosya yaz-oku olarak açılmış ve 
        //dosya üzerine değişiklikler yapılmışsa isChange true olur
        private bool isChange;

        /// <summary>
        /// Dropped to null after a read-only load; in writable mode Save clears and refills it.
        /// </summary>
        private XmlDocument xdoc;
        private string fileComment;
        
        //Dosya içindeki config elemanlarını içerir
        private SerializableDictionary<string, XmlConfigItem> items;

        #endregion

        #region Constructor

        /// <summary>
        /// Opens read-only, so a missing file is not created and the load throws
        /// XmlConfigFileException.
        /// </summary>
        public XmlConfigFile(string fileName)
            : this(fileName, true)
        {
        }

        public XmlConfigFile(string fileName, bool isReadOnly)
        {
            this.fileName = Path.Combine( MainSystem.Context.Paths.System, fileName);
            this.isReadOnly = isReadOnly;

            this.items = new SerializableDictionary<string, XmlConfigItem>();
            this.xdoc  = new XmlDocument();
            
            // A file is created only in writable mode; a read-only open of a missing file goes
            // straight to the load and fails there.
            if(!IsReadOnly && !File.Exists(this.FileName))
            {
                // Writes a declaration, a comment and an empty items element, so the load that
                // follows finds a valid document.
                createFirstTime();
            }
            
            loadXmlFile();
        }

        #endregion

        #region Properties

        public string FileComment
        {
            get { return fileComment; }
            set
            {
                fileComment = value;
                isChange = true;
            }
        }

        /// <summary>
        /// Xml dosya'nın adını döndürür
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            // Marks a change, so the next Save writes to the new path, and Reload reads from it.
            set
            {
                fileName = value;
                isChange = true;
            }
        }

        /// <summary>
        /// Okuma sadece mı
        /// eğer okuma sadece ise save işlemi çalışmaz
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
        }

        /// <summary>
        /// Dosya üzerinde değişlik var mı
        /// Eğer true ise save işlemi ile kaydedilebilir
        /// </summary>
        public bool IsChange
        {
            get { return isChange; }
            set { isChange = value; }
        }
        
        #endregion

        #region Public Methods
                
        /// <summary>
        /// Xml dosyası okunur
        /// </summary>
        public void Reload()
        {
            loadXmlFile();
        }
        
        /// <summary>
        /// Xml dosyasına kaydeder. Eğer dosya sadece okuma modunda
        /// açılmış ise hata verir
        /// </summary>
        public void Save()
        {
            // Checked before the change flag, so a read-only file throws even when nothing was
            // changed.
            if(isReadOnly)
            {
                throw new XmlConfigFileException(
                  string.Format("'{0}' was open readonly mode. Can't save", this.fileName),
                  null);
            }

            if(isChange == false)
            {
                return;
            }

            try
            {
                // The file is rebuilt only from the dictionary, so any other XML that was in it is
                // not written back.
                xdoc.RemoveAll();
                
                XmlDeclaration xmldeckNode = xdoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xdoc.AppendChild(xmldeckNode);

                // Placed right after the declaration because getXmlFileComment looks for the
                // comment only at that position.
                XmlComment fileCommentNode = xdoc.CreateComment(fileComment);
                xdoc.AppendChild(fileCommentNode);

                //XML file içindeki ana node'u oluşturur
                XmlElement itemsNode = xdoc.CreateElement("items");
                xdoc.AppendChild(itemsNode);

                foreach(XmlConfigItem item in this.items.Values)
                {
                    XmlElement itemNode = xdoc.CreateElement("item");
                    itemNode.Attributes.Append(xdoc.CreateAttribute("type"));
                    // Stored as Type.ToString(), for example "System.String", which Type.GetType
                    // turns back into a type on load.
                    itemNode.Attributes["type"].Value = item.Type.ToString();

                    XmlElement nameNode = xdoc.CreateElement("name");
                    nameNode.InnerText = item.Name;

                    XmlElement valueNode = xdoc.CreateElement("value");
                    valueNode.InnerText = item.Value;

                    XmlElement valueComment = xdoc.CreateElement("comment");
                    valueComment.InnerText = item.Comment;

                    itemNode.AppendChild(nameNode);
                    itemNode.AppendChild(valueNode);
                    itemNode.AppendChild(valueComment);

                    itemsNode.AppendChild(itemNode);
                }

                xdoc.Save(this.fileName);

                // Reset only after a successful write; if saving throws, the flag stays true and
                // the error is wrapped with the file name.
                isChange = false;
            }
            catch(Exception ex)
            {
                throw new XmlConfigFileException(
                    string.Format("Error occur was save '{0}'", this.FileName), ex);
            }
        }

        /// <summary>
        /// Belirtilen isim config dosyası içinde var mı?
        /// True - Evet
        /// False - Hayır
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsExist(string name)
        {
            return items.ContainsKey(name);
        }

        public void Add(string name)
        {
            this.Add(name, "", "", typeof(string));
        }

        public void Add(string name, string value)
        {
            this.Add(name, value, "", typeof(string));
        }

        public void Add(string name, string value, string comment)
        {
            this.Add(name, value, comment, typeof(string));
        }

        public void Add(string name, string value, string comment, Type type)
        {
            this.Add(new XmlConfigItem(name, value, comment, type));
        }

        public void Add(XmlConfigItem item)
        {
            // Links the item back to this file before it is stored under its name.
            item._pranet = this;
            this.items.Add(item.Name, item);

            isChange = true;
        }

        public string GetValue(string name)
        {
            return this.items[name].Value;
        }

        public XmlConfigItem GetItem(string name)
        {
            return this.items[name];
        }

        /// <summary>
        /// Bu dosyadaki itemleri enumerator olarak döndürür
        /// </summary>
        /// <returns></returns>
        public IEnumerator<XmlConfigItem> GetEnumerator()
        {
            return this.items.Values.GetEnumerator();
        }

        #endregion

        #region Private Methods
        
        private void createFirstTime()
        {
            File.Create(this.FileName).Close();

            isChange = true;

            Save();
        }

        private void loadXmlFile()
        {
            // Clearing first makes a reload replace the items instead of merging them; if the load
            // then throws, the dictionary keeps only the items read before the failure.
            items.Clear();
            xdoc = new XmlDocument();
            // With no resolver, Load does not fetch external resources such as DTDs named in the
            // file.
            xdoc.XmlResolver = null;

            try
            {
                xdoc.Load( this.fileName);
                fileComment = getXmlFileComment();

                // Each item node needs name, value and comment children and a type attribute; if
                // one is missing, the null access is caught and rethrown as
                // XmlConfigFileException.
                foreach(XmlNode node in xdoc.DocumentElement.SelectNodes("/items/item"))
                {
                    XmlConfigItem item = new XmlConfigItem(
                        node["name"].InnerText, 
                        node["value"].InnerText,
                        node["comment"].InnerText,
                        Type.GetType(node.Attributes["type"].Value));

                    item._pranet = this;
                    items.Add(item.Name, item);
                }
            }
            catch(Exception ex)
            {
                throw new XmlConfigFileException(
                    string.Format("Error occur was load '{0}'", this.FileName), ex);
            }

            if(isReadOnly)
            {
                // Read-only files keep only the dictionary, because Save will never need the DOM.
                xdoc = null;
            }
        }
        
        private string getXmlFileComment()
        {
            string comment = "";

            // The comment is found only as the second top-level node, as in a declaration followed
            // by a comment; a file whose comment comes first yields "".
            if(xdoc.FirstChild != null
                && xdoc.FirstChild.NextSibling != null
                && xdoc.FirstChild.NextSibling.NodeType == XmlNodeType.Comment)
            {
                comment = xdoc.FirstChild.NextSibling.InnerText;
            }

            return comment;
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The non-generic enumerator walks the same dictionary values as the generic one.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.items.Values.GetEnumerator();
        }

        #endregion
    }



}
