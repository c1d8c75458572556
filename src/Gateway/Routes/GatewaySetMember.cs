/*
 * One immutable row of a gateway set: a gateway name allowed for one message-type key within an
 * inclusive priority range. RouteProvider.FindValidGateways filters these rows.
 */
using SMSCenter.Gateway.Messages;

namespace SMSCenter.Gateway.Routes
{
    internal class GatewaySetMember
    {
        public readonly string GatewayName;
        public readonly string MessageType;
        public readonly MessagePriority MinPrority;
        public readonly MessagePriority MaxPrority;

        public GatewaySetMember(string gatewayName, string messageType, MessagePriority minPrority, MessagePriority maxPrority)
        {
            GatewayName = gatewayName;
            MessageType = messageType;
            MinPrority = minPrority;
            MaxPrority = maxPrority;
        }
    }
}
