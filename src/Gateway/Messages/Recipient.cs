using System;

namespace SMSCenter.Gateway.Messages
{
    /// <summary>
    /// One part of a message to one address; a text longer than one part gives one recipient per
    /// part, with consecutive OrderIds.
    /// </summary>
    [Serializable]
    public class Recipient
    {
        public int MessageId { get; set; }
        public int OrderId { get; set; }
        public int PackId { get; set; }
        public int PartId { get; set; }
        public int PartCount { get; set; }
        public string Text { get; set; }
        public string PartText { get; set; }
        public string Address { get; set; }
        public string FixedAddress { get; set; }
        public string FriendlyName { get; set; }
        public RecipientStatus Status { get; set; }
        public string RemoteMsgId { get; set; }
        public byte ReportStep { get; set; }
        public DateTime OutRequestDate { get; set; }
        public DateTime OutDate { get; set; }
        public Message Parent { get; set; }
    }
}
