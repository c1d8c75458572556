using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Users.DraftMessages
{
    /// <summary>
    /// The users' emergency drafts part of the user provider; nothing in the program calls it
    /// beyond creating it.
    /// </summary>
    public class DraftEmergencyMessageProvider : ServiceBase
    {
    }
}
