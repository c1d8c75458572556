using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Gateway.Jobs
{
    /// <summary>
    /// The driver that hands waiting messages to the gateways and polls their reports.
    /// </summary>
    public class GatewayGlobalJob : Service
    {
    }
}
