/*
 * Whether an SMPP submit is made synchronously or asynchronously, stored as a byte.
 */
namespace SMSCenter.Gateway.Gateways.Internals.SmppClient
{
    public enum SubmitMessageType : byte
    {
        Synchron = 0,
        Asynchron = 1,
    }
}
