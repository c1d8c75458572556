/*
 * Forms a second branch under GatewayException, beside GatewayNetworkException; a catch for this
 * type also receives the dead and auth subtypes that derive from it.
 */
using System;
using System.Runtime.Serialization;

namespace SMSCenter.SystemClasses
{
    [Serializable]
    public class GatewayRemoteException : GatewayException
    {
        public GatewayRemoteException(string message) : base(message)
        {
        }

        public GatewayRemoteException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected GatewayRemoteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
