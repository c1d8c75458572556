/*
 * Acts as a remote client of the running program. It fetches proxies for the objects published at
 * /Authorize and /Gateway on the remoting port, logs in, saves an SMS through the proxy, and waits
 * for its recipient to reach Delivered. It then checks that the text reached the SMPP stub's
 * submitted.log.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using SMSCenter.Authorizes;
using SMSCenter.Gateway;
using SMSCenter.Gateway.Messages;
using Xunit;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Another program's view of the running service: proxies over the TCP channel that
    /// MainSystem.Context.Start publishes the services on.
    /// </summary>
    [Collection("system")]
    public class RemotingTests
    {
        /// <summary>
        /// The folder the stubs write their logs to; with no TMPDIR set it is /tmp.
        /// </summary>
        private static readonly string stubs = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "smscenter-stubs");

        public RemotingTests(SystemFixture system)
        {
        }

        [Fact]
        public void ClientLogsInAndSavesAMessageThatReachesTheSmsc()
        {
            string services = "tcp://127.0.0.1:" + MainSystem.Context.Variables.RemotingPort + "/";
            AuthorizeManager authorize = (AuthorizeManager)Activator.GetObject(typeof(AuthorizeManager), services + "Authorize");
            // Shows that the calls go over the channel and not to the in-process object.
            Assert.True(RemotingServices.IsTransparentProxy(authorize));
            AuthResponse login = authorize.GetAuthorize(new AuthRequest("3501-admin", "admin", "127.0.0.1"));
            Assert.Equal(UserAuthorizeStatus.Ok, login.Status);

            GatewayProvider gateway = (GatewayProvider)Activator.GetObject(typeof(GatewayProvider), services + "Gateway");
            string text = "Remoting " + Guid.NewGuid().ToString("N");
            Message message = new Message(login.UserId, "sms") { MessageCategory = MessageCategory.Active, FromName = "SMSCENTER", Text = text };
            message.AddRecipient("905321234567");
            // SaveMessage runs in the service. The id it returns is what Wait.ForStatuses polls in
            // the database.
            int messageId = gateway.Messages.SaveMessage(message);

            Assert.Equal(new[] { (int)RecipientStatus.Delivered }, Wait.ForStatuses(messageId, s => s == (int)RecipientStatus.Delivered));
            // The submitted log is read whole; the GUID in the text keeps this run's message
            // apart.
            Assert.Contains(text, File.ReadAllText(Path.Combine(stubs, "smpp", "submitted.log")));
        }
    }
}
