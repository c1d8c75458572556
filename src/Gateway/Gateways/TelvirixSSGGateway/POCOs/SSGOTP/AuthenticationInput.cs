/*
 * Holds a username and password pair as plain settable properties.
 */
namespace SMSCenter.Gateway.Gateways.TelvirixSSGGateway.POCOs.SSGOTP;

public class AuthenticationInput
{
    public string Password { get; set; }
    public string Username { get; set; }
}
