/*
 * Where a Turkcell gateway error arose, with None = 0 meaning no error.
 */
using SMSCenter.Gateway.Gateways.Internals.SmppClient;

namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    public enum TurkcellErrorTypes
    {
        None,
        Gateway,
        Session
    }
}
