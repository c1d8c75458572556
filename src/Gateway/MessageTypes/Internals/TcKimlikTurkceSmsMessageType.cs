/*
 * Defines the tckimlikturkcesms type, which MessageTypeManagerService registers with key
 * "tckimlikturkcesms" and Id 18. It pairs the MessageUtils Turkce length and split helpers, also
 * used by TurkceSmsMessageType and VergiNoTurkceSmsMessageType, with a Multiplier of 2. As a
 * result it measures text like the Turkce SMS type but carries the weight of the other TcKimlik
 * types.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Tc Kimlik No Türkçe sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class TcKimlikTurkceSmsMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                // Keep this distinct from every registered Id, since GetMessageTypeById returns
                // the first match in dictionary order.
                return 18;
            }
        }

        public string Key
        {
            get
            {
                return "tckimlikturkcesms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "tckimlikturkcesms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 18;
            }
        }

        public string Description
        {
            get
            {
                return "Tc Kimlik No Turkce SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public TcKimlikTurkceSmsMessageType()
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
            // The parts come back exactly as the helper cuts them; nothing is trimmed or merged
            // here.
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetTurkceSmsMessageParts(messageContent);
        }
        #endregion

        public int Multiplier
        {
            get { return 2; }
        }
        #endregion

    }
}
