/*
 * Defines the verginounicodesms type, which MessageTypeManagerService registers with key
 * "verginounicodesms" and Id 14. Content is measured and split by the MessageUtils unicode helpers
 * that UnicodeSmsMessageType also uses. The Multiplier of 2 matches the other VergiNo types. The
 * static TypeKey and TypeId must stay equal to the instance Key and Id.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Vergi No unicode sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class VergiNoUnicodeMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                // Compared by GetMessageTypeById; a duplicate Id elsewhere would make that lookup
                // depend on dictionary order.
                return 14;
            }
        }

        public string Key
        {
            get
            {
                return "verginounicodesms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "verginounicodesms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 14;
            }
        }

        public string Description
        {
            get
            {
                return "Vergi No Unicode SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public VergiNoUnicodeMessageType()
        {
        }
        
        #endregion


        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            // Passes the unicode helper's count through unchanged, with no offset applied.
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetUnicodeSmsMessageLength(messageContent);
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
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
