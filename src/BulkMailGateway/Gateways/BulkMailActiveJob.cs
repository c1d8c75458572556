using System;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.BulkMailGateway.Gateways
{
    /// <summary>
    /// A bulk mail message with recipients left to send, as MailJob_GetActiveJobs returns it.
    /// </summary>
    public class BulkMailActiveJob
    {
        public int MailMessageId { get; set; }
        public string GatewayName { get; set; }
        public MessagePriority Priority { get; set; }
        public DateTime LastProcessDate { get; set; }
        public int TotalRecipient { get; set; }
        public int Sendings { get; set; }
        public int Reportings { get; set; }
        public int Processing { get; set; }
        public int Expired { get; set; }
    }
}
