/*
 * Runs bulk e-mail end to end against the running program and checks the results by polling two
 * databases: the remote MySQL mail database and the local mail database. Each test builds a
 * BulkMailMessage with recipients, or submits a bulk-mail DB job, and publishes it; the gateway
 * then works in the background. Wait.For is given lambdas that return null until the expected
 * state exists, so nonEmpty and the length checks turn "not there yet" into null. All messages
 * belong to the seed admin's single mail account, which MailUser creates once and reuses. That
 * account's remote id also names the remote tables queried.
 */
extern alias app;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using MySql.Data.MySqlClient;
using SMSCenter.DatabaseBlock;
using SMSCenter.DbJobCommander;
using SMSCenter.DbJobCommander.DbJobEnums;
using SMSCenter.Gateway.Messages;
using SMSCenter.Mail;
using SMSCenter.SystemClasses.Address;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    using DBJob = SMSCenter.DbJobCommander.DBJob;

    /// <summary>
    /// Bulk e-mail through the running program's mail gateway service (Context.MailGateway, gateway "Garterix"),
    /// which hands each message to the mail provider's database (the `clients` stand-in schema).
    /// </summary>
    [Collection("system")]
    public class BulkMailTests
    {
        /// <summary>
        /// Serves as the owning SMSC user of every message and of the DB job, and MailUser looks up
        /// the mail account by it.
        /// </summary>
        private const int SeedAdminId = 100000001;

        /// <summary>
        /// The fixture is unused in the body, but taking it makes xUnit supply the shared
        /// SystemFixture of the "system" collection before these tests run.
        /// </summary>
        public BulkMailTests(SystemFixture system) { }

        /// <summary>
        /// Read on every use, so each call goes through the current MainSystem.Context.
        /// </summary>
        private static BulkMailProvider Mail => MainSystem.Context.MailGateway.Mail;

        [Fact]
        public void PublishedMessageGoesToTheProviderWithItsTestAddressesAndItsRecipientsAreMarkedOnRemote()
        {
            // Ten hex characters of a fresh GUID make every address unique, so rows left in the
            // persistent databases by earlier runs cannot match.
            string token = Guid.NewGuid().ToString("N").Substring(0, 10);
            // Unlike the one-minute-past expiry in ExpiredMessageIsArchivedUnsent, this MinValue
            // expiry is expected to let the message be sent.
            BulkMailMessage message = NewMessage(DateTime.MinValue);
            message.TestAddresses = new[] { "t1." + token + "@example.com", "t2." + token + "@example.com" }.ToList();
            // Create must come before AddRecipient, which copies message.MailMessageId into each
            // recipient.
            message.Create();
            int[] recipientIds = { AddRecipient(message, "a." + token + "@example.com"), AddRecipient(message, "b." + token + "@example.com") };
            // Sending happens in the background after publishing, so everything below is observed
            // by polling.
            message.PublishDraftMail(message.MailMessageId);

            // The remote message is found by RefID, which holds the local MailMessageId.
            DataTable remote = Wait.For(() => nonEmpty(remoteMessage(message.MailMessageId)));
            Assert.NotNull(remote);
            Assert.Equal(Mail.BulkMailUser_Read(message.MailUserId).RemoteAccountId, (int)remote.Rows[0]["AccountId"]);
            Assert.Equal("sender@example.com", (string)remote.Rows[0]["MsgFrom"]);
            // The remote MessageID is the key that outboxOf uses to find this message's outbox
            // rows.
            int remoteId = (int)remote.Rows[0]["MessageID"];

            // Sent recipients are OnRemote, and the report job moves them out of the queue.
            Assert.Equal(new[] { (int)RecipientStatus.OnRemote, (int)RecipientStatus.OnRemote },
                Wait.For(() => reportStatusesOf(message.MailMessageId).Length == 2 ? reportStatusesOf(message.MailMessageId) : null));
            DataTable outbox = outboxOf(remoteId);
            // outboxOf returns rows in OutboxID order. The test addresses come first, marked ON
            // with an empty UniqueID. The real recipients follow, marked OFF and carrying their
            // local MailRecipientId as UniqueID.
            Assert.Equal(new[] { "t1." + token + "@example.com|ON|", "t2." + token + "@example.com|ON|",
                                 "a." + token + "@example.com|OFF|" + recipientIds[0], "b." + token + "@example.com|OFF|" + recipientIds[1] },
                outbox.Rows.Cast<DataRow>().Select(r => r["EMail"] + "|" + r["ThisIsATest"] + "|" + r["UniqueID"]).ToArray());

            // The local message reaches SentAndWaitReport only after the send is written back, so
            // this poll comes before the RemoteMessageId and IsTestSent checks.
            BulkMailMessage sent = Wait.For(() => { var m = Mail.BulkMailMessage_Read(message.MailMessageId); return m.MessageCategory == MessageCategory.SentAndWaitReport ? m : null; });
            Assert.NotNull(sent);
            Assert.Equal(remoteId, sent.RemoteMessageId);
            Assert.True(sent.IsTestSent);
        }

        [Fact]
        public void ExpiredMessageIsArchivedUnsent()
        {
            // The expiry is already a minute in the past when the message is published.
            BulkMailMessage message = NewMessage(DateTime.Now.AddMinutes(-1));
            message.Create();
            AddRecipient(message, "late@example.com");
            message.PublishDraftMail(message.MailMessageId);

            // Both conditions must hold in the same poll; the empty string is only a non-null
            // marker for Wait.For.
            Assert.NotNull(Wait.For(() => Mail.BulkMailMessage_Read(message.MailMessageId).MessageCategory == MessageCategory.Expired
                && reportStatusesOf(message.MailMessageId).Length == 1 ? "" : null));
            Assert.Equal(new[] { (int)RecipientStatus.Expired }, reportStatusesOf(message.MailMessageId));
            // The recipient has left the BulkMailRecipient queue, and the next line shows nothing
            // was written remotely.
            Assert.Empty(statusesOf(message.MailMessageId));
            Assert.Equal(0, remoteMessage(message.MailMessageId).Rows.Count);
        }

        [Fact]
        public void BulkEmailJobFromFileAndInputPublishesAMessageThatGoesToTheProvider()
        {
            string token = Guid.NewGuid().ToString("N").Substring(0, 10);
            // addresses[2] appears only in the spreadsheet's Mail column. addresses[0] and
            // addresses[1] are typed as input, and addresses[0] is typed twice.
            string[] addresses = { "a." + token + "@example.com", "b." + token + "@example.com", "c." + token + "@example.com" };
            string file = DbJobTests.Xlsx(new[] { "Name", "Mail" }, new[] { "Ada", addresses[2] });
            // Ensures the seed admin's mail account exists before the job runs; the returned user
            // is not needed.
            MailUser();
            DBJobProvider jobs = MainSystem.Context.DbJobCommander.DBJobProvider;
            DBJobDetail detail = new DBJobDetail
            {
                JobDetailType = EDbJobDetailType.MSG_BULKMAIL, FromName = "sender@example.com", Subject = "subject " + token,
                SendDate = DateTime.Now, ExpireDate = DateTime.Now.AddHours(1), RecipientFromInput = addresses[0] + "\r\n" + addresses[1] + "\r\n" + addresses[0],
                RecipientFromFilePath = file, RecipientFromFileMap = new AddressListRecipientImportMap { EmailMapValue = "Mail" },
                RecipientFromFileDefiner = new OleDbFileDefiner { FileFullPath = file, IsFirstRowHeader = true, TableName = "Sheet1" }
            };
            detail.Text = detail.GetJobTextFromMailParams("title", "", "", "http://127.0.0.1/mail.html");
            DBJob job = jobs.AddJobToCommanderList(new DBJob
            {
                UserId = SeedAdminId, JobType = EDbJobType.SendBulkEmail, JobStatus = EDbJobStatus.Wait, Priority = MessagePriority.Normal,
                UserIp = "127.0.0.1", UtilName = "BulkMailTests"
            }, detail);

            // Stops polling on Error as well as Completed, so a failed job ends the wait early.
            // The null-conditional lets a timed-out wait reach Assert.Equal instead of throwing.
            Assert.Equal(EDbJobStatus.Completed, Wait.For(() => { DBJob read = jobs.DBJob_Read(job.JobId); return read.JobStatus == EDbJobStatus.Completed || read.JobStatus == EDbJobStatus.Error ? read : null; })?.JobStatus);
            // The job detail's ReportMessageId links the finished job to the bulk mail message it
            // published.
            int mailMessageId = jobs.DBJobDetail_Read(job.JobId).ReportMessageId;
            DataTable remote = Wait.For(() => nonEmpty(remoteMessage(mailMessageId)));
            Assert.NotNull(remote);
            // The file's recipients come first; the repeated typed address is left out as a duplicate; all are sent after
            // the global test address.
            Assert.Equal(new[] { (int)RecipientStatus.OnRemote, (int)RecipientStatus.OnRemote, (int)RecipientStatus.OnRemote, 107 },
                Wait.For(() => reportStatusesOf(mailMessageId).Length == 4 ? reportStatusesOf(mailMessageId) : null));
            // The global test address comes first and is marked ON. Next is the file's address,
            // then the typed ones in typed order, with the second addresses[0] missing.
            Assert.Equal(new[] { MainSystem.Context.MailGateway.Variables.GlobalTestAddress + "|ON", addresses[2] + "|OFF", addresses[0] + "|OFF", addresses[1] + "|OFF" },
                outboxOf((int)remote.Rows[0]["MessageID"]).Rows.Cast<DataRow>().Select(r => r["EMail"] + "|" + r["ThisIsATest"]).ToArray());
            BulkMailMessage message = Mail.BulkMailMessage_Read(mailMessageId);
            // Four entries (three typed, one from the file) collapse to TotalRecipient 3 because
            // of the duplicate.
            Assert.Equal(new object[] { "subject " + token, "title", 3 }, new object[] { message.Subject, message.Title, message.TotalRecipient });
        }

        /// <summary>The seed admin's mail account (made on the first run: the database persists).</summary>
        private static BulkMailUser MailUser()
        {
            // Zero is treated as "no account yet"; after the first run the persisted account is
            // reused.
            int id = Mail.GetBulkMailUserId(SeedAdminId);
            if (id == 0)
            {
                // RemoteAccountId 1395 matches the table prefix that remoteMessage and outboxOf
                // query.
                id = Mail.BulkMailUser_Create(new BulkMailUser { SmscUserId = SeedAdminId, RemoteAccountId = 1395, AccountName = "admin",
                    MailGatewayName = "Garterix", IsActive = true }).MailUserId;
            }
            return Mail.BulkMailUser_Read(id);
        }

        private static BulkMailMessage NewMessage(DateTime expireDate)
        {
            BulkMailUser user = MailUser();
            return new BulkMailMessage
            {
                MailUserId = user.MailUserId, SmscUserId = SeedAdminId, Title = "title", Subject = "subject",
                SenderAddress = "sender@example.com", MailLink = "http://127.0.0.1/mail.html", GatewayName = user.MailGatewayName,
                Priority = MessagePriority.Normal, SendDate = DateTime.Now, ExpireDate = expireDate, MessageCategory = MessageCategory.Draft
            };
        }

        private static int AddRecipient(BulkMailMessage message, string email)
        {
            // The recipient starts in Wait and copies the message's owner ids.
            var recipient = new BulkMailRecipient { MailMessageId = message.MailMessageId, MailUserId = message.MailUserId,
                SmscUserId = message.SmscUserId, StatusId = (int)RecipientStatus.Wait, Email = email };
            recipient.Create();
            return recipient.MailRecipientId;
        }

        private static DataTable remoteMessage(int mailMessageId)
        {
            // The local id is passed as text to match RefID.
            return MainSystem.Context.Databases.GarterixMail.ExecuteDataTable(
                "SELECT MessageID, AccountId, MsgFrom FROM clients.1395_messages WHERE RefID = @RefId", CommandType.Text,
                new[] { new MySqlParameter("@RefId", mailMessageId.ToString()) });
        }

        private static DataTable outboxOf(int remoteId)
        {
            return MainSystem.Context.Databases.GarterixMail.ExecuteDataTable(
                "SELECT EMail, ThisIsATest, UniqueID FROM clients.1395_outbox WHERE MessageID = @MessageId ORDER BY OutboxID",
                CommandType.Text, new[] { new MySqlParameter("@MessageId", remoteId) });
        }

        /// <summary>Statuses of the message's queued recipients (or, from BulkMailRecipientReport, of its finished ones).</summary>
        private static int[] statusesOf(int mailMessageId, string table = "BulkMailRecipient")
        {
            // Ordering by MailRecipientId returns statuses in insertion order, which the array
            // assertions rely on.
            return MainSystem.Context.Databases.Mail.ExecuteDataTable(
                "SELECT StatusId FROM " + table + " WHERE MailMessageId = @MailMessageId ORDER BY MailRecipientId", CommandType.Text,
                new SqlParameter("@MailMessageId", mailMessageId)).Rows.Cast<DataRow>().Select(r => (int)r["StatusId"]).ToArray();
        }

        /// <summary>
        /// BulkMailRecipientReport holds recipients after they leave the BulkMailRecipient queue,
        /// so it is where final statuses appear.
        /// </summary>
        private static int[] reportStatusesOf(int mailMessageId) => statusesOf(mailMessageId, "BulkMailRecipientReport");

        /// <summary>
        /// Returns null for an empty table, so Wait.For keeps polling.
        /// </summary>
        private static DataTable nonEmpty(DataTable table) => table.Rows.Count > 0 ? table : null;
    }
}
