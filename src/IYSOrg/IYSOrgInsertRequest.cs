/*
 * One consent record to insert: recipient, type, source, status, consent date and recipient type,
 * all as strings.
 */
namespace SMSCenter.IYSOrg
{
    public class IYSOrgInsertRequest
    {
        public string recipient { get; set; }
        public string type { get; set; }
        public string source { get; set; }
        public string status { get; set; }
        public string consentDate { get; set; }
        public string recipientType { get; set; }
    }
}
