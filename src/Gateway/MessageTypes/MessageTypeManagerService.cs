/*
 * Keeps the registry of message types. The constructor creates a dictionary keyed by each type's
 * lowercase Key and immediately fills it through LoadSelf, which calls RegisterType once per
 * built-in type. Callers then resolve a type by key with a direct dictionary lookup or by numeric
 * Id with a linear scan of the values, and can enumerate keys or types. GetMessageTypeShowName is
 * separate: a static switch from the MessageType enum to a display label that never consults the
 * registry.
 */
using System;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using log4net;

using SMSCenter.SystemClasses.Services;
using SMSCenter.Utils;
using SMSCenter.Gateway.MessageTypes.Internals;

namespace SMSCenter.Gateway.MessageTypes
{
    /// <summary>
    /// MessageType'ları buradan eriş, yönet, vs.
    /// </summary>
    public class MessageTypeManagerService : ServiceBase
    {

        /// <summary>
        /// RegisterType always stores keys lowercased, so every read must lowercase too, as
        /// GetMessageTypeByKey does.
        /// </summary>
        private readonly SerializableDictionary<string, IMessageType> m_Types;

        /// <summary>
        /// Kurucu
        /// </summary>
        public MessageTypeManagerService()
        {
            // Must be created before LoadSelf runs, since RegisterType writes into it.
            m_Types = new SerializableDictionary<string, IMessageType>();

            LoadSelf();
        }

        /// <summary>
        /// Message Type'ı id'sine göre seçip döndürür.
        /// </summary>
        /// <param name="id"> </param>
        /// <returns></returns>
        public IMessageType GetMessageTypeById(byte id)
        {
            // Scans in dictionary order and returns the first match, so two types sharing an Id
            // would make the result depend on enumeration order. Returns null when no type has the
            // Id.
            foreach (IMessageType type in m_Types.Values)
            {
                if (type.Id == id)
                {
                    return type;
                }
            }
            return null;
        }


        /// <summary>
        /// Verilen key'e sahip MessageType'ı döndürür.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public IMessageType GetMessageTypeByKey(string key)
        {
            // A null key throws NullReferenceException here. Example: "WapPush" becomes "wappush"
            // and returns the WapPushMessageType instance; an unknown key returns null.
            string lkey = key.ToLowerInvariant();

            if (m_Types.ContainsKey(lkey))
            {
                return m_Types[lkey];
            }
            return null;
        }

        /// <summary>
        /// Message Type Anahtarlarını dizi olarak döndürür..
        /// </summary>
        /// <returns></returns>
        public ICollection<string> GetKeys()
        {
            return m_Types.Keys;
        }

        /// <summary>
        /// Tanımlanmış Message Types'ları döndürür.
        /// </summary>
        /// <returns></returns>
        public ICollection<IMessageType> GetTypes()
        {
            return m_Types.Values;
        }

        /// <summary>
        /// Verilen Message Type'ı sisteme kaydeder.
        /// </summary>
        /// <param name="messageType"></param>
        public void RegisterType(IMessageType messageType)
        {
            try
            {
                // Lowercasing makes keys case-insensitive: registering "SMS" after "sms" counts as
                // a duplicate.
                string key = messageType.Key.ToLowerInvariant();
                if (m_Types.ContainsKey(key))
                {
                    // The first registration wins; a later type with the same key is dropped and
                    // only logged at debug level.
                    Log.DebugFormat("-- messagetype: MessageType '{0}' has already been added before. Skipping...", messageType.Key);
                    return;
                }
                m_Types.Add(key, messageType);
                Log.DebugFormat("OK messagetype: MessageType '{0}':'{1}' has been added. Assembly: {2}.", messageType.Key, messageType.Description, messageType.GetType().FullName);
            }
            catch (Exception ex)
            {
                // An exception from the dictionary Add is logged as a warning and not rethrown, so
                // LoadSelf goes on to the next type.
                Log.Warn(string.Format("EX messagetype: An error occurred while creating MessageType '{0}':'{1}'. Assembly: '{2}'.", 
                    messageType.Key, messageType.Description, messageType.GetType().FullName), ex);
            }
        }


        /// <summary>
        /// Tüm Message Typeları tanımlar.
        /// </summary> 
        protected void LoadSelf()
        {
            // Order matters only for duplicates: RegisterType keeps the first instance for a key
            // and skips later ones.
            this.RegisterType(new SmsMessageType());
            this.RegisterType(new UnicodeSmsMessageType());
            this.RegisterType(new EmailMessageType());
            this.RegisterType(new TcKimlikMessageType());
            this.RegisterType(new TcKimlikUnicodeMessageType());
            this.RegisterType(new BinaryMessageType());
            this.RegisterType(new MMSMessageType());
            this.RegisterType(new WapPushMessageType());
            this.RegisterType(new MobilInfoMessageType());
            this.RegisterType(new UnicodeMobilInfoMessageType());
            this.RegisterType(new TurkceSmsMessageType());
            this.RegisterType(new VergiNoMessageType());
            this.RegisterType(new BulkMailMessageType());
            this.RegisterType(new VergiNoUnicodeMessageType());
            this.RegisterType(new VergiNoUnicodeMessageType());
            this.RegisterType(new VodafoneSmsMessageType());
            this.RegisterType(new VodafoneTcKimlikMessageType());
            this.RegisterType(new TcKimlikTurkceSmsMessageType());
            this.RegisterType(new VergiNoTurkceSmsMessageType());
            this.RegisterType(new TelekomTurkceSmsMessageType());
        }


        /// <summary>
        /// Maps the enum to fixed labels that do not depend on each type's Description, so "BINARY
        /// SMS" here differs from "BINARYSMS" there. Any enum value without a case falls to default
        /// and returns an empty string instead of throwing.
        /// </summary>
        public static string GetMessageTypeShowName(MessageType msgType)
        {
            switch(msgType)
            {
                case MessageType.binarysms:
                    return "BINARY SMS";

                case MessageType.email:
                    return "EMAIL";

                case MessageType.mms:
                    return "MMS";

                case MessageType.mobilinfo:
                    return "MOBILINFO";

                case MessageType.popupinteractive:
                    return "POPUP MESSAGE";

                case MessageType.sms:
                    return "SMS";

                case MessageType.tckimliksms:
                    return "TCKIMLIK SMS";

                case MessageType.tckimlikunicodesms:
                    return "TCKIMLIK UNICODE SMS";

                case MessageType.unicodemobilinfo:
                    return "MOBILINFO UNICODE";

                case MessageType.unicodesms:
                    return "UNICODE SMS";

                case MessageType.voicemessage:
                    return "VOICE MESSAGE";

                case MessageType.wappush:
                    return "WAPPUSH SMS";

                case MessageType.turkcesms:
                    return "TURKCE SMS";

                case MessageType.verginosms:
                    return "VERGINO SMS";

                case MessageType.verginounicodesms:
                    return "VERGINO UNICODE SMS";

                case MessageType.bulkmail:
                    return "BULK E-MAIL";

                case MessageType.vodafoneSms:
                    return "VODAFONE SMS";

                case MessageType.vodafonetckimliksms:
                    return "VODAFONE TCKIMLIK SMS";

                default:
                    return "";

            }
        }

    }
}
