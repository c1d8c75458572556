/*
 * Wraps an errors list whose entry type is chosen by T.
 */
using System.Collections.Generic;

namespace SMSCenter.IYSOrg
{
    public class IYSOrgErrorRootObject<T>
    {
        public List<T> errors { get; set; }
    }
}
