/*
 * Defines the MMS type that MessageTypeManagerService registers with key "mms" and Id 6. Like the
 * e-mail and binary types, it applies no SMS counting: GetMessageLength returns the character
 * count, GetMessageParts returns the content as its only element, and Multiplier is fixed at 1.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// MMS göndermek için kullanalacak Message Type.
    /// </summary>
    public class MMSMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties
        public byte Id
        {
            get
            {
                // Id 6 must stay unique among registered types, because GetMessageTypeById returns
                // the first instance whose Id matches.
                return 6;
            }
        }

        public string Key
        {
            get
            {
                return "mms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "mms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 6;
            }
        }

        public string Description
        {
            get
            {
                return "MMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public MMSMessageType()
        {
        }

        #endregion

        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            // A null argument throws NullReferenceException rather than returning zero.
            return messageContent.Length;
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
            return new string[] { messageContent };
        }
        #endregion

        public int Multiplier
        {
            get { return 1; }
        }
        #endregion

    }
}
