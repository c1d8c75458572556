/*
 * Pairs a bulk-insert request id with the list of its sub-requests.
 */
using System;
using System.Collections.Generic;

namespace SMSCenter.IYSOrg
{
    public class IYSOrgBulkInsertResponse
    {
        public Guid requestId { get; set; }

        public List<IYSOrgSubRequest> subRequests { get; set; }
    }
}
