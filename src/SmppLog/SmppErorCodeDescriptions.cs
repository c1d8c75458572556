/*
 * Turns numeric SMPP codes into log text and maps delivery receipt states to the system's
 * RecipientStatus. A command_status is looked up in a dictionary. An unlisted value from 0x400 to
 * 0x4FF is called vendor specific, and any other unlisted value is called reserved or unknown. A
 * message_state indexes an array of texts. The overloads that take Inetlab enums cast to int and
 * call the int versions, so both give the same text.
 */
using System.Collections.Generic;
using Inetlab.SMPP.Common;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.SmppLog
{
    /// <summary>
    /// Texts for SMPP v3.4 command_status and message_state numbers, and the RecipientStatus a
    /// delivery receipt's message_state stands for.
    /// </summary>
    public static class SmppErorCodeDescriptions
    {
        /// <summary>
        /// Keyed by the command_status number; a value with no key here, such as 0x09, falls
        /// through to the range checks in GetCommandStatusErrorCodeDescription.
        /// </summary>
        private static readonly Dictionary<int, string> CommandStatusTexts = new Dictionary<int, string>
        {
            { 0x00, "No Error" }, { 0x01, "Message Length is invalid" }, { 0x02, "Command Length is invalid" },
            { 0x03, "Invalid Command ID" }, { 0x04, "Incorrect BIND Status for given command" },
            { 0x05, "ESME Already in Bound State" }, { 0x06, "Invalid Priority Flag" },
            { 0x07, "Invalid Registered Delivery Flag" }, { 0x08, "System Error" },
            { 0x0A, "Invalid Source Address" }, { 0x0B, "Invalid Destination Address" },
            { 0x0C, "Message ID is invalid" }, { 0x0D, "Bind Failed" }, { 0x0E, "Invalid Password" },
            { 0x0F, "Invalid System ID" }, { 0x11, "Cancel SM Failed" }, { 0x13, "Replace SM Failed" },
            { 0x14, "Message Queue Full" }, { 0x15, "Invalid Service Type" },
            { 0x33, "Invalid number of destinations" }, { 0x34, "Invalid Distribution List name" },
            { 0x40, "Destination flag is invalid" }, { 0x42, "Invalid 'submit with replace' request" },
            { 0x43, "Invalid esm_class field data" }, { 0x44, "Cannot Submit to Distribution List" },
            { 0x45, "submit_sm or submit_multi failed" }, { 0x48, "Invalid Source address TON" },
            { 0x49, "Invalid Source address NPI" }, { 0x50, "Invalid Destination address TON" },
            { 0x51, "Invalid Destination address NPI" }, { 0x53, "Invalid system_type field" },
            { 0x54, "Invalid replace_if_present flag" }, { 0x55, "Invalid number of messages" },
            { 0x58, "Throttling error (ESME has exceeded allowed message limits)" },
            { 0x61, "Invalid Scheduled Delivery Time" }, { 0x62, "Invalid message validity period (Expiry time)" },
            { 0x63, "Predefined Message Invalid or Not Found" }, { 0x64, "ESME Receiver Temporary App Error Code" },
            { 0x65, "ESME Receiver Permanent App Error Code" }, { 0x66, "ESME Receiver Reject Message Error Code" },
            { 0x67, "query_sm request failed" }, { 0xC0, "Error in the optional part of the PDU Body" },
            { 0xC1, "Optional Parameter not allowed" }, { 0xC2, "Invalid Parameter Length" },
            { 0xC3, "Expected Optional Parameter missing" }, { 0xC4, "Invalid Optional Parameter Value" },
            { 0xFE, "Delivery Failure" }, { 0xFF, "Unknown Error" }
        };

        /// <summary>
        /// The array index is the message_state number, so the order matters: index 2 is DELIVRD
        /// and index 8 is REJECTD.
        /// </summary>
        private static readonly string[] MessageStateTexts =
        {
            "No state", "ENROUTE: The message is in enroute state", "DELIVRD: Message is delivered to destination",
            "EXPIRED: Message validity period has expired", "DELETED: Message has been deleted",
            "UNDELIV: Message is undeliverable", "ACCEPTD: Message is in accepted state",
            "UNKNOWN: Message is in invalid state", "REJECTD: Message is in a rejected state"
        };

        public static string GetCommandStatusErrorCodeDescription(int commandStatus)
        {
            string text;
            // The number is appended in decimal: 0x0E gives "Invalid Password", 0x400 gives "SMSC
            // vendor specific error 1024", and 0x500 gives "Reserved/unknown command status 1280".
            return CommandStatusTexts.TryGetValue(commandStatus, out text) ? text
                : commandStatus >= 0x400 && commandStatus <= 0x4FF ? "SMSC vendor specific error " + commandStatus
                : "Reserved/unknown command status " + commandStatus;
        }

        public static string GetInetlabCommandStatusErrorCodeDescription(CommandStatus commandStatus)
        {
            return GetCommandStatusErrorCodeDescription((int)commandStatus);
        }

        public static string GetMessageStateDescription(int messageState)
        {
            // The bounds check covers negative values and values past the table: 9 and -1 both
            // give "Unknown message state" followed by the number.
            return messageState >= 0 && messageState < MessageStateTexts.Length ? MessageStateTexts[messageState] : "Unknown message state " + messageState;
        }

        public static string GetInetlabMessageStateDescription(MessageState messageState)
        {
            return GetMessageStateDescription((int)messageState);
        }

        /// <summary>Negative result codes of the SMPP client itself; no table of them is known here.</summary>
        public static string GetInternalErrorCodeDescription(int errorCode)
        {
            // Any code is accepted; the text only carries the number.
            return "Internal SMPP client error " + errorCode;
        }

        /// <summary>Network (failure reason) error codes reported by the SMSC; their meaning is network specific.</summary>
        public static string GetNetworkErrorCodeDescription(int errorCode)
        {
            // Only zero counts as no error; every other value, negative ones included, is reported
            // as a network error with its number.
            return errorCode == 0 ? "No error" : "Network error " + errorCode;
        }

        public static RecipientStatus GetRecipientStatus(MessageState messageState)
        {
            switch (messageState)
            {
                case MessageState.Delivered: return RecipientStatus.Delivered;
                case MessageState.Undeliverable: return RecipientStatus.NotDelivered;
                case MessageState.Rejected: return RecipientStatus.RejectByRemote;
                case MessageState.Expired: return RecipientStatus.ExpiredOnRemote;
                case MessageState.Deleted: return RecipientStatus.CancelOnRemote;
                // ENROUTE and ACCEPTD both mean the message is still held by the remote side, so
                // both map to OnRemote.
                case MessageState.Enroute:
                case MessageState.Accepted: return RecipientStatus.OnRemote;
                // Any other state, the unknown and no-state values included, gives NoDeliveryData.
                default: return RecipientStatus.NoDeliveryData;
            }
        }
    }
}
