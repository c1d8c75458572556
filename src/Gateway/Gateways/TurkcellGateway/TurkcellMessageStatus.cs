/*
 * Holds one delivery report entry and turns its compact date string into a DateTime.
 */
using System;

namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    public class TurkcellMessageStatus
    {
        public string MessageId { get; set; }

        public string MessageStatus { get; set; }

        public string DateString { get; set; }

        public string Reason { get; set; }

        /// <summary>
        /// Reads DateString as ddMMyyHHmmss, so "251223143005" becomes "2023-12-25 14:30:05", then
        /// converts it from the machine's local time to UTC. Any other length, or a failed parse,
        /// returns DateTime.MinValue. DateString must not be null, since its Length is read first.
        /// </summary>
        public DateTime DeliveryDate
        {
            get
            {
                DateTime output = DateTime.MinValue;
                if (DateString.Length == 12)
                {
                    DateTime.TryParse("20" + DateString.Substring(4, 2) + "-" + DateString.Substring(2, 2) + "-" + DateString.Substring(0, 2) + " " + DateString.Substring(6, 2) + ":" + DateString.Substring(8, 2) + ":" + DateString.Substring(10, 2), out output);
                    if (output != DateTime.MinValue)
                    {
                        output = output.ToUniversalTime();
                    }
                }
                return output;
            }
        }
    }
}
