/*
 * A serializable record of one interactive message, holding its ids, a numeric method code, status
 * and error texts, a typed status and create and update timestamps.
 */
namespace SMSCenter.DBJob.InteractiveMessage
{
    using System;
    using System.Data.SqlClient;

    [Serializable]
    public class TcellInteractive
    {
        public int InteractiveMessageId { get; set; }
        public int UserId { get; set; }
        public string TcellId { get; set; }
        public int TcellMetod { get; set; }
        public string TcellStatusCode { get; set; }
        public string TcellErrorCode { get; set; }
        public string TcellErrorDescription { get; set; }
        /// <summary>
        /// Typed with the enum nested in InteractiveMessageHelper, whereas recipient rows keep
        /// their status as plain text.
        /// </summary>
        public InteractiveMessageHelper.InteractiveMessageStatus MessageStatus { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
