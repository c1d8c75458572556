using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Users.Activation
{
    /// <summary>
    /// The users' activation part of the user provider; nothing in the program calls it beyond
    /// creating it.
    /// </summary>
    public class ActivationManager : ServiceBase
    {
    }
}
