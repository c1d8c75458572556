/*
 * Defines the wap push type (key "wappush", Id 7), the only type here that splits content itself
 * instead of handing the split to MessageUtils or returning it whole. GetMessageLength takes the
 * SMS count minus 2. GetMessagePartCount turns that length into a part count using fixed 81 and
 * 127 unit thresholds. GetMessageParts walks the characters with the same thresholds, weighting
 * each one with MessageUtils.GetSmsCharacterLength. The first part loses its text up to and
 * including the first '@' and the character after it.
 */
using System;
using System.Web.UI.WebControls;
using log4net;

using SMSCenter.SystemClasses;
using SMSCenter.Utils;

namespace SMSCenter.Gateway.MessageTypes.Internals
{
    /// <summary>
    /// Wap Push SMS göndermek için kullanalacak Message Type.
    /// </summary>
    public class WapPushMessageType : MarshalByRefObject, IMessageType
    {
        #region Public Properties

        public byte Id
        {
            get
            {
                return 7;
            }
        }

        public string Key
        {
            get
            {
                return "wappush";
            }
        }

        public static string TypeKey
        {
            get
            {
                return "wappush";
            }
        }

        public static int TypeId
        {
            get
            {
                return 7;
            }
        }

        public string Description
        {
            get
            {
                return "Wap Push";
            }
        }

        #endregion

        #region PLATFORM

        #region Constructor

        public WapPushMessageType()
        {
        }
        
        #endregion
        
        #region METHOD: GetMessageLength
        public int GetMessageLength(string messageContent)
        {
            // Subtracts a fixed 2 from the library count; this result feeds the thresholds in
            // GetMessagePartCount.
            return CMFNET.CommonLibrary.Misc.MessageUtils.GetSmsMessageLength(messageContent) - 2;
        }
        #endregion

        #region METHOD: GetMessagePartCount
        public int GetMessagePartCount(string messageContent)
        {
            int msgLength = GetMessageLength(messageContent);
            // 208 is 81 + 127 and 335 is 81 + 2 × 127, the first-part and later-part sizes used in
            // GetMessageParts. Example: a length of 81 returns 1, 150 returns 2 and 300 returns 3.
            if (msgLength > 81)
            {
                if (msgLength > 81 && msgLength <= 208)
                {
                    return 2;
                }
                else
                {
                    if (msgLength > 208 && msgLength <= 335)
                    {
                        return 3;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            return 1;
        }
        #endregion

        #region METHOD: GetMessageParts
        public string[] GetMessageParts(string messageContent) 
        {
            // Null and empty content both give an empty array before any length helper is called.
            if (string.IsNullOrEmpty(messageContent))
            {
                return new string[0];
            }

            // The array is sized by the threshold count and grows if the loop below needs more
            // parts.
            int msgPartCount = this.GetMessagePartCount(messageContent);
            int msgLength = GetMessageLength(messageContent);

            char[] msgChars = messageContent.ToCharArray();

            int msgPartSize = 0;

            string[] msgParts = new string[msgPartCount];
            
            int partCounter = 0;
            
            string tmpMsg = string.Empty;

            for (int i = 0; i < msgChars.Length; i++)
            {
                char ch = msgChars[i];

                // Characters that the helper weighs at zero or less are left out of the part text
                // and add nothing to the running size.
                int chLength = CMFNET.CommonLibrary.Misc.MessageUtils.GetSmsCharacterLength(ch);
                if (chLength > 0)
                {
                    tmpMsg += ch.ToString();
                    msgPartSize += chLength;
                }

                if (partCounter == 0)
                {
                    // The first part closes at 81 units or at the last character; a two-unit
                    // character that jumps past 81 also closes it.
                    if (msgPartSize >= 81 || i == msgChars.Length - 1)
                    {
                        // Skips through the first '@' plus one more character. For "ab@Xhello",
                        // IndexOf gives 2, so the part starts at index 4 and is "hello". With no
                        // '@', IndexOf is -1, so only the first character is dropped. When '@' is
                        // the last character, Math.Min keeps Substring from running past the end.
                        int bayrakindex = Math.Min(tmpMsg.IndexOf('@') + 2, tmpMsg.Length);
                        msgParts[0] =  tmpMsg.Substring(bayrakindex);

                        // Resetting both the text and the size makes the next character start the
                        // second part, which uses the 127 limit.
                        tmpMsg = string.Empty;
                        msgPartSize = 0;
                        partCounter++;
                    }
                }
                else
                {
                    // Later parts close at 127 units or at the end of the input; a two-unit
                    // character that jumps past 127 also closes one.
                    if (msgPartSize >= 127 || i == msgChars.Length - 1)
                    {
                        // Grows by exactly one slot when the threshold count was too small; if the
                        // count was larger than the parts produced, the trailing slots stay null.
                        if (partCounter >= msgParts.Length)
                        {
                            Array.Resize(ref msgParts, partCounter + 1);
                        }
                        msgParts[partCounter] = tmpMsg; tmpMsg = string.Empty;
                        msgPartSize = 0;
                        partCounter++;
                    }
                }

            }
            return msgParts;
        }
        #endregion

        public int Multiplier
        {
            get { return 1; }
        }
        #endregion

    }
}
