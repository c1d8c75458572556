/*
 * Defines the unicodemobilinfo type, which MessageTypeManagerService registers with key
 * "unicodemobilinfo" and Id 9. Length and parts go through MessageUtils.GetSmsMessageLength and
 * GetSmsMessageParts, the same helpers as MobilInfoMessageType, and the type shares that type's
 * Multiplier of 3. Unlike MobilInfoMessageType it has no GetMessagePartCount, so callers count the
 * array returned by GetMessageParts.
 */
using System;
using System.Web.UI.WebControls;
using log4net;
using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Unicode Mobil Info SMS göndermek için kullanalacak Message Type.
    /// </summary>
    public class UnicodeMobilInfoMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties
        /// <summary>
        /// Instance Id is 9, the same value as the static TypeId below.
        /// </summary>
        public byte Id
        {
            get
            {
                return 9;
            }
        }

        public string Key
        {
            get
            {
                // RegisterType lowercases this before storing it, so changing only its case does
                // not change the lookup key.
                return "unicodemobilinfo";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "unicodemobilinfo";
            }
        }

        /// <summary>
        /// Returns 9, the same as the instance Id.
        /// </summary>
        public static int TypeId
        {
          get 
	       {
              return 9;
	       }
        }

        public string Description
        {
            get
            {
                return "UNICODEMOBILINFO";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public UnicodeMobilInfoMessageType()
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
            // Shares the highest Multiplier here, 3, with MobilInfoMessageType alone.
            get { return 3; }
        }
        #endregion

    }
}
