/*
 * Defines the tckimliksms type, which MessageTypeManagerService registers with key "tckimliksms"
 * and Id 3. Text is measured and split by the same MessageUtils SMS helpers as the plain SMS type.
 * The only difference in behaviour from that type is a Multiplier of 2. Its unicode and Turkce
 * siblings keep the same Multiplier but switch helpers.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Tc Kimlik No sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class TcKimlikMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                // Must equal TypeId below, because GetMessageTypeById compares against the
                // instance value only.
                return 3;
            }
        }

        public string Key
        {
            get
            {
                return "tckimliksms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "tckimliksms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 3;
            }
        }

        public string Description
        {
            get
            {
                return "Tc Kimlik No SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public TcKimlikMessageType()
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
            // Set to 2 for every TcKimlik and VergiNo type here except the one with Id 17.
            get { return 2; }
        }
        #endregion

    }
}
