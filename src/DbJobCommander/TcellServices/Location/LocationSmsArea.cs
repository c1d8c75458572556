/*
 * Converts LocationSmsArea objects to and from XML strings with XmlSerializer, using the three
 * string properties as the serialized content. FromXml and ToXml are inverses: a null object
 * becomes an empty string, and a null or empty string comes back as null.
 */
using System;
using System.IO;

namespace SMSCenter.DbJobCommander.TcellServices.Location
{
    [Serializable]
    public class LocationSmsArea
    {
        public string AreaId { get; set; }
        public string AreaName { get; set; }
        public string AreaType { get; set; }

        public LocationSmsArea(string _areaId , string _areaName, string _areaType)
        {
            this.AreaId = _areaId;
            this.AreaName = _areaName;
            this.AreaType = _areaType;
        }
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances inside
        /// FromXml.
        /// </summary>
        public LocationSmsArea(){}

        public static LocationSmsArea FromXml(string data)
        {
            // A non-empty string that is not valid XML for this type is not caught here, so the
            // exception from Deserialize reaches the caller.
            if (string.IsNullOrEmpty(data))
                return null;

            System.Xml.Serialization.XmlSerializer sr = new System.Xml.Serialization.XmlSerializer(typeof(LocationSmsArea));
            using (StringReader rdr = new StringReader(data))
            {
                return (LocationSmsArea)sr.Deserialize(rdr);
            }
        }

        public static string ToXml(LocationSmsArea map)
        {
            if (map == null)
                return "";

            System.Xml.Serialization.XmlSerializer sr = new System.Xml.Serialization.XmlSerializer(typeof(LocationSmsArea));

            using (StringWriter wr = new StringWriter())
            {
                sr.Serialize(wr, map);
                return wr.ToString();
            }
        }
    }
}
