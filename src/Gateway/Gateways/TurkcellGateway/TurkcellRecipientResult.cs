/*
 * Records one recipient's send outcome, linking a local message id and order id to the remote id
 * and status.
 */
using System;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    public class TurkcellRecipientResult
    {
        public int MessageId { get; set; }

        public int OrderId { get; set; }

        public string Result { get; set; }

        public string RemoteMessageId { get; set; }

        public string RemoteStatus { get; set; }

        public RecipientStatus Status { get; set; }

        public DateTime OutRequestDate { get; set; }
    }
}
