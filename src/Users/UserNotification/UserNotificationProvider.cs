using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Users.UserNotification
{
    /// <summary>
    /// The users' notification part of the user provider; nothing in the program calls it beyond
    /// creating it.
    /// </summary>
    public class UserNotificationProvider : ServiceBase
    {
    }
}
