/*
 * Describes one fixed message type for Turkish SMS. The instance Id and Key return the same values
 * as the static TypeId and TypeKey, so the type can be named with or without an instance. Text
 * length and splitting are handed to the CMFNET MessageUtils Turkish SMS helpers.
 * MessageProvider.SaveMessage stores Id and Key with each message and turns GetMessageParts output
 * into one stored row per part.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Türk Telekom yönlendirmesi (Http-TelvirixCorp) için Türkçe sms Message Type; gelen mesajlara otomatik yanıt kullanır.
    /// </summary>
    public class TelekomTurkceSmsMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        /// <summary>
        /// Always 20, the same as TypeId; SaveMessage stores it as the message's MessageTypeId.
        /// </summary>
        public byte Id
        {
            get
            {
                return 20;
            }
        }

        public string Key
        {
            get
            {
                return "telekomturkcesms";
            }
        }

        /// <summary>
        /// A static copy of Key, readable without creating an instance.
        /// </summary>
        public static string TypeKey
        {
            get
            {
                return "telekomturkcesms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 20;
            }
        }

        public string Description
        {
            get
            {
                return "Telekom Turkce SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public TelekomTurkceSmsMessageType()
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
        /// <summary>
        /// SaveMessage stores each element as one recipient row; a null or empty result there
        /// becomes one empty part.
        /// </summary>
        public string[] GetMessageParts(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetTurkceSmsMessageParts(messageContent);
        }
        #endregion

        /// <summary>
        /// Weight of 1, like TurkceSmsMessageType.
        /// </summary>
        public int Multiplier
        {
            get { return 1; }
        }
        #endregion

    }
}
