/*
 * Sends SMS and MMS messages from fresh users whose ConfigRouteGatewayGroup picks one gateway
 * group per test. It polls MessageRecipients until the statuses settle, and reads the line the
 * stub service keeps for each request. The checks cover three things: the fields posted, as found
 * in the kept line; the remote ids and statuses written back; and whether several recipients went
 * in one request or one each. The login test instead builds gateways directly with a wrong
 * password and runs one single-shot job on each.
 */
extern alias app;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using SMSCenter.Gateway.Gateways;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Messages of users routed (by their gateway group, db/50_telvirix.sql) to the Telvirix gateways of
    /// gateways.xml, sent by the gateway driver to the stand-ins under /telvirix/ on 127.0.0.1:8088
    /// (stubs/Services/TelvirixServer.cs: a login passes when the password equals the user name; a number
    /// ending in 0 is not delivered).
    /// </summary>
    [Collection("system")]
    public class TelvirixTests
    {
        /// <summary>
        /// Each service keeps its requests in a file named after it here, e.g. pims.log, which Kept
        /// reads.
        /// </summary>
        private static readonly string stubs = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "smscenter-stubs", "telvirix");
        private static readonly Random random = new Random();

        public TelvirixTests(SystemFixture system) { }

        private static MessageProvider Messages => MainSystem.Context.Gateway.Messages;

        [Fact]
        public void PimsSmsIsSubmittedWithTheGatewaysChargingAndAMultipartOneGoesToTheDefaultGateway()
        {
            // The GUID token makes the text unique, so Kept finds this run's line and not an
            // earlier one.
            string token = Guid.NewGuid().ToString("N");
            User user = NewUser("Telvirix");
            int messageId = Send(user, "sms", MessagePriority.Normal, "Pims " + token, "905321110001");
            // Text of more than 160 characters. The test expects it on the Smpp gateway, with two
            // rows at 206.
            int multipart = Send(user, "sms", MessagePriority.Normal, "Pims " + token + new string('x', 160), "905321110002");

            // Waits until the single row's status is neither 100 nor 101.
            DataRow row = WaitForRows(messageId, s => s != 100 && s != 101).Single();
            Assert.Equal((int)RecipientStatus.SubmittedToProvider, Convert.ToInt32(row["StatusId"]));
            Assert.StartsWith("PIMS", (string)row["RemoteMsgId"]);
            string line = Kept("pims", token);
            // The kept line carries the gateway's own user, service key and charging address, not
            // the user's.
            Assert.Contains("user=smscenter smsType=SMS msisdn=905321110001 header=SENDER serviceKey=SMSCENTER accessChannel=03 chargingAddress=905000000001", line);
            // The line ends with OK and the id the stub returned, which must match the stored
            // RemoteMsgId.
            Assert.EndsWith("OK " + row["RemoteMsgId"], line);
            Assert.Equal(new[] { 206, 206 }, WaitForRows(multipart, s => s == 206).Select(r => Convert.ToInt32(r["StatusId"])));
            Assert.Equal("Smpp", (string)Db("SELECT GatewayName FROM Messages WHERE MessageId=@MessageId", multipart).Rows[0][0]);
        }

        [Fact]
        public void CorpMmsIsSentAsOneJobAndItsCsvReportSetsTheFinalStates()
        {
            string token = Guid.NewGuid().ToString("N");
            User user = NewUser("Http-TelvirixCorp");
            var message = new Message(user.UserId, "mms") { MessageCategory = MessageCategory.Active, FromName = "SENDER", Subject = "Subject " + token, RecipientType = "BIREYSEL", BrandCode = "B1" };
            message.Header["TelvirixSlide"] = "<typ:slide><typ:text>" + token + "</typ:text></typ:slide>";
            message.AddRecipient("905321110011");
            // Both numbers go in one message. The second, ending in 0, is the one the report later
            // marks failed.
            message.AddRecipient("905321110010");
            int messageId = Messages.SaveMessage(message);

            DataRow[] sent = WaitForRows(messageId, s => s == (int)RecipientStatus.OnRemote);
            string jobId = (string)sent[0]["RemoteMsgId"];
            // Both rows carry the same job id, so one job covered both recipients.
            Assert.Equal(new[] { jobId, jobId }, sent.Select(r => (string)r["RemoteMsgId"]));
            // Both numbers appear comma-joined in one kept line.
            Assert.Contains("msisdn=905321110011,905321110010 job=from=SENDER", Kept("corp", token));
            Assert.Contains("subject=Subject " + token + " announcementEnabled= privateEnabled=true brandCode=B1 trackForwards=false slide=", Kept("corp", token));

            // the report is asked for at 23:xx UTC of the send day: bring that time forward
            Db("UPDATE MessageRecipients SET RequestReportDate = DATEADD(minute, -1, GETUTCDATE()) WHERE MessageId=@MessageId", messageId);
            // Done once no row is OnRemote or OnRemoteQuerying.
            DataRow[] reported = WaitForRows(messageId, s => s != (int)RecipientStatus.OnRemote && s != (int)RecipientStatus.OnRemoteQuerying);
            // Rows come in OrderId order, so the delivered number comes first.
            Assert.Equal(new[] { (int)RecipientStatus.Delivered, (int)RecipientStatus.RejectByRemote }, reported.Select(r => Convert.ToInt32(r["StatusId"])));
            Assert.Equal(new[] { "Message delivered", "Notification failed" }, reported.Select(r => (string)r["RemoteStatus"]));
            // The report's URL is stored in the message header under MmsReportUrl.
            Assert.EndsWith("/telvirix/corp/report/" + jobId + ".csv", Messages.GetMessage(messageId).Header["MmsReportUrl"]);
        }

        [Fact]
        public void VipSmsIsPostedPerRecipientAndPolledToItsDeliveryState()
        {
            string token = Guid.NewGuid().ToString("N");
            User user = NewUser("Telvirix-VIP");
            int messageId = Send(user, "sms", MessagePriority.Normal, "VIP " + token, "905321110021", "905321110020");
            // A VeryHigh send from the same user; only its status, 206, is checked.
            int single = Send(user, "sms", MessagePriority.VeryHigh, "VIP-SS " + token, "905321110022");

            DataRow[] rows = WaitForRows(messageId, s => s == (int)RecipientStatus.Delivered || s == (int)RecipientStatus.NotDelivered);
            Assert.Equal(new[] { (int)RecipientStatus.Delivered, (int)RecipientStatus.NotDelivered }, rows.Select(r => Convert.ToInt32(r["StatusId"])));
            // Per row in OrderId order: 000 for the delivered number and 001 for the one ending in
            // 0.
            Assert.Equal(new[] { "000", "001" }, rows.Select(r => (string)r["RemoteStatus"]));
            // ReportStep is 1 on both rows after the poll.
            Assert.Equal(new byte[] { 1, 1 }, rows.Select(r => Convert.ToByte(r["ReportStep"])));
            string line = Kept("vip", "message=VIP " + token);
            Assert.Contains("gsmno=905321110021 header=SENDER smstype=TX duration=300 onnetsimchange=false otpsim=false messageid=" + rows[0]["RemoteMsgId"], line);
            // The poll for the first recipient's id was kept as a report request that came back
            // DELIVRD.
            Assert.Contains("Report user=", Kept("vip", "id=" + rows[0]["RemoteMsgId"] + " -> DELIVRD"));
            Assert.Equal(206, Convert.ToInt32(WaitForRows(single, s => s == 206).Single()["StatusId"]));
        }

        [Fact]
        public void HizliOtpSmsIsQueuedWithTheIdTheServiceGives()
        {
            string token = Guid.NewGuid().ToString("N");
            int messageId = Send(NewUser("Telvirix-HizliOTP"), "sms", MessagePriority.VeryHigh, "OTP " + token, "905321110031");

            DataRow row = WaitForRows(messageId, s => s != 100 && s != 101).Single();
            // Status Queued, with the service's answer stored as RemoteStatus.
            Assert.Equal((int)RecipientStatus.Queued, Convert.ToInt32(row["StatusId"]));
            Assert.Equal("success,0", (string)row["RemoteStatus"]);
            string line = Kept("hizli", token);
            Assert.Contains("smsHeader=SENDER isTurktelekom=False smsType=TX isNotification=True destinationMsisdn=905321110031", line);
            // The kept line ends with the id the service gave, which must be the stored
            // RemoteMsgId.
            Assert.EndsWith("-> " + row["RemoteMsgId"], line);
        }

        [Fact]
        public void SsgSendsBulkInOneRequestAndSingleShotPerRecipient()
        {
            User user = NewUser("Telvirix-SSG");
            string token = Guid.NewGuid().ToString("N");
            int bulk = Send(user, "sms", MessagePriority.Normal, "SSG " + token, "905321110041", "905321110042");
            int single = Send(user, "sms", MessagePriority.VeryHigh, "SSG-SS " + token, "905321110043");

            DataRow[] rows = WaitForRows(bulk, s => s != 100 && s != 101);
            Assert.Equal(new[] { 200, 200 }, rows.Select(r => Convert.ToInt32(r["StatusId"])));
            // Both rows share one remote id, so the bulk went in one request.
            Assert.Equal(rows[0]["RemoteMsgId"], rows[1]["RemoteMsgId"]);
            string line = Kept("ssg", "content=SSG " + token);
            // Substring(20) skips the kept line's fixed 20-character prefix before the operation
            // name.
            Assert.StartsWith("Send1ToN ", line.Substring(20));
            Assert.Contains(" msisdnList=905321110041,905321110042", line);
            Assert.EndsWith("-> success " + rows[0]["RemoteMsgId"], line);
            DataRow one = WaitForRows(single, s => s != 100 && s != 101).Single();
            // Comparing tuples puts both values into a failure message.
            Assert.Equal(("success,SSG-SUCCESS-100", 200), ((string)one["RemoteStatus"], Convert.ToInt32(one["StatusId"])));
            line = Kept("ssg", "content=SSG-SS " + token);
            Assert.Contains(" msisdnList=905321110043", line);
            Assert.Contains(" iysSendingType=BILGILENDIRME", line);
        }

        [Fact]
        public void SsgOtpSmsIsSentSingleShot()
        {
            string token = Guid.NewGuid().ToString("N");
            int messageId = Send(NewUser("Telvirix-SSGOTP"), "sms", MessagePriority.VeryHigh, "SSGOTP " + token, "905321110051");

            DataRow row = WaitForRows(messageId, s => s != 100 && s != 101).Single();
            Assert.Equal(200, Convert.ToInt32(row["StatusId"]));
            string line = Kept("ssgotp", "content=SSGOTP " + token);
            // Single-shot OTP: one destination per request, with the sender header as
            // senderAddress.
            Assert.Contains(" destinationMsisdn=905321110051", line);
            Assert.Contains(" senderAddress=SENDER", line);
            Assert.EndsWith("-> success " + row["RemoteMsgId"], line);
        }

        /// <summary>
        /// A wrong password in a gateway's entry (the gateway built here from such an entry, as the program
        /// builds it from gateways.xml) or in the user's operator settings.
        /// </summary>
        [Fact]
        public void RejectedLoginsGiveTheStatusEachGatewayWrites()
        {
            // Entries in the form gateways.xml yields, each with a wrong password. The Pims and
            // HizliOTP keys are spelled out, while SSG and SSGOTP share Ssg.
            var wrong = new Dictionary<string, Dictionary<string, string>>
            {
                ["TelvirixPims"] = new Dictionary<string, string> { ["username"] = "smscenter", ["password"] = "wrong", ["chargingaddress"] = "905000000001", ["servicekey"] = "SMSCENTER" },
                ["TelvirixSSG"] = Ssg("http://127.0.0.1:8088/telvirix/ssg", "sms/1ton"),
                ["TelvirixSSGOTP"] = Ssg("http://127.0.0.1:8088/telvirix/ssgotp", "sms/send"),
                ["TelvirixHizliOTP"] = new Dictionary<string, string> { ["apiUsername"] = "smscenter", ["apiPassword"] = "wrong", ["tokenUrl"] = "http://127.0.0.1:8088/telvirix/hizli/token",
                    ["apiBaseUrl"] = "http://127.0.0.1:8088/telvirix/hizli/api", ["sendSmsEndpoint"] = "sms/send", ["scope"] = "generic" },
            };
            // Each gateway writes its own status for a refused login; the map pairs the two.
            var expected = new Dictionary<string, RecipientStatus>
            {
                ["TelvirixPims"] = RecipientStatus.RejectedByMobileOperator, ["TelvirixSSG"] = RecipientStatus.ServerError,
                ["TelvirixSSGOTP"] = RecipientStatus.NotDelivered, ["TelvirixHizliOTP"] = RecipientStatus.WaitSending,
            };
            foreach (var entry in wrong)
            {
                // The live gateway's type is used, so the copy runs the same driver code with the
                // wrong entry.
                Type type = MainSystem.Context.Gateway.GatewayCollection.Gateways[entry.Key].GetType();
                // The copy gets its own CancellationTokenSource, not the one the running gateways
                // share.
                var gateway = (GatewayBase)Activator.CreateInstance(type, entry.Key, entry.Value, new CancellationTokenSource());
                // Saved from the system admin user; the job is built and run by hand below.
                var message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "sms") { FromName = "SENDER", Text = "rejected" };
                message.AddRecipient("905321110061");
                int messageId = Messages.SaveMessage(message);
                var job = new ActiveJob { MessageId = messageId, GatewayName = entry.Key };
                // GetRecipients returns batches; Single takes the only one, which holds the one
                // recipient.
                List<Recipient> recipients = Messages.GetRecipients(job, Messages.GetMessage(messageId), 100, 101, 10, 10).Single().ToList();

                // One job item pairs the message with its recipient list. The status is read right
                // after DoSSJob returns, with no wait.
                gateway.DoSSJob(new ActiveSSJob { GatewayName = entry.Key, ItemList = new List<ActiveSSJobItem> { new ActiveSSJobItem { Messg = Messages.GetMessage(messageId), RecpList = recipients } } });

                // The key sits in both tuples, so the assertion output names the gateway that
                // differs.
                Assert.Equal(((int)expected[entry.Key], entry.Key), (Convert.ToInt32(Rows(messageId).Single()["StatusId"]), entry.Key));
            }

            // the operator account of the user: the MMS login fails, the VIP send is refused
            User user = NewUser("Http-TelvirixCorp", "wrong");
            var mms = new Message(user.UserId, "mms") { MessageCategory = MessageCategory.Active, Priority = MessagePriority.VeryHigh, FromName = "SENDER", Subject = "rejected" };
            mms.AddRecipient("905321110071");
            // For the MMS login that fails, the test expects status 207 with the text "Invalid MMS
            // Account".
            DataRow mmsRow = WaitForRows(Messages.SaveMessage(mms), s => s != 100 && s != 101).Single();
            Assert.Equal((207, "Invalid MMS Account"), (Convert.ToInt32(mmsRow["StatusId"]), (string)mmsRow["RemoteStatus"]));
            // For the VIP send with the wrong operator password, it expects 205 with the service's
            // message.
            DataRow vipRow = WaitForRows(Send(NewUser("Telvirix-VIP", "wrong"), "sms", MessagePriority.Normal, "rejected", "905321110081"), s => s != 100 && s != 101).Single();
            Assert.Equal((205, "Invalid user code or password"), (Convert.ToInt32(vipRow["StatusId"]), (string)vipRow["RemoteStatus"]));
        }

        /// <summary>
        /// The same wrong login for both SSG variants; only the base URI and the send endpoint
        /// differ.
        /// </summary>
        private static Dictionary<string, string> Ssg(string baseUri, string endpoint)
        {
            return new Dictionary<string, string> { ["username"] = "smscenter", ["password"] = "wrong", ["smsBaseURI"] = baseUri, ["reportBaseURI"] = baseUri,
                ["sms1ToNEndpoint"] = endpoint, ["smsNToNEndpoint"] = endpoint, ["reportEndpoint"] = "report" };
        }

        /// <summary>A user of the seed reseller in the gateway group, with an operator account (SMS and MMS) whose password is given.</summary>
        private static User NewUser(string group, string password = null)
        {
            // "tv", the UTC time as HHmmss and six random digits, e.g. tv091530482913. The same
            // value is also used as the operator MSISDN.
            string name = "tv" + DateTime.UtcNow.ToString("HHmmss") + random.Next(100000, 999999);
            User user = MainSystem.Context.Users.CreateUser(name, "secret1", 3501);
            user.Name = "Ada"; user.Surname = "Lovelace"; user.Email = name + "@example.com"; user.Telephone = "5321234567"; user.UserGroup = "F";
            int userId = MainSystem.Context.Users.AddUser(user);
            UserSettingsProvider settings = MainSystem.Context.Users.SettingsProvider;
            UserSettings config = MainSystem.Context.Users.GetUser(userId).Settings;
            config.ConfigRouteGatewayGroup = group;
            // Each settings update must touch exactly one row.
            Assert.Equal(1, settings.UpdateConfigSettings(config));
            // With no password given, the variant id equals the MSISDN, both being the generated
            // name.
            Assert.Equal(1, settings.UpdateTcellSMS(new UserSettingsTcell { UserId = userId, SMS_IsActive = true, SMS_MSISDN = name, SMS_VariantId = password ?? name }));
            Assert.Equal(1, settings.UpdateTcellMMS(new UserSettingsTcell { UserId = userId, MMS_IsActive = true, MMS_Msisdn = name, MMS_VariantId = password ?? name }));
            // Reloaded, so the user returned carries the settings just written.
            return MainSystem.Context.Users.GetUser(userId);
        }

        private static int Send(User user, string type, MessagePriority priority, string text, params string[] addresses)
        {
            var message = new Message(user.UserId, type) { MessageCategory = MessageCategory.Active, Priority = priority, FromName = "SENDER", Text = text };
            foreach (string address in addresses) message.AddRecipient(address);
            return Messages.SaveMessage(message);
        }

        private static DataTable Db(string sql, int messageId)
        {
            return MainSystem.Context.Databases.System.ExecuteDataTable(sql, CommandType.Text, new SqlParameter("@MessageId", messageId));
        }

        private static DataRow[] Rows(int messageId)
        {
            return Db("SELECT StatusId, RemoteMsgId, RemoteStatus, ReportStep FROM MessageRecipients WHERE MessageId=@MessageId ORDER BY OrderId", messageId).Rows.Cast<DataRow>().ToArray();
        }

        private static DataRow[] WaitForRows(int messageId, Func<int, bool> done)
        {
            // Polls until every row passes done. If Wait.For gives up with null, the rows as they
            // are now are returned, and the caller's asserts report them.
            return Wait.For(() =>
            {
                DataRow[] rows = Rows(messageId);
                // With no rows, All is true, so an empty array is returned at once.
                return rows.All(r => done(Convert.ToInt32(r["StatusId"]))) ? rows : null;
            }) ?? Rows(messageId);
        }

        /// <summary>The stand-in's kept line that holds the text.</summary>
        private static string Kept(string service, string text)
        {
            string file = Path.Combine(stubs, service + ".log");
            // Waits for the first line holding the text. On timeout it returns an empty string, so
            // the caller's Contains asserts fail and show what was expected.
            return Wait.For(() => File.Exists(file) ? File.ReadLines(file).FirstOrDefault(l => l.Contains(text)) : null) ?? "";
        }
    }
}
