/*
 * Carries one gateway Message together with its variant, sender and type settings, and the
 * recipient lists and per-recipient results gathered for it.
 */
using System.Collections.Generic;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    public class TurkcellMessage
    {
        public SMSCenter.Gateway.Messages.Message message { get; set; }

        public string SmsVariant { get; set; }
        public string SmsSrcMsisdn { get; set; }
        public string MMSVariant { get; set; }
        public string WapPushVariant { get; set; }
        public string MobilInfoVariant { get; set; }
        public string MessageTypeKey { get; set; }

        public List<TurkcellRecipient> SingleRecipientList { get; set; }
        public List<TurkcellRecipient> ConcatRecipientList { get; set; }
        public List<TurkcellRecipientResult> RecipientResultList { get; set; }

        /// <summary>
        /// Creates all three lists empty, so callers can add recipients and results directly
        /// without null checks.
        /// </summary>
        public TurkcellMessage()
        {
            SingleRecipientList = new List<TurkcellRecipient>();
            ConcatRecipientList = new List<TurkcellRecipient>();
            RecipientResultList = new List<TurkcellRecipientResult>();
        }
    }
}
