/*
 * Shapes for the JSON this OTP gateway exchanges with its remote API: an outgoing send request,
 * the send response, and the response from the OAuth client-credentials token endpoint. Property
 * names are lower- or snake-case so they serialize as the exact JSON keys.
 */
namespace SMSCenter.Gateway.Gateways.TelvirixHizliOTPGateway.POCOs
{
    /// <summary>
    /// Each field is nullable except the two bools, which serialize as false unless set.
    /// </summary>
    public class Sendsms
    {
        public string? transactionId { get; set; }
        public string? username { get; set; }
        public string? password { get; set; }
        public string? smsHeader { get; set; }
        public string? iysSendingType { get; set; }
        public string? authenticationKey { get; set; }
        public string? chargedParty { get; set; }
        public string? phone { get; set; }
        public string? recipientType { get; set; }
        public string? startDate { get; set; }
        public string? endDate { get; set; }
        public bool isTurktelekom { get; set; }
        public string? smsType { get; set; }
        public string? brandCode { get; set; }
        public string? smsMessage { get; set; }
        public bool isNotification { get; set; }
        public string? messageId { get; set; }
        public string? destinationMsisdn { get; set; }
        public string? url { get; set; }
        public string? content { get; set; }
    }

    /// <summary>
    /// The gateway treats resultCode 0 with desc equal to "success" in any letter case as accepted,
    /// and uses a non-empty content as the remote message id.
    /// </summary>
    public class SendSmsResponse
    {
        public int resultCode { get; set; }
        public string? desc { get; set; }
        public string? content { get; set; }
    }

    /// <summary>
    /// expires_in is in seconds; a missing or zero value deserializes to 0, and the gateway then
    /// assumes 3600.
    /// </summary>
    public class TokenResponse
    {
        public string? access_token { get; set; }
        public string? token_type { get; set; }
        public int expires_in { get; set; }
        public string? scope { get; set; }
    }
}
