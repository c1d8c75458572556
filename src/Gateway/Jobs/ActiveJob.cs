/*
 * Describes one queued send job: the message, its gateway, its priority, and integer counts of
 * sendings and expiry.
 */
using System;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.Gateway.Jobs
{
    public class ActiveJob
    {
        #region Props
        public Int32 MessageId { get; set; }
        public String GatewayName { get; set; }
        public SMSCenter.Gateway.Messages.MessagePriority Priority { get; set; }
        public Int32 Sendings { get; set; }
        public Int32 Expired { get; set; }
        #endregion
    }
}
