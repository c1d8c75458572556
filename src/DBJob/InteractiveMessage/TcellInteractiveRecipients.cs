/*
 * A serializable record of one recipient of an interactive message, linked by
 * InteractiveMessageId, with a transaction id, a number, a status string and up to four answer
 * strings.
 */
namespace SMSCenter.DBJob.InteractiveMessage
{
    using System;

    [Serializable]
    public class TcellInteractiveRecipients
    {
        public int InteractiveRecipientId { get; set; }
        public int InteractiveMessageId { get; set; }
        public string TransactionId { get; set; }
        public string FixedNumber { get; set; }
        public string MessageStatus { get; set; }
        public string Answer1 { get; set; }
        public string Answer2 { get; set; }
        public string Answer3 { get; set; }
        public string Answer4 { get; set; }
    }
}
