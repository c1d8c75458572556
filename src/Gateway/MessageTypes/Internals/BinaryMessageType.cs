/*
 * Defines the binary message type that MessageTypeManagerService registers under key "binarysms"
 * with Id 5. The values appear twice: as instance members for the IMessageType contract and as
 * static members for callers without an instance. Content is never split: the length is the raw
 * character count and the whole string comes back as a single part. Deriving from
 * MarshalByRefObject means callers in another application domain reach it through a proxy.
 */
using System;
using System.Web.UI.WebControls;
using log4net;
using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Binary SMS göndermek için kullanalacak Message Type.
    /// </summary>
    public class BinaryMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties
        public byte Id
        {
            get
            {
                // Must stay equal to TypeId, because GetMessageTypeById matches on this instance
                // value.
                return 5;
            }
        }

        public string Key
        {
            get
            {
                return "binarysms";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "binarysms";
            }
        }

        public static int TypeId
        {
            get
            {
                return 5;
            }
        }

        public string Description
        {
            get
            {
                return "BINARYSMS";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public BinaryMessageType()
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
            return new string[]{messageContent};
        }
        #endregion

        public int Multiplier
        {
            get { return 1; }
        }

        #endregion

    }
}
