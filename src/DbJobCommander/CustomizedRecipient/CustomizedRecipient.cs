/*
 * Holds a recipient record (address, display name, per-recipient content) and a list of such
 * records that converts to and from an XML string with XmlSerializer. ToXml and FromXml never read
 * the instance they are called on and work only on their argument, so any collection, even a new
 * empty one, can serve to call them.
 */
using System;
using System.IO;
using System.Collections.Generic;


using System.Xml.Serialization; 

namespace SMSCenter.DbJobCommander.CustomizedRecipient
{
    [Serializable]
    public class CustomizedRecipient
    {
        public string Address { get; set; }
        public string FriendlyName { get; set; }
        public string Content { get; set; }
    }

    [Serializable]
    public class CustomizedRecipientCollection : List<CustomizedRecipient>
    {
        /// <summary>
        /// A null argument returns an empty string instead of XML, while an empty collection still
        /// serializes to a root element.
        /// </summary>
        public string ToXml(CustomizedRecipientCollection coll)
        {
            if (coll == null)
            {
                return "";
            }
            XmlSerializer xs = new XmlSerializer(typeof(CustomizedRecipientCollection));
            using (StringWriter sw = new StringWriter())
            {
                xs.Serialize(sw, coll);
                string sNewData = sw.ToString();
                return sNewData;
            }
        }

        public CustomizedRecipientCollection FromXml(string data)
        {
            // Null or empty input returns null rather than an empty collection, so callers must
            // check the result before using it.
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            CustomizedRecipientCollection objData;
            XmlSerializer xs = new XmlSerializer(typeof(CustomizedRecipientCollection));
            using (StringReader myReader = new StringReader(data))
            {
                objData = (CustomizedRecipientCollection)xs.Deserialize(myReader);
            }
            return objData;
        }
    }
}
