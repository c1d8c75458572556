/*
 * Holds one detail row of an interactive message, whose page content is an
 * InteractiveMessagePageMap. ToXml and FromXml both use XmlSerializer on that one type, so text
 * made by ToXml reads back with FromXml. Each of them turns empty input into an empty result
 * instead of failing.
 */
namespace SMSCenter.DBJob.InteractiveMessage
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    [Serializable]
    public class TcellInteractiveDetail
    {
        public int InteractiveDetailId;
        public int InteractiveMessageId;
        public InteractiveMessagePageMap PageMap;
    }

    [Serializable]
    public class InteractiveMessagePageMap
    {
        public InteractiveMessageHelper.EDbJobPopupPage PopupType { get; set; }
        public string ViewText { get; set; }
        public string Options { get; set; }
        public string OptionsValue { get; set; }
        public string CallNumber { get; set; }
        public string SMSText { get; set; }
        public string InputTextType { get; set; }
        public string InputTextMinChar { get; set; }
        public string InputTextMaxChar { get; set; }
        public string SendSMSNumber { get; set; }

        public static InteractiveMessagePageMap FromXml(string data)
        {
            // Null or empty text yields null rather than an XmlSerializer error. Malformed
            // non-empty XML still throws from Deserialize.
            if (string.IsNullOrEmpty(data))
                return null;

            var serializer = new XmlSerializer(typeof(InteractiveMessagePageMap));
            using (StringReader reader = new StringReader(data))
                return (InteractiveMessagePageMap)serializer.Deserialize(reader);
        }

        public static string ToXml(InteractiveMessagePageMap map)
        {
            // A null map becomes an empty string, and FromXml turns that back into null, so null
            // survives a round trip.
            if (map == null)
                return "";
            var serializer = new XmlSerializer(typeof(InteractiveMessagePageMap));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, map);
                return writer.ToString();
            }
        }
    }
}
