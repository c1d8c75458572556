/*
 * Defines the verginosms type, which MessageTypeManagerService registers with key "verginosms" and
 * Id 13. Measuring and splitting use the plain MessageUtils SMS helpers, the same as
 * SmsMessageType and TcKimlikMessageType, and like the latter it reports a Multiplier of 2. Its
 * unicode and Turkce counterparts swap only the helper pair.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Vergi No sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class VergiNoMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                // Must equal TypeId and stay unique, because GetMessageTypeById returns the first
                // registered type whose Id matches.
                return 13;
            }
        }

        public string Key
        {
            get
            {
                return "verginosms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "verginosms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 13;
            }
        }

        public string Description
        {
            get
            {
                return "Vergi No SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public VergiNoMessageType()
        {
        }
        
        #endregion


        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetSmsMessageLength(messageContent);
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetSmsMessageParts(messageContent);
        }
        #endregion

        public int Multiplier
        {
            // Same weight as the TcKimlik types; the plain SMS type reports 1.
            get { return 2; }
        }
        #endregion

    }
}
