/*
 * Defines the single e-mail type, which MessageTypeManagerService registers under key "email" with
 * Id 2. Key lookups lowercase their argument, so Key must stay lowercase to be found, and TypeKey
 * and TypeId must repeat the instance values. Length is a plain character count and the body is
 * never split into parts.
 */
using System;
using System.Web.UI.WebControls;
using log4net;
using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary> 
    /// Email göndermek için kullanalacak Message Type.
    /// </summary>
    public class EmailMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties
        public byte Id
        {
            get
            {
                return 2;
            }
        }

        public string Key
        {
            get
            {
                return "email";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "email";
            }
        }

        public static int TypeId
        {
            get
            {
                return 2;
            }
        }

        public string Description
        {
            get
            {
                return "E-Mail";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public EmailMessageType()
        {
        }

        #endregion

        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            return messageContent.Length;
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
            return new string[] { messageContent };
        }
        #endregion

        /// <summary>
        /// A weight of 1, the same as the plain SMS type; some other types here report 2 or 3.
        /// </summary>
        public int Multiplier
        {
            get { return 1; }
        }
        #endregion

    }
}
