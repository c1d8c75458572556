/*
 * Sends SMS messages from fresh users routed to the SmppTransmitter group, then follows them
 * through MessageRecipients statuses, the SmppLog and SmppConnectionLog tables, and the text log
 * of the smppFile appender. The SMSC stub is steered over HTTP (hold, down, up) to test unanswered
 * submits and a lost connection. One test swaps a gateway in the live GatewayCollection for a copy
 * with a wrong password and restores it in finally. The sql helper names its parameters by
 * position: @Id first, then @R1, @R2 and so on.
 */
extern alias app;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using log4net.Appender;
using SMSCenter.Gateway.Gateways;
using SMSCenter.Gateway.Gateways.Internals;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// The SMPP gateway SmppTx (transmitter bind + receiver bind, asynchronous submits), reached by the users of
    /// the gateway group SmppTransmitter, and Smpp with a refused bind, against the SMSC stand-in that test.sh starts
    /// (controlled through http://127.0.0.1:8088/smpp/{hold,down,up}).
    /// </summary>
    [Collection("system")]
    public class SmppTests
    {
        public SmppTests(SystemFixture system) { }

        [Fact]
        public void TransmitterGatewaySubmitsAsynchronouslyAndTakesReceiptsOnItsReceiverBind()
        {
            // 150 letters, a space and a 32-character GUID make 183 characters. This is more than
            // one SMS holds, so the test expects two recipient rows for one number.
            string text = new string('a', 150) + " " + Guid.NewGuid().ToString("N");
            int messageId = send(text);

            // Both parts must end Delivered, which needs the receipts that come in on the receiver
            // bind.
            Assert.Equal(new[] { (int)RecipientStatus.Delivered, (int)RecipientStatus.Delivered },
                Wait.ForStatuses(messageId, s => s == (int)RecipientStatus.Delivered));
            string[] remoteIds = sql("SELECT RemoteMsgId FROM MessageRecipients WHERE MessageId=@Id ORDER BY OrderId", messageId)
                .Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
            Assert.All(remoteIds, id => Assert.StartsWith("MSG", id));
            // Each part got its own remote id from the SMSC.
            Assert.Equal(2, remoteIds.Distinct().Count());

            // the PDUs in the DB log: two async submits of the message, the answers and receipts by remote id
            string[] rows = Wait.For(() =>
            {
                // Rows are matched either by MessageId or by the parts' remote ids. The submits
                // are logged with RemoteMsgId -1, while responses and receipts carry the id, so
                // both conditions are needed. Wait.For retries until exactly six rows are found.
                string[] found = sql("SELECT CONCAT(Operation, ' ', RemoteMsgId) FROM SmppLog WHERE Gateway='SmppTx' AND (MessageId=@Id OR RemoteMsgId IN (@R1, @R2)) ORDER BY Operation, RemoteMsgId",
                    messageId, remoteIds[0], remoteIds[1]).Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
                return found.Length == 6 ? found : null;
            });
            // Ordinal sorting fixes the order: "StatusReport" comes before "Submit", and
            // "SubmitMessage" before "SubmitResponse".
            Assert.Equal(new[] { "StatusReportReceived " + remoteIds[0], "StatusReportReceived " + remoteIds[1], "SubmitMessageAsynchron -1", "SubmitMessageAsynchron -1",
                "SubmitResponseAsyncReceived " + remoteIds[0], "SubmitResponseAsyncReceived " + remoteIds[1] }, rows.OrderBy(r => r, StringComparer.Ordinal));

            // and in the text log
            string log = textLog();
            Assert.Contains("ASynchMessageSubmitted Message Id : " + messageId, log);
            Assert.Contains("SubmitResponseAsync MessageID: " + remoteIds[1], log);
            // The id followed by a newline, so it must end a line.
            Assert.Contains("MessageID: " + remoteIds[1] + "\n", log);
            Assert.Contains("SmppClient bound. Bind result : system is SMSCSTUB", log);
        }

        [Fact]
        public void ReceiptForANumberTheSmscCannotReachMarksItNotDelivered()
        {
            // A number other than send's default; the SMSC's receipt for it has to leave the
            // recipient NotDelivered.
            int messageId = send("undelivered " + Guid.NewGuid().ToString("N"), "905321234570");

            Assert.Equal(new[] { (int)RecipientStatus.NotDelivered }, Wait.ForStatuses(messageId, s => s == (int)RecipientStatus.NotDelivered));
        }

        [Fact]
        public void GatewayWhoseBindIsRefusedLogsTheBindStatusAndLeavesItsRecipientsWaiting()
        {
            // the Smpp gateway's own settings with a password that is not its system_id, in its place while the test runs
            GatewayCollection collection = MainSystem.Context.Gateway.GatewayCollection;
            GatewayBase smpp = collection.Gateways["Smpp"];
            // Reads the Smpp gateway's child elements in gateways.xml as a name-to-text map, the
            // form of config the SmppGateway constructor takes.
            Dictionary<string, string> config = XDocument.Load(Path.Combine(MainSystem.Context.Paths.Config, "gateways.xml")).Root.Elements("gateway")
                .Single(g => (string)g.Attribute("name") == "Smpp").Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            config["password"] = "not-smscenter";
            SmppGateway refused = new SmppGateway("Smpp", config, collection.FThreadCancelationTokenSource);
            // The log's length before Start, so only text written after it is searched.
            int logged = textLog().Length;
            refused.Start();
            // The copy is started before it takes the original's place. The finally block puts the
            // original back and stops the copy, even when an assertion fails.
            collection.Gateways["Smpp"] = refused;
            try
            {
                Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "sms");
                message.MessageCategory = MessageCategory.Active;
                message.FromName = "SMSCENTER";
                message.Text = "refused " + Guid.NewGuid().ToString("N");
                message.AddRecipient("905321234572");
                int messageId = MainSystem.Context.Gateway.Messages.SaveMessage(message);

                string line = "Bad status returned during Bind : BindTransceiverResp with status ESME_RINVPASWD";
                Assert.NotNull(Wait.For(() => textLog().Substring(logged).Contains(line) ? line : null));
                // Once the bind failure is logged, the recipient must still be Wait.
                Assert.Equal(new[] { (int)RecipientStatus.Wait }, Wait.StatusesOf(messageId));
            }
            finally
            {
                collection.Gateways["Smpp"] = smpp;
                refused.Stop();
            }
        }

        [Fact]
        public void DroppedConnectionMarksThePendingSubmitsAndSendingResumesWhenTheSmscIsBack()
        {
            // Lower bound on OpenDate for the receiver-bind check in finally.
            DateTime start = DateTime.UtcNow;
            try
            {
                // hold leaves submits unanswered, so the recipient stays OnAsychRemote.
                smsc("hold");
                int pending = send("held " + Guid.NewGuid().ToString("N"));
                Assert.Equal(new[] { (int)RecipientStatus.OnAsychRemote }, Wait.ForStatuses(pending, s => s == (int)RecipientStatus.OnAsychRemote));

                // Dropping the connection turns the unanswered submit into UnknownAsynchOnRemote.
                smsc("down");
                Assert.Equal(new[] { (int)RecipientStatus.UnknownAsynchOnRemote }, Wait.ForStatuses(pending, s => s == (int)RecipientStatus.UnknownAsynchOnRemote));

                int later = send("later " + Guid.NewGuid().ToString("N"));
                // A message saved while the SMSC is down must still be Wait after three seconds.
                Thread.Sleep(3000);
                Assert.Equal(new[] { (int)RecipientStatus.Wait }, Wait.StatusesOf(later));

                smsc("up");
                // Either status passes, since the receipt may already have arrived by the time of
                // the poll.
                int[] statuses = Wait.ForStatuses(later, s => s == (int)RecipientStatus.OnRemote || s == (int)RecipientStatus.Delivered);
                Assert.Contains(statuses.Single(), new[] { (int)RecipientStatus.OnRemote, (int)RecipientStatus.Delivered });
                Assert.StartsWith("MSG", (string)sql("SELECT RemoteMsgId FROM MessageRecipients WHERE MessageId=@Id", later).Rows[0][0]);
            }
            finally
            {
                // Setting up again here keeps later tests from running against a down SMSC, even
                // after a failed assertion.
                smsc("up");
                // the receiver bind is back too, so that later receipts find it
                Wait.For(() => sql("SELECT ConnectionId FROM SmppConnectionLog WHERE GatewayName='SmppTx' AND BindType=@Id AND OpenDate>=@R1 AND CloseDate IS NULL",
                    (byte)SMSCenter.Gateway.Gateways.Internals.SmppClient.SMPPClientInitializeType.Receiver, start).Rows.Count > 0 ? "" : null);
            }
        }

        /// <summary>An active sms from a new user of the gateway group SmppTransmitter to a Turkish mobile.</summary>
        private static int send(string text, string number = "905321234571")
        {
            UserProvider users = MainSystem.Context.Users;
            // Twelve hex characters of a GUID give each run a new user name.
            User user = users.CreateUser("smpp" + Guid.NewGuid().ToString("N").Substring(0, 12), "secret1", 3501);
            user.Name = "Smpp"; user.Surname = "Tx"; user.Email = user.UserName + "@example.com"; user.UserGroup = "F";
            user.UserId = users.AddUser(user);
            // Routes the user to the SmppTransmitter group, with rate Standard and only sms
            // allowed.
            users.SettingsProvider.UpdateConfigSettings(new UserSettings { UserId = user.UserId, ConfigRouteRate = "Standard",
                ConfigRouteGatewayGroup = "SmppTransmitter", ConfigDefaultMessagePriority = "Normal", ConfigAvailableMessageTypes = "sms" });

            Message message = new Message(user.UserId, "sms");
            message.MessageCategory = MessageCategory.Active;
            message.FromName = "SMSCENTER";
            message.Text = text;
            message.AddRecipient(number);
            return MainSystem.Context.Gateway.Messages.SaveMessage(message);
        }

        private static void smsc(string mode)
        {
            // The response body is ignored. A failing request throws and so fails the test.
            using (WebClient web = new WebClient()) web.DownloadString("http://127.0.0.1:8088/smpp/" + mode);
        }

        private static string textLog()
        {
            // Path of the file behind the appender named smppFile; Single throws unless there is
            // exactly one.
            string file = LogManager.SmppLog.Logger.Repository.GetAppenders().OfType<FileAppender>().Single(a => a.Name == "smppFile").File;
            // Opened with FileShare.ReadWrite because the appender still holds the file open for
            // writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        private static DataTable sql(string text, params object[] values)
        {
            // Names follow position: values (7, "MSGa", "MSGb") become @Id=7, @R1="MSGa" and
            // @R2="MSGb".
            return MainSystem.Context.Databases.System.ExecuteDataTable(text, CommandType.Text,
                values.Select((v, i) => new SqlParameter(i == 0 ? "@Id" : "@R" + i, v)).ToArray());
        }
    }
}
