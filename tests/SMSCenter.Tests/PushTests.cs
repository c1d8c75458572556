/*
 * Drives address-list changes through the running program's AddressListManager and checks what the
 * push loop did, in two places: the pushed flags in the AddressBook database and the log the stub
 * service on port 8088 writes. Every test creates fresh users whose AddressBookServiceUrl points
 * either at the REST path or at a service.asmx path. This means each user's changes are aimed at
 * one kind of service only. Received polls the shared log for a line naming a call and a
 * ListRecipientId. Pushed reads a row's pushed flag. The tests wait on one or the other rather
 * than on a fixed delay.
 */
extern alias app;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using SMSCenter.SystemClasses.Address;
using SMSCenter.Users;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>The program's push loop (PushAddressListUpdates, switched on in gatewayVariables.xml) sending address-list
    /// changes made through MainSystem.Context.AddressListManager to each user's AddressBookServiceUrl: the customer
    /// stand-in under http://127.0.0.1:8088/addressbook/ keeps each call as a line of addressbook/received.log. A new recipient's push (SOAP and REST) is tested in
    /// AddressListTests.</summary>
    [Collection("system")]
    public class PushTests
    {
        /// <summary>
        /// A service URL that does not end in service.asmx; the first test expects calls to it to
        /// appear in the log as REST posts.
        /// </summary>
        private const string Rest = "http://127.0.0.1:8088/addressbook/rest";
        private static readonly Random random = new Random();
        /// <summary>
        /// The log is shared by every test and never cleared here, so lookups match on the
        /// recipient's id, not on where a line sits in the file.
        /// </summary>
        private static readonly string received = Path.Combine(Path.GetTempPath(), "smscenter-stubs", "addressbook", "received.log");

        public PushTests(SystemFixture system) { }

        private static AddressListManager Lists => MainSystem.Context.AddressListManager;

        private static int NewUser(string serviceUrl)
        {
            // The user name is "pu", the UTC time as HHmmss and a six-digit random number, e.g.
            // pu143005123456, which keeps names apart between runs against the same database.
            User user = MainSystem.Context.Users.CreateUser("pu" + DateTime.UtcNow.ToString("HHmmss") + random.Next(100000, 999999), "secret1", 3501);
            user.Name = "Push"; user.Surname = "Test"; user.Email = user.UserName + "@example.com"; user.UserGroup = "F";
            int userId = MainSystem.Context.Users.AddUser(user);
            // Serve only updates an existing UserSettings row, so it has to run after AddUser has
            // produced the id.
            Serve(userId, serviceUrl);
            return userId;
        }

        /// <summary>
        /// An empty URL is what the last test writes to take its users off the push.
        /// </summary>
        private static void Serve(int userId, string serviceUrl)
            => Sql("UPDATE smscenter.UserSettings SET AddressBookServiceUrl=@url WHERE UserId=@u", "@url", serviceUrl, "@u", userId);

        private static AddressListRecipient NewRecipient(int userId, string listName)
        {
            // Each recipient gets a new list of its own, so the list name can be checked in the
            // pushed payload.
            int listId = Lists.AddressList_Create(new AddressList { UserId = userId, ListName = listName }).ListId;
            return Lists.AddressListRecipient_Create(new AddressListRecipient
            {
                UserId = userId, Name = "Zeynep", Surname = "Kaya", MobilePhone = "0532" + random.Next(1000000, 9999999),
                Email = "zeynep" + random.Next() + "@example.com", IsActiveSms = true
            }, listId);
        }

        private static DataTable Sql(string sql, params object[] namesAndValues)
        {
            SqlParameter[] parameters = new SqlParameter[namesAndValues.Length / 2];
            for (int i = 0; i < parameters.Length; i++)
                parameters[i] = new SqlParameter((string)namesAndValues[2 * i], namesAndValues[2 * i + 1]);
            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable(sql, CommandType.Text, parameters);
        }

        /// <summary>
        /// MIN over all of the recipient's rows is 1 only when every row has the flag set. With no
        /// rows it is NULL, so the result is false.
        /// </summary>
        private static bool Pushed(string table, string column, int listRecipientId)
            => Sql("SELECT MIN(" + column + ") FROM " + table + " WHERE ListRecipientId=@id", "@id", listRecipientId).Rows[0][0] is object v
               && v != DBNull.Value && Convert.ToInt32(v) == 1;

        /// <summary>
        /// Polls for up to 20 seconds for the first line holding " Call {" and the quoted id, e.g.
        /// " SmsPermChange {" with "ListRecipientId":"42". The Assert fails the test if no such
        /// line appears.
        /// </summary>
        private static string Received(string call, int listRecipientId)
        {
            string line = null;
            SpinWait.SpinUntil(() => (line = File.Exists(received) ? File.ReadAllLines(received)
                .FirstOrDefault(l => l.Contains(" " + call + " {") && l.Contains("\"ListRecipientId\":\"" + listRecipientId + "\"")) : null) != null, 20000);
            Assert.NotNull(line);
            return line;
        }

        [Fact]
        public void ChannelChangesArePostedOverRestAndOnlyMarkedForAnAsmxService()
        {
            AddressListRecipient rest = NewRecipient(NewUser(Rest), "Rest");
            AddressListRecipient soap = NewRecipient(NewUser("http://127.0.0.1:8088/addressbook/service.asmx"), "Soap");
            foreach (AddressListRecipient r in new[] { soap, rest })
                Lists.AddressListRecipient_UpdateIsActiveAddress(r.ListRecipientId, false, true, false, false, false, false, true);

            Assert.Contains("\"IsActiveSms\":\"false\"", Received("SmsPermChange", rest.ListRecipientId));
            string mail = Received("EmailPermChange", rest.ListRecipientId);
            Assert.Contains("\"IsActiveMail\":\"true\"", mail);
            Assert.Contains("\"ListName\":\"Rest\"", mail);
            Assert.Contains("\"IsActiveCallCenter\":\"true\"", Received("CallcenterPermChange", rest.ListRecipientId));
            foreach (string table in new[] { "SMSChannelChangesForPush", "EmailChannelChangesForPush", "CallCenterChannelChangesForPush" })
            {
                // For the REST recipient, the flag has to reach 1, which happens once the post has
                // been sent.
                Assert.True(SpinWait.SpinUntil(() => Pushed("AddressListRecipient_" + table, "ChangeIsPushed", rest.ListRecipientId), 10000), table);
                Assert.True(Pushed("AddressListRecipient_" + table, "ChangeIsPushed", soap.ListRecipientId), table);
            }
            Assert.DoesNotContain(File.ReadAllLines(received), l => l.Contains("PermChange") && l.Contains("\"ListRecipientId\":\"" + soap.ListRecipientId + "\""));
        }

        [Fact]
        public void AnErrorOrNoAnswerKeepsTheItemsQueued()
        {
            // 8088 answers 404 where no stand-in is mapped; nothing listens on port 1.
            string[] urls = { "http://127.0.0.1:8088/nocustomer", "http://127.0.0.1:1/rest", "http://127.0.0.1:8088/nocustomer/service.asmx", "http://127.0.0.1:1/service.asmx" };
            // One user per URL: a REST path and an .asmx path, each both answering 404 and
            // unreachable.
            int[] users = urls.Select(NewUser).ToArray();
            AddressListRecipient[] failing = users.Select(u => NewRecipient(u, "Failing")).ToArray();
            // Only the first failing recipient gets a channel change. The other three have only
            // their new-recipient push pending.
            Lists.AddressListRecipient_UpdateIsActiveAddress(failing[0].ListRecipientId, false, false, false, false, false, false, false);
            // Later items of a working service: once they are pushed, the pass has been through the failing ones.
            AddressListRecipient control = NewRecipient(NewUser(Rest), "Control");
            Lists.AddressListRecipient_UpdateIsActiveAddress(control.ListRecipientId, false, false, false, false, false, false, false);
            Assert.True(SpinWait.SpinUntil(() => Pushed("AddressListRecipient_SMSChannelChangesForPush", "ChangeIsPushed", control.ListRecipientId), 20000));

            // None of the four recipient rows may be marked pushed, whatever the kind of failure.
            Assert.Equal(new[] { false, false, false, false }, failing.Select(r => Pushed("AddressListRecipient", "IsPushed", r.ListRecipientId)).ToArray());
            // The channel change of the first one also stays unmarked.
            Assert.False(Pushed("AddressListRecipient_SMSChannelChangesForPush", "ChangeIsPushed", failing[0].ListRecipientId));
            // The kept ones would be retried on every pass: take their users off the push.
            foreach (int u in users) Serve(u, "");
        }
    }
}
