/*
 * Defines the message type that MessageTypeManagerService registers under its Key with Id 16. Its
 * length and part rules come from a dedicated MessageUtils helper pair that only this type and the
 * one with Id 17 call. Every other SMS type here uses the plain, unicode or Turkce pairs instead.
 * Multiplier stays at 1.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Vodafone sms göndermek için kullanalacak Message Type.
    /// </summary>
    public class VodafoneSmsMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                // Must stay unique, as GetMessageTypeById returns the first type whose Id matches.
                return 16;
            }
        }

        public string Key
        {
            get
            {
                return "vodafonesms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "vodafonesms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 16;
            }
        }

        public string Description
        {
            get
            {
                return "VODAFONE SMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public VodafoneSmsMessageType()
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
            // Returns the helper's parts unchanged; this type adds no trimming or header handling.
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetVodafoneSmsMessageParts(messageContent);
        }
        #endregion

        public int Multiplier
        {
            get { return 1; }
        }
        #endregion

    }
}
