using System;
using System.Runtime.Serialization;

namespace CMFNET.CommonLibrary
{
    /// <summary>
    /// Root of the program's own exceptions.
    /// </summary>
    [Serializable]
    public class ExceptionBase : Exception
    {
        public ExceptionBase(string message)
            : base(message)
        {
        }

        public ExceptionBase(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ExceptionBase(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
