/*
 * Extends an incoming message with an opt-out code and a start/stop kind, which is stored as a
 * public byte.
 */
using System;

namespace SMSCenter.Gateway.Incoming
{
    public enum IncomingMessageIYSType
    {
        NonSpecified = 0,
        IYSStop,
        IYSStart,
        SerializationException
    }
    [Serializable()]
    public class IncomingMessageIYS : IncomingMessage
    {
        public byte iysType = (byte)(int)IncomingMessageIYSType.NonSpecified;
        public String Code;
        public IncomingMessageIYSType IYSType
        {
            // The byte is parsed back through its decimal string, so an undefined value such as 9
            // still yields an unnamed enum value.
            get { return (IncomingMessageIYSType)Enum.Parse(typeof(IncomingMessageIYSType), iysType.ToString()); }
            set { this.iysType = (byte)(int)value; }
        }
    }
}
