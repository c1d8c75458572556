/*
 * Property bag for one message that pairs local message and order ids with a remote message id,
 * destination, originator, gateway name, response and report statuses, and a processing date.
 */
using System;

namespace SMSCenter.Gateway.Gateways.Internals.SmppClient
{
    public class InsertMessageParameters
    {
        public int SequenceNumber { get; set; }

        public string RemoteMessageId { get; set; }

        public string Destination { get; set; }

        public string SubmitResponseStatus { get; set; }

        public string ReportStatus { get; set; }

        public string GatewayName { get; set; }

        public string Originator { get; set; }

        public int MessageId { get; set; }

        public int OrderId { get; set; }

        public DateTime ProcessDate { get; set; }
    }
}
