/*
 * Carries one sub-request's type, source, recipient, status, dates and identifiers as a plain
 * property bag. The dates and Guid are non-nullable, so unset ones keep their default values.
 */
using System;

namespace SMSCenter.IYSOrg
{
    public class IYSOrgSubRequest
    {
        public string type { get; set; }

        public string source { get; set; }

        public string recipient { get; set; }

        public string status { get; set; }

        public DateTime consentDate { get; set; }

        public string recipientType { get; set; }

        public Guid subRequestId { get; set; }

        public DateTime creationDate { get; set; }

        public string transactionId { get; set; }
    }
}
