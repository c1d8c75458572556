using System;
using System.IO;
using System.Xml.Serialization;

namespace SMSCenter.Gateway.Messages
{
    /// <summary>
    /// The parts of an MMS job's or schedule's text, kept as XML in its Text: the SMIL text, the
    /// content file path and the Telvirix slide text.
    /// </summary>
    [Serializable]
    public class MmsTextParts
    {
        public string MmsSmilText { get; set; }
        public string MmsFilePathText { get; set; }
        public string MmsTelvirixText { get; set; }

        public static MmsTextParts FromXml(string data)
        {
            if (string.IsNullOrEmpty(data))
                return new MmsTextParts();
            using (StringReader reader = new StringReader(data))
            {
                return (MmsTextParts)new XmlSerializer(typeof(MmsTextParts)).Deserialize(reader);
            }
        }
    }
}
