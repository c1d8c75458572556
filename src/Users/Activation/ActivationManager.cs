/*
 * Builds an activation e-mail for one user and hands it to the gateway: it loads the user, makes a
 * system-admin message on the email channel with very high priority, points it at the activation
 * template, puts the user name and both activation codes in the header, and adds the user's e-mail
 * address as the only recipient before saving it.
 */
using System.IO;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Users.Activation
{
    /// <summary>
    /// Sends a new account its activation codes by e-mail, through the e-mail gateway and the
    /// "activation" template.
    /// </summary>
    public class ActivationManager : ServiceBase
    {
        public void SendActivationEmail(int userId)
        {
            User user = MainSystem.Context.Users.GetUser(userId);
            Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "email");
            message.IsPriceless = true;
            message.IsAutomated = true;
            message.MessageCategory = MessageCategory.Active;
            message.Priority = MessagePriority.VeryHigh;
            message.Header["egp:templatepath"] = Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\activation\\template.xml");
            message.Header["UserName"] = user.UserName;
            message.Header["AccountEmailActivationCode"] = user.Settings.AccountEmailActivationCode;
            message.Header["AccountSmsActivationCode"] = user.Settings.AccountSmsActivationCode;
            message.AddRecipient(user.Email);
            MainSystem.Context.Gateway.Messages.SaveMessage(message);
        }
    }
}
