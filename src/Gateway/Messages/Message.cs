/*
 * Holds one message in memory. The constructors set the user, type key and defaults, and
 * AddRecipient appends Recipient objects that point back to this message.
 * MessageProvider.SaveMessage splits each recipient's text into parts and writes the rows.
 * GetMessage rebuilds a Message from its stored row, without recipients. The message type is not
 * kept; MessageType looks it up by key on every read.
 */
using System;
using System.Collections.Generic;
using SMSCenter.Gateway.MessageTypes;
using SMSCenter.Users;

namespace SMSCenter.Gateway.Messages
{
    /// <summary>
    /// A message of one user and one message type, with its recipients; saved as a draft through
    /// MessageProvider.SaveMessage and sent once published.
    /// </summary>
    [Serializable]
    public class Message
    {
        /// <summary>
        /// Created here and read-only, so Recipients and Header are never null; callers can add to
        /// them but never replace them.
        /// </summary>
        private readonly List<Recipient> recipients = new List<Recipient>();
        private readonly MessageHeader header = new MessageHeader();

        public Message(User user, string messageTypeKey)
            : this(user.UserId, messageTypeKey)
        {
        }

        public Message(int userId, string messageTypeKey)
        {
            UserId = userId;
            MessageTypeKey = messageTypeKey;
            CreateDate = DateTime.UtcNow;
            // A new message is due at once; ExpireDate MinValue means none is set, and SaveMessage
            // then uses SendDate plus MessageDefaultExpireMinute.
            SendDate = CreateDate;
            ExpireDate = DateTime.MinValue;
            MessageCategory = MessageCategory.Draft;
            Priority = MessagePriority.Normal;
        }

        public int MessageId { get; set; }
        public int UserId { get; private set; }
        public string MessageTypeKey { get; private set; }

        public IMessageType MessageType
        {
            // Returns what the gateway registry gives for the key; SaveMessage throws
            // ArgumentException when this is null.
            get { return MainSystem.Context.Gateway.MessageTypes.GetMessageTypeByKey(MessageTypeKey); }
        }

        public string FromName { get; set; }
        public string Text { get; set; }
        public string Subject { get; set; }
        public DateTime SendDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public DateTime CreateDate { get; set; }
        public MessageHeader Header { get { return header; } }
        public bool IsPersonalized { get; set; }
        public string IsNotification { get; set; }
        public string IsCommercial { get; set; }
        public string BrandCode { get; set; }
        public string RecipientType { get; set; }
        public bool IsPriceless { get; set; }
        public bool IsAutomated { get; set; }
        public MessageCategory MessageCategory { get; set; }
        public MessagePriority Priority { get; set; }
        public string UtilName { get; set; }

        public List<Recipient> Recipients { get { return recipients; } }

        public void AddRecipient(string address)
        {
            AddRecipient(address, null, null, 0, null);
        }

        /// <summary>
        /// A null text means the message's own text; a text of its own makes the message
        /// personalized.
        /// </summary>
        public void AddRecipient(string address, string friendlyName, string text, int packId, MessageHeader recipientHeader)
        {
            // Once set, IsPersonalized stays true even if later recipients have no text of their
            // own.
            if (text != null)
            {
                IsPersonalized = true;
            }
            // Address and FixedAddress start the same; Parent links the recipient back to this
            // message.
            recipients.Add(new Recipient { Address = address, FixedAddress = address, FriendlyName = friendlyName, Text = text, PackId = packId, Parent = this });
        }
    }
}
