/*
 * Groups a thread id, send count, gateway name and repeat wait interval with one submission's
 * parameters.
 */
namespace SMSCenter.Gateway.Gateways.Internals.SmppClient
{
    public class ThreadParameters
    {
        public int Id { get; set; }

        public int SendCount { get; set; }

        public string GatewayName { get; set; }

        public int RepeatWaitTimeInterval { get; set; }

        public SubmitMessageParameters SubmitMessagePrm { get; set; }
    }
}
