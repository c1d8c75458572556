/*
 * Drives IncomingProvider in several ways: single messages and batches routed by channel and
 * content, read and pushed marks, date and wait listings, and rollback. Opt-out and IYS rows are
 * inserted into the user database with raw SQL and then read back through the provider. Auto
 * replies are checked as new outgoing messages or as lines the panel stubs log. Random sender
 * numbers and GUID tokens keep rows from earlier runs from matching, since the databases persist.
 * Background effects are polled with Wait.For.
 */
extern alias app;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using SMSCenter.DatabaseBlock;
using SMSCenter.Gateway.Incoming;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Incoming messages through the running program's IncomingProvider, routed by system/config/IncomingRoute.xml
    /// (channel 4848: key "kampanya" to 3501-admin with an alert mail, regex ^bilgi\d*$ to 3501-incoming).
    /// </summary>
    [Collection("system")]
    public class IncomingTests
    {
        /// <summary>
        /// The batch test expects messages keyed "kampanya" to be routed to this user.
        /// </summary>
        private const int AdminId = 100000001;
        private static readonly string stubs = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "smscenter-stubs");
        private static readonly Random random = new Random();

        public IncomingTests(SystemFixture system) { }

        private static IncomingProvider Incoming => MainSystem.Context.Gateway.Incoming;
        /// <summary>
        /// Looked up by user name on every use.
        /// </summary>
        private static int IncomingUserId => MainSystem.Context.Users.GetUserId("3501-incoming");
        private static string Token() => Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// "90532", six random digits and a final "1" make a 12-digit number; for example, 123456
        /// gives 905321234561.
        /// </summary>
        private static string Msisdn() => "90532" + random.Next(100000, 999999) + "1"; // not ending in 0, which the SMSC stand-in reports undelivered

        /// <summary>
        /// The channel doubles as the recipient address, and a fresh token serves as the remote
        /// message id.
        /// </summary>
        private static IncomingMessage Received(string content, string channel = "4848")
            => new IncomingMessage { Channel = channel, Content = content, SenderAddress = Msisdn(), RecipientAddress = channel, RemoteMsgId = Token(), SendDate = DateTime.UtcNow };

        private static DataTable Sql(Database db, string sql, params object[] namesAndValues)
        {
            SqlParameter[] parameters = new SqlParameter[namesAndValues.Length / 2];
            for (int i = 0; i < parameters.Length; i++)
                parameters[i] = new SqlParameter((string)namesAndValues[2 * i], namesAndValues[2 * i + 1] ?? DBNull.Value);
            return db.ExecuteDataTable(sql, CommandType.Text, parameters);
        }

        private static User NewUser(string autoReplyText)
        {
            // A token-based user name gives each call a new user.
            User user = MainSystem.Context.Users.CreateUser("in" + Token(), "secret1", 3501);
            user.Name = "Ada"; user.Surname = "Lovelace"; user.Email = user.UserName + "@example.com"; user.UserGroup = "F";
            // AddUser returns the new id, which is stored on the user before its settings are
            // loaded.
            user.UserId = MainSystem.Context.Users.AddUser(user);
            UserSettings settings = MainSystem.Context.Users.GetUser(user.UserId).Settings;
            settings.IncomingAutoReplyMesageText = autoReplyText;
            // Saves the auto-reply text that SendAutoReplyMessage is expected to send back.
            MainSystem.Context.Users.SettingsProvider.UpdateIncomingSettings(settings);
            user.Originators.Add("FIRMA");
            // Reads the user again so the caller gets the settings as stored.
            return MainSystem.Context.Users.GetUser(user.UserId);
        }

        /// <summary>The messages a user was sent, with their type, text, first recipient and how that went.</summary>
        private static DataRow[] MessagesOf(int userId)
            => Sql(MainSystem.Context.Databases.System,
                "SELECT m.MessageId, m.MessageTypeKey, m.FromName, m.Text, m.UtilName, r.Address, r.StatusId, m.GatewayName FROM Messages m " +
                "JOIN MessageRecipients r ON r.MessageId=m.MessageId AND r.OrderId=1 WHERE m.UserId=@UserId ORDER BY m.MessageId", "@UserId", userId)
                .Rows.Cast<DataRow>().ToArray();

        [Fact]
        public void BatchIsRoutedByExactKeyRegexOrLeftWithoutUser()
        {
            // Expected outcomes, in order: key match, regex match, no map, disabled map, unknown
            // channel, and a message whose user is preset.
            IncomingMessage[] batch =
            {
                Received("Kampanya " + Token()),        // exact key, any case
                Received("bilgi42 " + Token()),         // regex map
                Received("baska " + Token()),           // no map: no user
                Received("eski " + Token()),            // disabled map
                Received("kampanya " + Token(), "9999"), // unknown channel
                Received("bilgi " + Token()),
            };
            batch[5].UserId = AdminId;                  // a message that already has its user keeps it
            // SaveIncomingMessages fills each object's MessageId, which the next line reads back.
            Incoming.SaveIncomingMessages(batch);

            IncomingMessage[] saved = batch.Select(m => Incoming.GetMessage(m.MessageId)).ToArray();
            // Only the key match and the preset user get AdminId, and the regex match gets the
            // incoming user. No map, a disabled map and an unknown channel all leave 0.
            Assert.Equal(new[] { AdminId, IncomingUserId, 0, 0, 0, AdminId }, saved.Select(m => m.UserId));
            // On channel 4848 the saved RouteKey is the first word lower-cased ("Kampanya" becomes
            // "kampanya"). The unknown channel and the preset-user message keep an empty key.
            Assert.Equal(new[] { "kampanya", "bilgi42", "baska", "eski", "", "" }, saved.Select(m => m.RouteKey));
            Assert.Equal(batch.Select(m => m.Content), saved.Select(m => m.Content));
            Assert.All(saved, m => Assert.Equal("sms", m.MessageType));
        }

        [Fact]
        public void MappedAlertMailReachesTheSmtpStandIn()
        {
            string token = Token();
            IncomingMessage message = Received("kampanya " + token);
            int id = Incoming.SaveIncomingMessage(message);

            Assert.Equal(AdminId, Incoming.GetMessage(id).UserId);
            // The smtp directory may not exist before the first mail, so it is checked before
            // listing files.
            string mail = Wait.For(() => Directory.Exists(Path.Combine(stubs, "smtp"))
                ? Directory.GetFiles(Path.Combine(stubs, "smtp"), "*.eml").Select(File.ReadAllText).FirstOrDefault(m => m.Contains(token)) : null);
            Assert.NotNull(mail);
            Assert.Contains("X-Envelope-To: <alerts@example.com>", mail);
            Assert.Contains("Incoming message on channel 4848", mail);
            Assert.Contains("From " + message.SenderAddress + " to 4848 at ", mail);
        }

        [Fact]
        public void ReadAndPushedMarksAreKeptAndPushedMessagesLeaveTheWaitList()
        {
            int id = Incoming.SaveIncomingMessage(Received("bilgi " + Token()));
            // Fixed times allow exact equality on the values read back.
            DateTime read = new DateTime(2026, 1, 2, 3, 4, 5), pushed = read.AddMinutes(1);

            Incoming.MarkAsRead(id, read);
            // Marking a message read does not take it off the wait list.
            Assert.Contains(id, Incoming.GetUserWaitMsgIds(IncomingUserId, 0));
            Incoming.MarkAsPushed(id, pushed);

            IncomingMessage saved = Incoming.GetMessage(id);
            Assert.Equal((read, pushed), (saved.ReadDate, saved.PushDate));
            // Pushing does take it off.
            Assert.DoesNotContain(id, Incoming.GetUserWaitMsgIds(IncomingUserId, 0));
            // MinValue clears a mark.
            Incoming.MarkAsPushed(id, DateTime.MinValue);
            // After the push mark is cleared, the message waits again.
            Assert.Contains(id, Incoming.GetUserWaitMsgIds(IncomingUserId, 0));
        }

        [Fact]
        public void UserListingsShowTheRoutedMessages()
        {
            // A two-second margin on each side absorbs the gap between this clock and the stored
            // receive time.
            DateTime from = DateTime.UtcNow.AddSeconds(-2);
            IncomingMessage[] batch = { Received("bilgi1 " + Token()), Received("bilgi2 " + Token()) };
            Incoming.SaveIncomingMessages(batch);
            int[] ids = batch.Select(m => m.MessageId).ToArray();

            // Intersect keeps the provider's order, so the equality also checks that both ids come
            // back in save order.
            Assert.Equal(ids, Incoming.GetUserMsgIdsByDate(IncomingUserId, from, DateTime.UtcNow.AddSeconds(2)).Intersect(ids));
            Assert.Empty(Incoming.GetUserMsgIdsByDate(IncomingUserId, from.AddDays(-2), from.AddDays(-1)));
            Assert.Equal(ids, Incoming.GetUserWaitMsgIds(IncomingUserId, 0).Intersect(ids));
            // With 1 as the second argument one id comes back, where 0 returned every waiting id.
            Assert.Single(Incoming.GetUserWaitMsgIds(IncomingUserId, 1));

            DataTable page = Incoming.GetListByUserId(IncomingUserId, 1, 2, out int total);
            // Page 1 of size 2 lists the newest first, so the batch ids appear reversed.
            Assert.Equal(ids.AsEnumerable().Reverse(), page.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["MessageId"])));
            Assert.True(total >= 2);
            // Page 2 of size 1 is the second newest message, which is the batch's first.
            Assert.Equal(ids[0], Convert.ToInt32(Incoming.GetListByUserId(IncomingUserId, 2, 1, out total).Rows[0]["MessageId"]));
        }

        [Fact]
        public void RolledBackMessageIsGone()
        {
            int id = Incoming.SaveIncomingMessage(Received("baska " + Token()));
            Incoming.RollbackIncomingMessage(id);
            // After rollback the row is gone, and GetMessage throws ItemNotFoundException.
            Assert.Throws<ItemNotFoundException>(() => Incoming.GetMessage(id));
        }

        [Fact]
        public void OptOutMessagesOfTheUserDatabaseAreListedReadAndMarkedPushed()
        {
            // A random id from 800000000 up is used so that only the two rows inserted here belong
            // to this user.
            int userId = random.Next(800000000, 900000000);
            DateTime received = DateTime.UtcNow.AddMinutes(-5);
            var db = MainSystem.Context.Databases.User;
            for (int i = 0; i < 2; i++)
                Sql(db, "INSERT INTO IncomingMessages (UserId, Channel, RouteKey, RemoteMsgId, ReciveDate, SenderAddress, RecipientAddress, MessageType, Subject, Content) " +
                    "VALUES (@UserId, '4848', 'ret', '', @ReciveDate, @Sender, '4848', 0, '', 'RET')", "@UserId", userId, "@ReciveDate", received, "@Sender", "905320000" + i);

            int[] waiting = Incoming.GetUserOptOutWaitMsgIds(userId, 0);
            Assert.Equal(2, waiting.Length);
            // A limit of 1 returns the first of the two waiting ids.
            Assert.Equal(waiting.Take(1), Incoming.GetUserOptOutWaitMsgIds(userId, 1));
            // With a null end date, both rows received after the start are still returned.
            Assert.Equal(waiting, Incoming.GetUserOptOutMsgIdsByDate(userId, received.AddMinutes(-1), null));
            IncomingMessage message = Incoming.GetOptOutMessage(waiting[0]);
            // The first row's sender is "905320000" followed by 0.
            Assert.Equal((userId, "RET", "9053200000"), (message.UserId, message.Content, message.SenderAddress));

            Incoming.MarkOptOutAsPushed(waiting[0]);
            // Marking the first row pushed leaves only the second waiting.
            Assert.Equal(waiting.Skip(1), Incoming.GetUserOptOutWaitMsgIds(userId, 0));
            Assert.Throws<ItemNotFoundException>(() => Incoming.GetOptOutMessage(-1));
        }

        [Fact]
        public void IysMessageIsFoundByItsCode()
        {
            string code = Token().Substring(0, 8);
            // The raw IYSType 2 stored here is expected to read back as
            // IncomingMessageIYSType.IYSStart.
            Sql(MainSystem.Context.Databases.User, "INSERT INTO IncomingMessages (UserId, IYSType, Code, Channel, RouteKey, RemoteMsgId, SenderAddress, RecipientAddress, MessageType, Subject, Content) " +
                "VALUES (@UserId, 2, @Code, '2313', 'evet', '', '905321112233', '2313', 0, '', 'EVET')", "@UserId", AdminId, "@Code", code);

            IncomingMessageIYS message = Incoming.GetMessageIYSByCode(code);
            Assert.Equal((AdminId, code, IncomingMessageIYSType.IYSStart, "EVET"), (message.UserId, message.Code, message.IYSType, message.Content));
            // An unknown code throws ItemNotFoundException instead of returning null.
            Assert.Throws<ItemNotFoundException>(() => Incoming.GetMessageIYSByCode("nocode"));
        }

        [Fact]
        public void AutoReplyBecomesAnSmsThatTheSmppGatewaySends()
        {
            User user = NewUser("Mesajiniz alindi");
            IncomingMessage message = Received("bilgi " + Token());
            // The reply is saved as an outgoing message of the user, so the test polls the
            // Messages table until its first recipient is Delivered.
            Incoming.SendAutoReplyMessage(user, message);

            DataRow reply = Wait.For(() => MessagesOf(user.UserId).FirstOrDefault(r => Convert.ToInt32(r["StatusId"]) == (int)RecipientStatus.Delivered));
            Assert.NotNull(reply);
            // The reply is an "sms" from the user's "FIRMA" originator, carrying the settings text
            // and tagged IncomingAutoReplyMessage. It goes back to the sender through Smpp.
            Assert.Equal(("sms", "FIRMA", "Mesajiniz alindi", "IncomingAutoReplyMessage", message.SenderAddress, "Smpp"),
                ((string)reply["MessageTypeKey"], (string)reply["FromName"], (string)reply["Text"], (string)reply["UtilName"], (string)reply["Address"], (string)reply["GatewayName"]));
        }

        [Fact]
        public void AutoReplyTypeFollowsTurkishTextAndTheUsersGatewayGroup()
        {
            User none = NewUser("");
            Incoming.SendAutoReplyMessage(none, Received("x"));
            // With an empty auto-reply text, no message is created.
            Assert.Empty(MessagesOf(none.UserId));

            User user = NewUser("Mesajınız alındı");
            Incoming.SendAutoReplyMessage(user, Received("x"));
            UserSettings settings = user.Settings;
            settings.ConfigRouteGatewayGroup = "Http-TelvirixCorp";
            // Changing the user's gateway group before the next send changes the message type
            // chosen.
            MainSystem.Context.Users.SettingsProvider.UpdateConfigSettings(settings);
            Incoming.SendAutoReplyMessage(user, Received("x"));
            // Passing the text explicitly produces the message tagged EmergencyAutoReplyMessage.
            Incoming.SendAutoReplyMessage(user, Received("x"), "Acil durum yanıtı");

            // The three sends are expected to give, in order, "turkcesms", then "telekomturkcesms"
            // after the group change, then "sms" for the explicit-text reply.
            Assert.Equal(new[] { "turkcesms", "telekomturkcesms", "sms" }, MessagesOf(user.UserId).Select(r => (string)r["MessageTypeKey"]));
            Assert.Equal("EmergencyAutoReplyMessage", MessagesOf(user.UserId).Last()["UtilName"]);
        }

        [Fact]
        public void IysRepliesArePostedToThePanelServices()
        {
            User user = NewUser("");
            var message = new IncomingMessageIYS { Channel = "2313", SenderAddress = Msisdn(), Code = Token().Substring(0, 8) };

            // With the final true argument the reply is posted as an opt-in, which the panel stub
            // logs as a JSON line.
            Incoming.SendAutoReplyMessageIYS(user, message, "Onayiniz alindi", "FIRMA", true);
            string optIn = Wait.For(() => File.Exists(Path.Combine(stubs, "panel", "optin.log"))
                ? File.ReadAllLines(Path.Combine(stubs, "panel", "optin.log")).FirstOrDefault(l => l.Contains(message.Code)) : null);
            Assert.Contains("{\"userId\":" + user.UserId + ",\"senderAddress\":\"" + message.SenderAddress + "\",\"code\":\"" + message.Code + "\"}", optIn);

            // Without that flag the reply becomes an XML packet, logged with the user's name after
            // a "3501-" prefix.
            Incoming.SendAutoReplyMessageIYS(user, message, "Ret " + message.Code, "FIRMA");
            string packet = Wait.For(() => File.Exists(Path.Combine(stubs, "panel", "xml.log"))
                ? File.ReadAllLines(Path.Combine(stubs, "panel", "xml.log")).FirstOrDefault(l => l.Contains("Ret " + message.Code)) : null);
            Assert.Contains("<auth userName=\"3501-" + user.UserName + "\"", packet);
            Assert.Contains("<recipients>" + message.SenderAddress + "</recipients>", packet);
            Assert.Contains("<senderid>FIRMA</senderid>", packet);
        }
    }
}
