/*
 * Defines the bulk e-mail type, which MessageTypeManagerService registers under key "bulkmail"
 * with Id 15. The instance Id and Key serve the IMessageType contract, and the static TypeId and
 * TypeKey repeat them for code without an instance, so each pair must change together. Content is
 * treated as one unsplit part whose length is its character count.
 */
using System;
using System.Web.UI.WebControls;
using log4net;
using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Toplu Email göndermek için kullanalacak Message Type.
    /// </summary>
    public class BulkMailMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties
        public byte Id
        {
            get
            {
                return 15;
            }
        }

        public string Key
        {
            get
            {
                return "bulkmail";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "bulkmail";
            }
        }

        public static int TypeId
        {
            get
            {
                return 15;
            }
        }

        public string Description
        {
            get
            {
                return "Bulk E-Mail";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public BulkMailMessageType()
        {
        }

        #endregion

        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            // Counts UTF-16 chars with no per-character weighting; a null argument throws
            // NullReferenceException.
            return messageContent.Length;
        }

        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent)
        {
            // Wraps the input unchanged in a one-element array, so an empty string yields one
            // empty part.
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
