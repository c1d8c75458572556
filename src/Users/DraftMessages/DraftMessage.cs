using System;

namespace SMSCenter.Users.DraftMessages
{
    /// <summary>
    /// A message a user saved without publishing it.
    /// </summary>
    [Serializable]
    public class DraftMessage
    {
        public int MessageId { get; set; }
        public string Text { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
