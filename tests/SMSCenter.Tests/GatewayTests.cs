/*
 * Saves messages through MessageProvider.SaveMessage and checks what the background gateway does
 * with them. An e-mail should end up as an .eml file written by the SMTP stub. A long SMS should
 * be split into parts and delivered through Smpp. Unroutable and expired messages should get their
 * final statuses. The requeue and draft paths are driven directly on the provider.
 * Wait.ForStatuses polls a message's recipient statuses until the given predicate is met.
 */
extern alias app;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using CMFNET.CommonLibrary.Misc;
using SMSCenter.Gateway.Messages;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Messages saved through the running program's message store, sent by the gateway driver
    /// through the stand-ins that test.sh starts (SMTP on 2525, SMPP on 2775).
    /// </summary>
    [Collection("system")]
    public class GatewayTests
    {
        /// <summary>
        /// The stubs write their output under this directory; /tmp is used when TMPDIR is unset.
        /// </summary>
        private static readonly string stubs = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "smscenter-stubs");

        public GatewayTests(SystemFixture system)
        {
        }

        [Fact]
        public void EmailMessageReachesTheSmtpStandInThroughItsTemplate()
        {
            // The full GUID in subject and body lets the test pick its own mail out of every .eml
            // file in the directory.
            string token = Guid.NewGuid().ToString("N");
            Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "email");
            // Setting Active makes the gateway pick the message up; the draft tests below leave
            // the category unset.
            message.MessageCategory = MessageCategory.Active;
            message.Text = "Hello " + token;
            message.Header["Subject"] = "Test " + token;
            message.AddRecipient("someone@example.com");
            int messageId = MainSystem.Context.Gateway.Messages.SaveMessage(message);

            // Waits until the recipient leaves Wait and WaitSending; for this e-mail it is
            // expected to settle on NoDeliveryData.
            int[] statuses = Wait.ForStatuses(messageId, s => s != (int)RecipientStatus.Wait && s != (int)RecipientStatus.WaitSending);
            Assert.Equal(new[] { (int)RecipientStatus.NoDeliveryData }, statuses);
            // Reads every .eml file and keeps the first one containing this test's subject.
            string mail = Wait.For(() => Directory.GetFiles(Path.Combine(stubs, "smtp"), "*.eml").Select(File.ReadAllText).FirstOrDefault(m => m.Contains("Test " + token)));
            Assert.Contains("X-Envelope-To: <someone@example.com>", mail);
            Assert.Contains("From: \"SMSCenter\" <noreply@smscenter.localhost>", mail);
            Assert.Contains("Hello " + token, mail);
        }

        [Fact]
        public void VeryHighPrioritySmsIsRoutedSplitAndSentSingleShotThroughSmpp()
        {
            // 150 'a', a '{' and 10 'b' make 161 characters, which the test expects to split into
            // two parts. The expected parts come from MessageUtils.GetSmsMessageParts, not from a
            // fixed split.
            string text = new string('a', 150) + "{" + new string('b', 10);
            Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "sms");
            message.MessageCategory = MessageCategory.Active;
            message.Priority = MessagePriority.VeryHigh;
            message.FromName = "SMSCENTER";
            message.Text = text;
            message.AddRecipient("905321234567");
            int messageId = MainSystem.Context.Gateway.Messages.SaveMessage(message);

            // Each SMS part is stored as its own MessageRecipients row, read in OrderId order.
            DataTable parts = MainSystem.Context.Databases.System.ExecuteDataTable(
                "SELECT PartId, PartCount, PartText, GatewayName FROM MessageRecipients WHERE MessageId=@MessageId ORDER BY OrderId",
                CommandType.Text, new SqlParameter("@MessageId", messageId));
            Assert.Equal(MessageUtils.GetSmsMessageParts(text), parts.Rows.Cast<DataRow>().Select(r => (string)r["PartText"]).ToArray());
            Assert.Equal(2, parts.Rows.Count);

            int[] statuses = Wait.ForStatuses(messageId, s => s == (int)RecipientStatus.Delivered);
            Assert.Equal(new[] { (int)RecipientStatus.Delivered, (int)RecipientStatus.Delivered }, statuses);
            // The chosen gateway is written back to the Messages row.
            Assert.Equal("Smpp", (string)MainSystem.Context.Databases.System.ExecuteScalar(
                "SELECT GatewayName FROM Messages WHERE MessageId=@MessageId", CommandType.Text, new SqlParameter("@MessageId", messageId)));
        }

        [Fact]
        public void MessageToAnAddressWithoutRouteGetsNoGateway()
        {
            Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "sms");
            message.MessageCategory = MessageCategory.Active;
            message.Text = "no route";
            // No route exists for this address, so no gateway is assigned.
            message.AddRecipient("12345");
            int messageId = MainSystem.Context.Gateway.Messages.SaveMessage(message);

            Assert.Equal(new[] { (int)RecipientStatus.NoGateway }, Wait.ForStatuses(messageId, s => s == (int)RecipientStatus.NoGateway));
        }

        [Fact]
        public void ExpiredMessageIsArchivedWithoutSending()
        {
            Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "email");
            message.MessageCategory = MessageCategory.Active;
            message.Text = "too late";
            // UtcNow minus one minute is already past when the message is saved.
            message.ExpireDate = DateTime.UtcNow.AddMinutes(-1);
            message.AddRecipient("late@example.com");
            int messageId = MainSystem.Context.Gateway.Messages.SaveMessage(message);

            Assert.Equal(new[] { (int)RecipientStatus.Expired }, Wait.ForStatuses(messageId, s => s == (int)RecipientStatus.Expired));
        }

        [Fact]
        public void RequeuedPacketGoesBackToWait()
        {
            // No category is set, so the gateway does not pick this message up and the packet
            // below is built by hand.
            Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "sms");
            message.Text = "draft";
            message.AddRecipient("905321234568");
            MessageProvider messages = MainSystem.Context.Gateway.Messages;
            int messageId = messages.SaveMessage(message);
            var job = new SMSCenter.Gateway.Jobs.ActiveJob { MessageId = messageId, GatewayName = "Smpp" };
            // Pulling the recipients into a packet moves them to WaitSending; Single requires
            // exactly one packet.
            var packet = messages.GetRecipients(job, messages.GetMessage(messageId), 100, 101, 10, 10).Single();
            Assert.Equal(new[] { (int)RecipientStatus.WaitSending }, Wait.StatusesOf(messageId));

            // Requeuing the packet returns its recipients to Wait.
            messages.RequeuProcessingMessages(messageId, "Smpp", packet);

            Assert.Equal(new[] { (int)RecipientStatus.Wait }, Wait.StatusesOf(messageId));
        }

        [Fact]
        public void SavedMessageIsAUserDraftUntilPublished()
        {
            Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "sms");
            message.Text = "draft " + Guid.NewGuid().ToString("N");
            message.AddRecipient("905321234569");
            MessageProvider messages = MainSystem.Context.Gateway.Messages;
            int messageId = messages.SaveMessage(message);
            // A message saved without a category appears in the user's draft list with the same
            // text.
            Assert.Contains(MainSystem.Context.Users.DraftMessages.GetUserDraftMessages(message.UserId), d => d.MessageId == messageId && d.Text == message.Text);

            messages.PublishDraftMessage(message, null);

            // After publishing, the message is gone from the draft list.
            Assert.DoesNotContain(MainSystem.Context.Users.DraftMessages.GetUserDraftMessages(message.UserId), d => d.MessageId == messageId);
        }
    }
}
