/*
 * Carries the data for one submission: destination and originator with their TON and NPI values,
 * text with its DataCodings encoding and user data header, delivery and validity times, service
 * and protocol settings, extended parameters, submit type, gateway name, and the local message id,
 * order ids and part count.
 */
using System;
using Inetlab.SMPP.Common;

namespace SMSCenter.Gateway.Gateways.Internals.SmppClient
{
    public class SubmitMessageParameters
    {
        public string Destination { get; set; }

        public int DestTON { get; set; }

        public int DestNPI { get; set; }

        public string Originator { get; set; }

        public int OrigTON { get; set; }

        public int OrigNPI { get; set; }

        public string SMText { get; set; }

        public DataCodings Encoding { get; set; }

        public string UserDataHeader { get; set; }

        public DateTime DeliveryTime { get; set; }

        public DateTime ValidityPeriod { get; set; }
        
        public string ServiceType { get; set; }

        public int ProtocolID { get; set; }

        public string ExtendedParameters { get; set; }

        public int MessageID { get; set; }

        public SubmitMessageType SubmitType { get; set; }

        public string GatewayName { get; set; }

        public int[] OrderIds { get; set; }
        
        public int PartCount { get; set; }
    }
}
