/*
 * Defines the standard SMS type, which MessageTypeManagerService registers under key "sms" with Id
 * 0. Length and parts are computed by delegating to MessageUtils.GetSmsMessageLength and
 * GetSmsMessageParts, so those helpers decide how characters are counted and where text is cut.
 * Four other types reuse this exact pair of helpers and differ only in identity and Multiplier.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Standart sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class SmsMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                // Id 0 is the default value of a byte, so an uninitialised id passed to
                // GetMessageTypeById resolves to this type.
                return 0;
            }
        }

        public string Key
        {
            get
            {
                return "sms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "sms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 0;
            }
        }

        public string Description
        {
            get
            {
                return "SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public SmsMessageType()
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
            get { return 1; }
        }
        #endregion

    }
}
