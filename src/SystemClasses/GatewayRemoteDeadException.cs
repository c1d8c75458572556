/*
 * Extends GatewayRemoteException with no added state and is itself the base of
 * GatewayRemoteAuthException, so a catch for this type also receives that subtype.
 */
using System;
using System.Runtime.Serialization;

namespace SMSCenter.SystemClasses
{
    [Serializable]
    public class GatewayRemoteDeadException : GatewayRemoteException
    {
        public GatewayRemoteDeadException(string message) : base(message)
        {
        }

        public GatewayRemoteDeadException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected GatewayRemoteDeadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
