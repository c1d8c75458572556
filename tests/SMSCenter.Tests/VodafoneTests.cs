/*
 * Integration tests that give a new user a named gateway group, save messages through the
 * gateway's message store, then poll MessageRecipients until every recipient reaches an expected
 * status and check the request text logged under the stubs directory. Each test runs the same
 * steps: NewUser, Send, Recipients, then Kept. A fresh GUID token goes into every message text, so
 * Kept can find this run's line in log files that other runs also append to.
 */
extern alias app;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using SMSCenter.Gateway.Messages;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// The Vodafone gateways and the Turkcell MMS gateway, each reached by a user of its own gateway group
    /// (db/51_vodafone_turkcell.sql), through the stand-ins in stubs/Services (VodafoneServer, Mm7Server).
    /// </summary>
    [Collection("system")]
    public class VodafoneTests
    {
        /// <summary>
        /// Log directory read by Kept, which is TMPDIR (or /tmp when that variable is unset) joined
        /// with smscenter-stubs.
        /// </summary>
        private static readonly string stubs = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "smscenter-stubs");

        /// <summary>
        /// The fixture parameter ties every test to the shared "system" collection; nothing from it
        /// is stored.
        /// </summary>
        public VodafoneTests(SystemFixture system) { }

        private static User NewUser(string gatewayGroup)
        {
            UserProvider users = MainSystem.Context.Users;
            // The prefix plus the first 12 hex digits of a GUID gives a 14-character name that
            // differs per call, so tests never reuse a user.
            User user = users.CreateUser("vf" + Guid.NewGuid().ToString("N").Substring(0, 12), "secret1", 3501);
            user.Name = "Ada"; user.Surname = "Lovelace"; user.Email = user.UserName + "@example.com"; user.UserGroup = "F";
            // AddUser returns the new id, and it must be set before the settings can be looked up
            // by it.
            user.UserId = users.AddUser(user);
            UserSettings settings = users.SettingsProvider.GetUserSettings(user.UserId);
            settings.ConfigRouteGatewayGroup = gatewayGroup;
            // Exactly one updated row is expected; otherwise the test fails here instead of later,
            // when routing would silently use another gateway.
            Assert.Equal(1, users.SettingsProvider.UpdateConfigSettings(settings));
            // Returns the user read back by id rather than the local object that was built above.
            return users.GetUser(user.UserId);
        }

        private static int Send(User user, string type, string from, string text, params string[] addresses)
        {
            Message message = new Message(user, type) { MessageCategory = MessageCategory.Active, FromName = from, Text = text };
            // The 24-hour window is what the HTTP test expects to see as validationDuration 24h in
            // the SOAP body.
            message.ExpireDate = message.SendDate.AddHours(24);
            // The MMS test looks for this Subject header in the submitted MM7 log line.
            message.Header["Subject"] = "Subject " + text;
            foreach (string address in addresses) message.AddRecipient(address);
            // The returned message id is what Recipients queries by.
            return MainSystem.Context.Gateway.Messages.SaveMessage(message);
        }

        /// <summary>StatusId, RemoteMsgId and RemoteStatus of each recipient part, once every one passes done.</summary>
        private static DataRow[] Recipients(int messageId, params int[] done)
        {
            DataRow[] rows = null;
            // Up to 80 reads, 500 ms apart, allow about 40 seconds; if the statuses never settle,
            // the last rows are still returned, so the caller's assertion shows the actual values.
            for (int i = 0; i < 80; i++)
            {
                // Ordering by OrderId keeps the rows in the order the addresses were passed to
                // Send, which the array comparisons rely on.
                rows = MainSystem.Context.Databases.System.ExecuteDataTable("SELECT StatusId, RemoteMsgId, RemoteStatus FROM MessageRecipients WHERE MessageId=@MessageId ORDER BY OrderId",
                    CommandType.Text, new SqlParameter("@MessageId", messageId)).Rows.Cast<DataRow>().ToArray();
                // All is true for an empty result, so a read that finds no rows also ends the
                // loop.
                if (rows.All(r => done.Contains(Convert.ToInt32(r["StatusId"])))) break;
                Thread.Sleep(500);
            }
            return rows;
        }

        private static int Status(DataRow row) { return Convert.ToInt32(row["StatusId"]); }

        private static string Kept(string file, string token)
        {
            string path = Path.Combine(stubs, file);
            // Takes the last matching line, or null when the file does not exist or no line holds
            // the token.
            return File.Exists(path) ? File.ReadLines(path).LastOrDefault(l => l.Contains(token)) : null;
        }

        [Fact]
        public void VodafoneFormPostDeliversAndAReplyOtherThan00Expires()
        {
            User user = NewUser("Http-Vodafone");
            string token = Guid.NewGuid().ToString("N");
            int sent = Send(user, "sms", "SMSCENTER", "form " + token, "905441234561");
            // An empty originator is the case the reply in this test refuses; the reply text then
            // ends up in RemoteMsgId.
            int refused = Send(user, "sms", "", "refused " + token, "905441234562");

            DataRow ok = Recipients(sent, (int)RecipientStatus.Delivered).Single();
            Assert.Equal((int)RecipientStatus.Delivered, Status(ok));
            DataRow no = Recipients(refused, (int)RecipientStatus.ExpiredOnRemote).Single();
            Assert.Equal(((int)RecipientStatus.ExpiredOnRemote, "@04 ORIGINATOR REQUIRED"), (Status(no), (string)no["RemoteMsgId"]));
            string post = Kept("vodafone/form.log", "form " + token);
            // The logged form body lists the parameters in this order, with the account,
            // destination, text and originator.
            Assert.Contains("action=sendText&username=smscenter&password=smscenter&destination=905441234561&text=form " + token + "&originator=SMSCENTER&contentId=1", post);
            // The logged reply ends with a tab, 00, a space and a 15-digit number.
            Assert.Matches("\t00 [0-9]{15}$", post);
        }

        [Fact]
        public void VodafoneHttpSendsMsisdnAndTcknJobsAndItsPollWritesTheDeliveryStates()
        {
            User user = NewUser("Http-VodafoneHTTP");
            // The SMS variant set here is expected back as companyId in the send request.
            MainSystem.Context.Users.SettingsProvider.UpdateTcellSMS(new UserSettingsTcell { UserId = user.UserId, SMS_IsActive = true, SMS_VariantId = "3340" });
            string token = Guid.NewGuid().ToString("N");
            int msisdn = Send(user, "sms", "SMSCENTER", "bulk " + token, "905441234561", "905441234560");
            int tckn = Send(user, "vodafonetckimliksms", "SMSCENTER", "tckn " + token, "12345678901");
            int refused = Send(user, "sms", "", "refused " + token, "905441234563");

            // The poll (every ReportUpdaterSecond) writes what the stand-in reports for the job: ending in 0 is not delivered.
            DataRow[] reported = Recipients(msisdn, (int)RecipientStatus.Delivered, (int)RecipientStatus.Blacklisted);
            Assert.Equal(new[] { (int)RecipientStatus.Delivered, (int)RecipientStatus.Blacklisted }, reported.Select(Status));
            Assert.Equal(new[] { "OK", "UNREACHABLE" }, reported.Select(r => (string)r["RemoteStatus"]));
            string job = (string)reported[0]["RemoteMsgId"];
            // Both recipients of one send share a single positive job id.
            Assert.True(long.Parse(job) > 0 && job == (string)reported[1]["RemoteMsgId"]);
            string send = Kept("vodafone/soap.log", "bulk " + token);
            Assert.Contains("/vodafone/bulk\tsendSmsDelivery\tsmscenter\t", send);
            Assert.Contains("<originator>SMSCENTER</originator><companyId>3340</companyId><sendVia>MSISDN</sendVia><iysMessageType>BILGILENDIRME</iysMessageType><broadcastMessage>bulk " + token
                + "</broadcastMessage><validationDuration>24h</validationDuration><receiverList><receiver><msisdn>905441234561</msisdn></receiver><receiver><msisdn>905441234560</msisdn></receiver></receiverList>", send);

            // A TCKN job waits a day for its report; once due, the TCKN query's success count decides.
            DataRow waiting = Recipients(tckn, (int)RecipientStatus.WaitingResponse).Single();
            Assert.Equal((int)RecipientStatus.WaitingResponse, Status(waiting));
            string tcknSend = Kept("vodafone/soap.log", "tckn " + token);
            Assert.Contains("/vodafone/tckn\tsendSmsDelivery\tsmscenter-tckn\t", tcknSend);
            Assert.Contains("<sendVia>TCKN</sendVia>", tcknSend);
            Assert.Contains("<receiver><tckn>12345678901</tckn></receiver>", tcknSend);
            // Moving RequestReportDate a minute into the past makes the report due now, so the
            // poll runs the TCKN query without a day's wait.
            MainSystem.Context.Databases.System.ExecuteNonQuery("UPDATE MessageRecipients SET RequestReportDate=@Date WHERE MessageId=@MessageId", CommandType.Text,
                new SqlParameter("@Date", DateTime.UtcNow.AddMinutes(-1)), new SqlParameter("@MessageId", tckn));
            DataRow delivered = Recipients(tckn, (int)RecipientStatus.Success).Single();
            // The success count string is stored as RemoteStatus alongside the Success state.
            Assert.Equal(((int)RecipientStatus.Success, "Basarili:1 / Basarisiz:0"), (Status(delivered), (string)delivered["RemoteStatus"]));

            DataRow no = Recipients(refused, (int)RecipientStatus.NotSend).Single();
            // A refused send leaves NotSend, with the error text and its code kept in
            // RemoteStatus.
            Assert.Equal(((int)RecipientStatus.NotSend, "originator is required INVALID_PARAMETER"), (Status(no), (string)no["RemoteStatus"]));
        }

        [Fact]
        public void VodafoneSoap12SendIsEnrouteWithTheJobIdAndARefusalIsRejected()
        {
            User user = NewUser("Soap-VodafoneVFTR");
            string token = Guid.NewGuid().ToString("N");
            int sent = Send(user, "sms", "SMSCENTER", "vftr " + token, "905441234561", "905441234562");
            int refused = Send(user, "sms", "", "refused " + token, "905441234563");

            // Unlike the HTTP group, this group stops at Enroute after sending; no delivery state
            // is awaited.
            DataRow[] ok = Recipients(sent, (int)RecipientStatus.Enroute);
            Assert.Equal(new[] { (int)RecipientStatus.Enroute, (int)RecipientStatus.Enroute }, ok.Select(Status));
            string send = Kept("vodafone/soap.log", "vftr " + token);
            Assert.Contains("/vodafone/vftr\tsendSmsDelivery\tsmscenter\t", send);
            // The job id stored as RemoteMsgId is the one sent in smsJobId.
            Assert.Contains("<smsJobId>" + (string)ok[0]["RemoteMsgId"] + "</smsJobId>", send);
            // Spaces are removed because the logged SOAP 1.2 body may contain whitespace between
            // elements.
            Assert.Contains("<companyId>3340</companyId><originator>SMSCENTER</originator><sendVia>MSISDN</sendVia>", send.Replace(" ", ""));
            Assert.Contains("<receiver><msisdn>905441234562</msisdn></receiver>", send.Replace(" ", ""));
            DataRow no = Recipients(refused, (int)RecipientStatus.Rejected).Single();
            // A refusal here is Rejected, with only the error code in RemoteStatus.
            Assert.Equal(((int)RecipientStatus.Rejected, "INVALID_PARAMETER"), (Status(no), (string)no["RemoteStatus"]));
        }

        [Fact]
        public void TurkcellMmsGoesAsAnMm7MultipartAndAMissingServiceIdRejectsTheBatch()
        {
            User user = NewUser("Mm7-Turkcell");
            // Only the first user gets MMS settings; the second user shares the gateway group but
            // has no service id.
            MainSystem.Context.Users.SettingsProvider.UpdateTcellMMS(new UserSettingsTcell { UserId = user.UserId, MMS_IsActive = true, MMS_VariantId = "MMS-42" });
            User noService = NewUser("Mm7-Turkcell");
            string token = Guid.NewGuid().ToString("N");
            int sent = Send(user, "mms", "SMSCENTER", "mms " + token, "905321234561", "905321234562");
            int refused = Send(noService, "mms", "SMSCENTER", "refused " + token, "905321234563");

            DataRow[] ok = Recipients(sent, (int)RecipientStatus.Outgoing);
            Assert.Equal(new[] { (int)RecipientStatus.Outgoing, (int)RecipientStatus.Outgoing }, ok.Select(Status));
            // The last dash-separated part of each RemoteMsgId is the recipient number without its
            // leading 90, so 905321234561 gives 5321234561.
            Assert.Equal(new[] { "5321234561", "5321234562" }, ok.Select(r => ((string)r["RemoteMsgId"]).Split('-').Last()));
            string request = Kept("mm7/submitted.log", "mms " + token);
            // The log line holds the originator, service id, subject, the comma-joined recipients
            // and the first part's content type.
            Assert.Contains("\tSMSCENTER\tMMS-42\tSubject mms " + token + "\t905321234561,905321234562\ttext/xml; charset=utf-8: ", request);
            // Tabs and spaces are stripped before matching the VASPID and VASID elements.
            Assert.Contains("<VASPID>smscenter:smscenter</VASPID><VASID>SMSCENTER:1:1</VASID>", request.Replace("\t", "").Replace(" ", ""));
            // The text part comes last in the multipart, followed by a tab-separated 1000.
            Assert.EndsWith(" | text/plain; charset=utf-8: mms " + token + "\t1000", request);

            DataRow no = Recipients(refused, (int)RecipientStatus.NotDelivered).Single();
            // The whole batch without a service id becomes NotDelivered, with -1 as RemoteMsgId
            // and the coded error text as RemoteStatus.
            Assert.Equal(((int)RecipientStatus.NotDelivered, "-1", "2601: Missing parameter: ServiceId"), (Status(no), (string)no["RemoteMsgId"], (string)no["RemoteStatus"]));
        }
    }
}
