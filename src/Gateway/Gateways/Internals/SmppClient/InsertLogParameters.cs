/*
 * Plain field container with a message id, sequence number, operation, status and processing time.
 */
using System;

namespace SMSCenter.Gateway.Gateways.Internals.SmppClient
{
    public class InsertLogParameters
    {
        public string MessageId;
        public uint SequenceNumber;
        public string Operation;
        public string Status;
        public DateTime ProcessDate;
    }
}
