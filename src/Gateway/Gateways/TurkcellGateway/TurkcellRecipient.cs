/*
 * Describes one recipient of a message: its address, its text and, when split, its parts and order
 * ids.
 */
using System.Collections.Generic;

namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    public class TurkcellRecipient
    {
        public bool MultiPart { get; set; }
        
        public string FixedAddress { get; set; }

        public List<string> results { get; set; }

        public string Address { get; set; }

        public string Text { get; set; }

        public int PartCount { get; set; }

        public int[] OrderIds { get; set; }

        public string[] TextParts { get; set; }

        public string RoutePath { get; set; }

        /// <summary>
        /// Starts as single-part with an empty results list; the arrays stay null until set.
        /// </summary>
        public TurkcellRecipient()
        {
            MultiPart = false;
            results = new List<string>();
        }
    }
}
