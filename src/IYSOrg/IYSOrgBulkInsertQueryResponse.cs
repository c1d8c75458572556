/*
 * Describes one queried bulk-insert item: its request and sub-request ids, index, transaction id,
 * status and creation date, plus a nested code-and-message error object.
 */
namespace SMSCenter.IYSOrg
{
    public class IYSOrgBulkInsertQueryResponse
    {
        public string requestId { get; set; }
        public string subRequestId { get; set; }
        public int index { get; set; }
        public string transactionId { get; set; }
        public string status { get; set; }
        public string creationDate { get; set; }
        public Error error { get; set; }
        public class Error
        {
            public string code { get; set; }
            public string message { get; set; }
        }
    }
}
