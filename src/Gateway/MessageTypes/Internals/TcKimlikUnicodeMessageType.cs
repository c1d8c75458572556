/*
 * Defines the tckimlikunicodesms type, which MessageTypeManagerService registers under key
 * "tckimlikunicodesms" with Id 4. Content is measured and split with the MessageUtils unicode
 * helpers, which UnicodeSmsMessageType and VergiNoUnicodeMessageType also use. Like the other
 * TcKimlik types, it reports a Multiplier of 2. The static TypeKey and TypeId duplicate the
 * instance values and must be changed together with them.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Tc Kimlik No unicode sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class TcKimlikUnicodeMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                // Matched by GetMessageTypeById; it must stay unique among the Ids registered in
                // LoadSelf.
                return 4;
            }
        }

        public string Key
        {
            get
            {
                return "tckimlikunicodesms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "tckimlikunicodesms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 4;
            }
        }

        public string Description
        {
            get
            {
                return "Tc Kimlik No Unicode SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public TcKimlikUnicodeMessageType()
        {
        }
        
        #endregion


        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetUnicodeSmsMessageLength(messageContent);
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
            // Uses the unicode split helper, matching the unicode length helper above.
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetUnicodeSmsMessageParts(messageContent);
        }
        #endregion

        public int Multiplier
        {
            get { return 2; }
        }
        #endregion

    }
}
