/*
 * Carries an access token response: both tokens, their lifetime and type.
 */
namespace SMSCenter.IYSOrg
{
    public class IYSOrgAccessTokenResponse
    {
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public int expiresIn { get; set; }
        public string tokenType { get; set; }

    }
}
