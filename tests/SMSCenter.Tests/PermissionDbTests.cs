/*
 * Tests PermissionDbProvider and EmergencyDbProvider against the user and system databases.
 * Keyword settings are saved through the provider, and incoming messages are then inserted by
 * keyword and matched to their user. The tests check the stored rows, the monthly and yearly
 * counters and the admin notice after repeated messages. Tariff, pack and emergency-location rows
 * are also read back. Random user ids and the numbered keywords from Unique keep runs apart.
 * UserScalar runs raw SQL, both to seed rows the providers only read and to check what they
 * stored.
 */
extern alias app;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using SMSCenter.Gateway.Incoming;
using SMSCenter.Users.EmergencyDb;
using SMSCenter.Users.PermissionDb;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>The permission-DB short-number service and the emergency DB, through the providers that
    /// MainSystem.Context.Users hands out. Keywords, users and senders are unique per run (the database persists).</summary>
    [Collection("system")]
    public class PermissionDbTests
    {
        private static readonly Random random = new Random();

        public PermissionDbTests(SystemFixture system) { }

        private static PermissionDbProvider PermissionDb => MainSystem.Context.Users.PermissionDb;
        private static EmergencyDbProvider EmergencyDb => MainSystem.Context.Users.EmergencyDb;
        /// <summary>
        /// Adds eight random digits to the prefix, for example "RET12345678".
        /// </summary>
        private static string Unique(string prefix) => prefix + random.Next(10000000, 99999999);

        /// <summary>
        /// Returns the scalar result of the SQL, with parameters built from alternating names and
        /// values; unlike Sql in IncomingTests, null values are not turned into DBNull.
        /// </summary>
        private static object UserScalar(string sql, params object[] namesAndValues)
        {
            SqlParameter[] parameters = new SqlParameter[namesAndValues.Length / 2];
            for (int i = 0; i < parameters.Length; i++)
                parameters[i] = new SqlParameter((string)namesAndValues[2 * i], namesAndValues[2 * i + 1]);
            return MainSystem.Context.Databases.User.ExecuteScalar(sql, CommandType.Text, parameters);
        }

        /// <summary>
        /// The recipient "5650" is the short number of the service tested here. The sender is
        /// random unless a fixed one is passed to build up a count.
        /// </summary>
        private static IncomingMessageIYS Incoming(string content, string sender = null) => new IncomingMessageIYS
        {
            Channel = "sms", RemoteMsgId = Unique("r"), SendDate = DateTime.UtcNow, SenderAddress = sender ?? "90532" + random.Next(1000000, 9999999),
            RecipientAddress = "5650", Subject = "", Content = content
        };

        /// <summary>A user of the service with its own keywords, set through the provider's update.</summary>
        private static UserPermissionSettings NewSettings()
        {
            UserPermissionSettings settings = new UserPermissionSettings
            {
                UserId = random.Next(200000000, 900000000), ShortNumberKeyword = Unique("RET"), OptInKeyword = Unique("EVET"),
                IsShortNumberServiceActive = true, OptOutAutoReplyText = "Listeden cikarildiniz", PermissionTariffRenewType = EPeriodRenewType.Yearly
            };
            // The update stores this new user's settings, which later keyword lookups find.
            PermissionDb.UserPermissionSettings_Update(settings);
            return settings;
        }

        [Fact]
        public void KeywordMessageIsStoredForItsUserAndAnsweredWithTheSettings()
        {
            UserPermissionSettings settings = NewSettings();
            IncomingMessageIYS incoming = Incoming(settings.ShortNumberKeyword + " beni cikarin");

            // A positive return means stored, and the out values give the new message id, the
            // owning user, the IYS type and the generated code.
            Assert.True(0 < PermissionDb.InsertPermissionDbIncomingMessage(incoming, settings.ShortNumberKeyword, out int messageId, out int userId, out byte iysType, out string code));
            // A message starting with the short-number keyword is stored as IYSStop with an
            // eight-character code.
            Assert.Equal((settings.UserId, (byte)IncomingMessageIYSType.IYSStop, 8), (userId, iysType, code.Length));
            Assert.Equal(incoming.Content, UserScalar("SELECT Content FROM IncomingMessages WHERE MessageId=@Id AND Code=@Code AND UserId=@UserId",
                "@Id", messageId, "@Code", code, "@UserId", userId));

            UserPermissionSettings answer = PermissionDb.UserPermissionSettings_Read(userId);
            // After this first message, both the month and the year counters stand at 1.
            Assert.Equal(("Listeden cikarildiniz", EPeriodRenewType.Yearly, 1, 1), (answer.OptOutAutoReplyText, answer.PermissionTariffRenewType,
                answer.ShortNumberThisMonthIncomingCount, answer.ShortNumberThisYearIncomingCount));
            Assert.Equal(userId, PermissionDb.UserPermissionSettings_ReadByShortNumberKeyword(settings.ShortNumberKeyword).UserId);

            // The opt-in keyword is a start message of the same user.
            Assert.True(0 < PermissionDb.InsertPermissionDbIncomingMessage(Incoming(settings.OptInKeyword), settings.OptInKeyword, out _, out userId, out iysType, out _));
            // The opt-in keyword maps to the same user but is stored as IYSStart, and the second
            // line shows it counts too.
            Assert.Equal((settings.UserId, (byte)IncomingMessageIYSType.IYSStart), (userId, iysType));
            Assert.Equal(2, PermissionDb.UserPermissionSettings_Read(userId).ShortNumberThisMonthIncomingCount);
        }

        [Fact]
        public void KeywordThatMatchesNoUserStoresNothing()
        {
            string keyword = Unique("NOBODY");
            IncomingMessageIYS incoming = Incoming(keyword);

            // An unknown keyword returns -1 and leaves the out values at 0, 0, 0 and an empty
            // code.
            Assert.Equal(-1, PermissionDb.InsertPermissionDbIncomingMessage(incoming, keyword, out int messageId, out int userId, out byte iysType, out string code));
            Assert.Equal((0, 0, (byte)0, ""), (messageId, userId, iysType, code));
            Assert.Equal(0, Convert.ToInt32(UserScalar("SELECT COUNT(0) FROM IncomingMessages WHERE SenderAddress=@S", "@S", incoming.SenderAddress)));
        }

        [Fact]
        public void ShortNumber2313KeepsItsOwnSettingsAndMessages()
        {
            UserPermissionSettings2313 settings = new UserPermissionSettings2313 { UserId = random.Next(200000000, 900000000), ShortNumberKeyword = Unique("IPTAL") };
            // The 2313 settings are saved through their own Update, separate from the 5650
            // settings.
            settings.Update();
            IncomingMessageIYS incoming = Incoming(settings.ShortNumberKeyword);

            // InsertPermissionDbIncomingMessage2113 writes to IncomingMessages2313, and the
            // counter is read back with UserPermissionSettings_Read_2313.
            Assert.True(0 < PermissionDb.InsertPermissionDbIncomingMessage2113(incoming, settings.ShortNumberKeyword, out int messageId, out int userId, out _, out _));
            Assert.Equal(settings.UserId, userId);
            Assert.Equal(userId, Convert.ToInt32(UserScalar("SELECT UserId FROM IncomingMessages2313 WHERE MessageId=@Id", "@Id", messageId)));
            Assert.Equal(1, PermissionDb.UserPermissionSettings_Read_2313(userId).ShortNumberThisMonthIncomingCount);
            // The 5650 service does not know the 2313 keyword.
            Assert.Equal(-1, PermissionDb.InsertPermissionDbIncomingMessage(incoming, settings.ShortNumberKeyword, out _, out _, out _, out _));
        }

        [Fact]
        public void FiftiethMessageOfASenderInTenDaysNotifiesTheAdmins()
        {
            UserPermissionSettings settings = NewSettings();
            string sender = "90533" + random.Next(1000000, 9999999);
            // Forty-eight messages from one sender must not yet raise a notice.
            for (int i = 0; i < 48; i++)
                PermissionDb.InsertPermissionDbIncomingMessage(Incoming(settings.ShortNumberKeyword, sender), settings.ShortNumberKeyword, out _, out _, out _, out _);
            // Counts admin notices whose text begins with "5650: ", the sender and a space.
            Func<int> notices = () => Convert.ToInt32(MainSystem.Context.Databases.System.ExecuteScalar(
                "SELECT COUNT(0) FROM Messages WHERE UtilName='AdminNotify' AND Text LIKE @Text", CommandType.Text, new SqlParameter("@Text", "5650: " + sender + " %")));
            Assert.Equal(0, notices());

            PermissionDb.InsertPermissionDbIncomingMessage(Incoming(settings.ShortNumberKeyword, sender), settings.ShortNumberKeyword, out _, out _, out _, out _);
            // These are the 49th and 50th messages, and the test expects one notice after the
            // 50th.
            PermissionDb.InsertPermissionDbIncomingMessage(Incoming(settings.ShortNumberKeyword, sender), settings.ShortNumberKeyword, out _, out _, out _, out _);
            // Polls for up to 50 × 100 ms (5 s) because the notice may appear after the insert
            // returns.
            for (int i = 0; i < 50 && notices() == 0; i++) Thread.Sleep(100);
            Assert.Equal(1, notices());
        }

        [Fact]
        public void TariffsAndPacksReadBack()
        {
            string code = Unique("T");
            UserScalar("INSERT INTO PermissionDbTariff (TariffCode, TariffName, IsShortNumberServiceActive, OptOutSmsLimit, PackagePrice, RenewType) " +
                "VALUES (@Code, 'Kurumsal', 1, 5000, 99.90, 'Yearly'); SELECT CAST(@@IDENTITY AS int)", "@Code", code);
            // @@IDENTITY returns the id of the pack just inserted.
            int packId = Convert.ToInt32(UserScalar("INSERT INTO PermissionAddPacks (SmsAmount, Price) VALUES (1000, 12.50); SELECT CAST(@@IDENTITY AS int)"));

            // Single requires exactly one tariff with this run's code.
            PermissionDbTariff tariff = PermissionDb.PermissionDbTariff_GetList().Single(t => t.TariffCode == code);
            // The stored text 'Yearly' reads back as EPeriodRenewType.Yearly, and 99.90 reads back
            // as a decimal.
            Assert.Equal(("Kurumsal", true, 5000, 99.90m, EPeriodRenewType.Yearly), (tariff.TariffName, tariff.IsShortNumberServiceActive, tariff.OptOutSmsLimit, tariff.PackagePrice, tariff.RenewType));
            Assert.Equal(code, PermissionDb.PermissionDbTariff_Read(tariff.Id).TariffCode);
            PermissionDbTariff byCode = new PermissionDbTariff();
            // ReadByCode fills this instance in place.
            byCode.ReadByCode(code);
            Assert.Equal(tariff.Id, byCode.Id);
            Assert.Equal((1000, 12.50m), (PermissionDb.PermissionAddPacks_Read(packId).SmsAmount, PermissionDb.PermissionAddPacks_Read(packId).Price));
            Assert.Contains(PermissionDb.PermissionAddPacks_GetList(), p => p.Id == packId);
        }

        [Fact]
        public void EmergencyReplyIsKeptWithTheMessageItAnswersAndItsLocationsReadBack()
        {
            Gateway.Messages.Message emergency = new Gateway.Messages.Message(MainSystem.Context.Authorize.SystemAdminUser, "sms") { Text = "Deprem: konumunuzu gonderin" };
            string address = "90534" + random.Next(1000000, 9999999);
            emergency.AddRecipient(address);
            // The saved message's id is the job id that the emergency reply and the locations
            // refer to.
            int jobId = MainSystem.Context.Gateway.Messages.SaveMessage(emergency);
            int userId = MainSystem.Context.Authorize.SystemAdminUser.UserId;

            // The reply's sender has a "+" in front of the recipient's address, yet the next lines
            // expect it to be matched to the saved message.
            IncomingMessage reply = Incoming("ACIL iyiyim", "+" + address);
            Assert.Equal(1, EmergencyDb.InsertIncomingMessage(reply, "ACIL", userId, out int messageId, out string code, out bool autoReply, out string message, out int orgMessageId));
            Assert.Equal((jobId, 8), (orgMessageId, code.Length));
            Assert.Equal(jobId, EmergencyDb.EmergencyMessageLocations_GetJobId(messageId));

            // The recipient's OrderId serves as the RecipientId for the locations.
            int recipientId = Convert.ToInt32(MainSystem.Context.Databases.System.ExecuteScalar("SELECT OrderId FROM MessageRecipients WHERE MessageId=@Id",
                CommandType.Text, new SqlParameter("@Id", jobId)));
            EmergencyMessageLocations first = EmergencyDb.EmergencyMessageLocations_Create(new EmergencyMessageLocations
                { JobId = jobId, RecipientId = recipientId, Title = "Ev", Latitude = 41.0082m, Longitude = 28.9784m, RecivedDate = DateTime.UtcNow });
            EmergencyDb.EmergencyMessageLocations_Create(new EmergencyMessageLocations { JobId = jobId, RecipientId = recipientId, Title = "Is", Latitude = 40.99m, Longitude = 29.02m });

            EmergencyMessageLocations read = EmergencyDb.EmergencyMessageLocations_Read(first.Id.Value);
            // SenderAddress reads back as the recipient's address without the "+".
            Assert.Equal(("Ev", 41.0082m, 28.9784m, address), (read.Title, read.Latitude, read.Longitude, read.SenderAddress));
            read.Title = "Yazlik";
            EmergencyDb.EmergencyMessageLocations_Update(read);
            // Locations by job come back in creation order, with the first showing its updated
            // title.
            Assert.Equal(new[] { "Yazlik", "Is" }, EmergencyDb.EmergencyMessageLocations_GetByJobId(jobId).Select(l => l.Title).ToArray());
            Assert.Equal(2, EmergencyDb.EmergencyMessageLocations_GetByRecipientId(jobId, recipientId).Count);

            // Deleting takes both the location id and the recipient id.
            EmergencyDb.EmergencyMessageLocations_Delete(first.Id.Value, recipientId);
            Assert.Equal(new[] { "Is" }, EmergencyDb.EmergencyMessageLocations_GetByJobId(jobId).Select(l => l.Title).ToArray());
        }
    }
}
