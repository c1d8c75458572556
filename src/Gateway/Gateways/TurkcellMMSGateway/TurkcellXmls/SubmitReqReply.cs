/*
 * Holds the status code, status text and reply items of a submit reply for the MMS gateway.
 */
using System.Collections.Generic;

using System.Xml.Serialization;

namespace SMSCenter.Gateway.Gateways.TurkcellMMSGateway.TurkcellXmls
{
    public class SubmitReqReply
    {
        public int StatusCode { get; set; }

        public string StatusText { get; set; }

        public List<SubmitReqReplyItem> ReplyItemList { get; set; }

        /// <summary>
        /// Starts with code 0, an empty text and an empty list, so nothing is null before it is
        /// filled.
        /// </summary>
        public SubmitReqReply()
        {
            StatusCode = 0;
            StatusText = "";
            ReplyItemList = new List<SubmitReqReplyItem>(); 
        }
    }

  
}
