/*
 * Exception type built from a message, optionally wrapping an inner exception; the protected
 * constructor restores it from serialized data by passing that data on to ExceptionBase.
 */
using System;
using CMFNET.CommonLibrary;
using System.Runtime.Serialization;

namespace SMSCenter.SystemClasses.Exceptions
{
    [Serializable]
    public class MessagePartCountFailException : ExceptionBase
    {
        public MessagePartCountFailException(string message)
            : base(message)
        { }

        public MessagePartCountFailException(string message, Exception innerException)
            : base(message, innerException)
        { }

        protected MessagePartCountFailException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
