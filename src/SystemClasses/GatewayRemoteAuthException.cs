/*
 * Sits below GatewayRemoteException through GatewayRemoteDeadException, so a catch for either
 * ancestor also receives it; its constructors only pass their arguments to the base.
 */
using System;
using System.Runtime.Serialization;

namespace SMSCenter.SystemClasses
{
    [Serializable]
    public class GatewayRemoteAuthException : GatewayRemoteDeadException
    {
        public GatewayRemoteAuthException(string message) : base(message)
        {
        }

        public GatewayRemoteAuthException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected GatewayRemoteAuthException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
