/*
 * Defines the turkcesms type, which MessageTypeManagerService registers with key "turkcesms" and
 * Id 12. Length and parts come from the MessageUtils Turkce helpers, which the TcKimlik and
 * VergiNo Turkce types also use. Those two report a Multiplier of 2, while this type keeps 1. Id
 * and Key are repeated as the static TypeId and TypeKey for callers without an instance.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Türkçe sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class TurkceSmsMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                return 12;
            }
        }

        public string Key
        {
            get
            {
                // Stays lowercase because RegisterType and GetMessageTypeByKey both lowercase keys
                // with ToLowerInvariant before touching the dictionary.
                return "turkcesms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "turkcesms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 12;
            }
        }

        public string Description
        {
            get
            {
                return "Turkce SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public TurkceSmsMessageType()
        {
        }
        
        #endregion


        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetTurkceSmsMessageLength(messageContent);
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetTurkceSmsMessageParts(messageContent);
        }
        #endregion

        public int Multiplier
        {
            get { return 1; }
        }
        #endregion

    }
}
