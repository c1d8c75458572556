using System.Collections.Generic;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.Gateway.Jobs
{
    /// <summary>
    /// Single-shot messages handed to one gateway in one go.
    /// </summary>
    public class ActiveSSJob
    {
        public string GatewayName { get; set; }
        public List<ActiveSSJobItem> ItemList { get; set; }
    }

    /// <summary>
    /// One message of a single-shot job with the recipient parts to send.
    /// </summary>
    public class ActiveSSJobItem
    {
        public Message Messg { get; set; }
        public List<Recipient> RecpList { get; set; }
    }
}
