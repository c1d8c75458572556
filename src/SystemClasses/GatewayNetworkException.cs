/*
 * Declares a GatewayException subtype with no members of its own; all three constructors pass
 * their arguments to the base unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace SMSCenter.SystemClasses
{
    [Serializable]
    public class GatewayNetworkException : GatewayException
    {
        public GatewayNetworkException(string message) : base(message)
        {
        }

        public GatewayNetworkException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Called by runtime serialization to rebuild the exception from its stored data.
        /// </summary>
        protected GatewayNetworkException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
