/*
 * Defines the message type that MessageTypeManagerService registers under its Key with Id 17. It
 * uses the same dedicated MessageUtils length and part helpers as the type with Id 16. Unlike
 * every other TcKimlik type shown, it keeps a Multiplier of 1 rather than 2. The static TypeId and
 * TypeKey repeat the instance Id and Key.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Vodafone Tc Kimlik No sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class VodafoneTcKimlikMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                return 17;
            }
        }

        public string Key
        {
            get
            {
                // Already lowercase; RegisterType lowercases it again, so GetMessageTypeByKey
                // still finds it for mixed-case input.
                return "vodafonetckimliksms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "vodafonetckimliksms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 17;
            }
        }

        public string Description
        {
            get
            {
                return "VODAFONE TCKIMLIK SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public VodafoneTcKimlikMessageType()
        {
        }
        
        #endregion


        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetVodafoneSmsMessageLength(messageContent);
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetVodafoneSmsMessageParts(messageContent);
        }
        #endregion

        public int Multiplier
        {
            // 1, not the 2 used by the other TcKimlik types.
            get { return 1; }
        }
        #endregion

    }
}
