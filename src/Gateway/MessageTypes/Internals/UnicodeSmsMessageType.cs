/*
 * Defines the standard unicode SMS type, which MessageTypeManagerService registers under key
 * "unicodesms" with Id 1. It differs from SmsMessageType only in its helpers: length and parts
 * come from MessageUtils.GetUnicodeSmsMessageLength and GetUnicodeSmsMessageParts. The TcKimlik
 * and VergiNo unicode types use the same helpers but report a Multiplier of 2 instead of 1.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Standart unicode sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class UnicodeSmsMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties
        public byte Id
        {
            get
            {
                return 1;
            }
        }

        public string Key
        {
            get
            {
                return "unicodesms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "unicodesms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 1;
            }
        }

        public string Description
        {
            get
            {
                return "Unicode SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public UnicodeSmsMessageType()
        {
        }

        #endregion

        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            // The unicode counter's result is passed straight through with no adjustment, unlike
            // the wap push type, which subtracts 2.
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetUnicodeSmsMessageLength(messageContent);
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
            // Returns the helper's array as it is; this type adds no header or trimming to the
            // parts.
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetUnicodeSmsMessageParts(messageContent);
        }
        #endregion

        public int Multiplier
        {
            get { return 1; }
        }
        #endregion

    }
}
