/*
 * Holds the outcome of one post to the service: the raw result, an error code, its description and
 * an error type.
 */
namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    public class TurkcellPostResult
    {
        public string ServiceResult { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorDescription { get; set; }
                
        public TurkcellErrorTypes ErrorType { get; set; }
    }
}
