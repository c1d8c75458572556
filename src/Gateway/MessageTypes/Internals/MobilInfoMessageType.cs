/*
 * Defines the mobilinfo type, which MessageTypeManagerService registers under key "mobilinfo" with
 * Id 8. Length and splitting both go through the MessageUtils SMS helpers that the plain SMS type
 * also uses, so the two types count and divide text identically. What sets this type apart is its
 * Multiplier of 3. It also offers GetMessagePartCount, which no other type here has except the wap
 * push type.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Mobil Info SMS göndermek için kullanalacak Message Type.
    /// </summary>
    public class MobilInfoMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                return 8;
            }
        }

        public string Key
        {
            get
            {
                return "mobilinfo";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "mobilinfo";
            }
        }

        public static int TypeId
        {
            get
            {
                return 8;
            }
        }

        public string Description
        {
            get
            {
                return "MOBILINFO";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public MobilInfoMessageType()
        {
        }

        #endregion

        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetSmsMessageLength(messageContent);
        }

        #endregion

        #region METHOD: GetMessagePartCount
        public int GetMessagePartCount(string messageContent)
        {
            // Calls the same splitting helper as GetMessageParts and counts the result, so for the
            // same input the count always equals the number of parts returned.
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetSmsMessageParts(messageContent).Length;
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
            get { return 3; }
        }
        #endregion

    }
}
