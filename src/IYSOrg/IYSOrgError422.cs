/*
 * One error entry: item index, location list, error code and message.
 */
using System.Collections.Generic;

namespace SMSCenter.IYSOrg
{
    public class IYSOrgError422
    {
        public int index { get; set; }
        public List<string> location { get; set; }
        public string code { get; set; }
        public string message { get; set; }

    }
}
