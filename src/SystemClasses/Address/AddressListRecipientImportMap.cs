/*
 * Describes how the columns of an import source map onto recipient fields, and converts that
 * description to and from XML with XmlSerializer. Each target field has a getter-only Key
 * property, which returns a fixed name, and a settable MapValue that holds the chosen source.
 * Several fields also have a nullable DefaultValue. XmlSerializer writes only public read/write
 * properties, so the XML carries the MapValue, DefaultValue and CustomFieldsMap entries but none
 * of the Key names. FromXml and ToXml treat empty input as "no map": empty text gives null and
 * null gives "".
 */
using SMSCenter.Utils;
using System;
using System.IO;
using System.Xml.Serialization;

namespace SMSCenter.SystemClasses.Address
{
    [Serializable]
    public class AddressListRecipientImportMap
    {
        /// <summary>
        /// Maps an int to a string per custom field. The constructor sets it, so a new or
        /// deserialized instance starts with an empty map rather than null.
        /// </summary>
        public SerializableDictionary<int, string> CustomFieldsMap { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor and runs it before filling
        /// properties from the XML.
        /// </summary>
        public AddressListRecipientImportMap()
        {
            CustomFieldsMap = new SerializableDictionary<int, string>();
        }

        /// <summary>
        /// Getter-only, so it never appears in the serialized XML. The key text is fixed in code,
        /// not stored.
        /// </summary>
        public string NameMapKey { get { return "Name"; } }
        public string NameMapValue { get; set; }

        public string SurnameMapKey { get { return "Surname"; } }
        public string SurnameMapValue { get; set; }

        public string MobilePhoneMapKey { get { return "MobilePhone"; } }
        public string MobilePhoneMapValue { get; set; }

        /// <summary>
        /// This key has no matching MapValue property, so no source for it can be stored or
        /// serialized.
        /// </summary>
        public string FixedMobilePhoneMapKey { get { return "FixedMobilePhone"; } }

        public string EmailMapKey { get { return "Email"; } }
        public string EmailMapValue { get; set; }

        public string TcKimlikMapKey { get { return "TcKimlik"; } }
        public string TcKimlikMapValue { get; set; }

        public string VergiNoMapKey { get { return "VergiNo"; } }
        public string VergiNoMapValue { get; set; }

        public string BirthdateMapKey { get { return "Birthdate"; } }
        public string BirthdateMapValue { get; set; }

        #region " Permission "

        public string PermissionStatusMapKey { get { return "PermissionStatus"; } }
        public string PermissionStatusMapValue { get; set; }
        /// <summary>
        /// Null means no default was chosen. A nullable enum lets the map tell "unset" apart from
        /// the enum's first member.
        /// </summary>
        public EPermissionStatus? PermissionStatusMapDefaultValue { get; set; }

        public string PermissionSourceMapKey { get { return "PermissionSource"; } }
        public string PermissionSourceMapValue { get; set; }
        public EPermissionSource? PermissionSourceMapDefaultValue { get; set; }

        public string PermissionProcessDateMapKey { get { return "PermissionProcessDate"; } }
        public string PermissionProcessDateMapValue { get; set; }
        public DateTime? PermissionProcessDateMapDefaultValue { get; set; }

        /// <summary>
        /// The key text is "PermissionDescription", which differs from the property name, so
        /// anything matching on keys must use this exact string.
        /// </summary>
        public string PermissionStatusDescriptionMapKey { get { return "PermissionDescription"; } }
        public string PermissionStatusDescriptionMapValue { get; set; }
        
        #endregion

        #region " KVKK Permission "

        public string KVKKPermissionStatusMapKey { get { return "KVKKPermissionStatus"; } }
        public string KVKKPermissionStatusMapValue { get; set; }
        public EKVKKPermissionStatus? KVKKPermissionStatusMapDefaultValue { get; set; }

        public string KVKKPermissionSourceMapKey { get { return "KVKKPermissionSource"; } }
        public string KVKKPermissionSourceMapValue { get; set; }
        public EKVKKPermissionSource? KVKKPermissionSourceMapDefaultValue { get; set; }

        public string KVKKPermissionProcessDateMapKey { get { return "KVKKPermissionProcessDate"; } }
        public string KVKKPermissionProcessDateMapValue { get; set; }
        public DateTime? KVKKPermissionProcessDateMapDefaultValue { get; set; }

        /// <summary>
        /// As with the non-KVKK description, the key text drops the word Status.
        /// </summary>
        public string KVKKPermissionStatusDescriptionMapKey { get { return "KVKKPermissionDescription"; } }
        public string KVKKPermissionStatusDescriptionMapValue { get; set; }
        
        #endregion

        #region " IsActive "

        public string IsActiveSmsMapKey { get { return "IsActiveSms"; } }
        public string IsActiveSmsMapValue { get; set; }
        /// <summary>
        /// Null keeps "no default" distinct from an explicit false.
        /// </summary>
        public bool? IsActiveSmsMapDefaultValue { get; set; }

        public string IsActiveMailMapKey { get { return "IsActiveMail"; } }
        public string IsActiveMailMapValue { get; set; }
        public bool? IsActiveMailMapDefaultValue { get; set; }

        public string IsActiveMmsMapKey { get { return "IsActiveMms"; } }
        public string IsActiveMmsMapValue { get; set; }
        public bool? IsActiveMmsMapDefaultValue { get; set; }

        public string IsActiveIvrMapKey { get { return "IsActiveIvr"; } }
        public string IsActiveIvrMapValue { get; set; }
        public bool? IsActiveIvrMapDefaultValue { get; set; }

        public string IsActivePushMapKey { get { return "IsActivePush"; } }
        public string IsActivePushMapValue { get; set; }
        public bool? IsActivePushMapDefaultValue { get; set; }

        public string IsActiveWhatsappMapKey { get { return "IsActiveWhatsapp"; } }
        public string IsActiveWhatsappMapValue { get; set; }
        public bool? IsActiveWhatsappMapDefaultValue { get; set; }

        public string IsActiveCallCenterMapKey { get { return "IsActiveCallCenter"; } }
        public string IsActiveCallCenterMapValue { get; set; }
        public bool? IsActiveCallCenterMapDefaultValue { get; set; }
        
        #endregion

        public string DescriptionMapKey { get { return "Description"; } }
        public string DescriptionMapValue { get; set; }
        
        /// <summary>
        /// Empty or null text returns null instead of throwing. Text that is not valid for this
        /// type still makes Deserialize throw.
        /// </summary>
        public static AddressListRecipientImportMap FromXml(string data)
        {
            if (String.IsNullOrEmpty(data))
                return null;

            XmlSerializer deserializer = new XmlSerializer(typeof(AddressListRecipientImportMap));
            // The using block disposes the reader after Deserialize returns the object.
            using (StringReader reader = new StringReader(data))
                return (AddressListRecipientImportMap)deserializer.Deserialize(reader);
        }

        /// <summary>
        /// A null map gives "", which FromXml turns back into null, so the two methods round-trip
        /// the empty case.
        /// </summary>
        public static string ToXml(AddressListRecipientImportMap map)
        {
            if (map == null)
                return "";

            XmlSerializer serializer = new XmlSerializer(typeof(AddressListRecipientImportMap));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, map);
                // The StringWriter's text is read inside the using block, before the writer is
                // disposed.
                return writer.ToString();
            }
        }
    }
}
