/*
 * Defines the verginoturkcesms type, which MessageTypeManagerService registers with key
 * "verginoturkcesms" and Id 19, the highest Id among the types shown. It measures and splits with
 * the MessageUtils Turkce helpers and carries a Multiplier of 2. It therefore behaves exactly like
 * TcKimlikTurkceSmsMessageType apart from its identity and Description.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Vergi No Türkçe sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class VergiNoTurkceSmsMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                return 19;
            }
        }

        public string Key
        {
            get
            {
                // RegisterType stores this lowercased, so GetMessageTypeByKey finds it for any
                // casing of "verginoturkcesms".
                return "verginoturkcesms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "verginoturkcesms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 19;
            }
        }

        public string Description
        {
            get
            {
                return "Vergi No Turkce SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public VergiNoTurkceSmsMessageType()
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
            // Pairs with the Turkce length helper above, so both methods use the same helper
            // family.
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
