/*
 * Tests the gateway's periodic İYS work end to end. A recipient is added to a list owned by a
 * brand-enabled user, and switching its channels on queues rows in
 * AddressListRecipientIYSOrgActivationDetails. The tests then poll the local İYS service's
 * calls.log, those detail rows and the recipient itself. Polling ends once the periodic run has
 * sent consents out or read a change back in. Post calls the same local service directly to get a
 * token and change a consent on its side.
 */
extern alias app;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using SMSCenter.IYSOrg;
using SMSCenter.SystemClasses.Address;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// İYS through the running program: the gateway driver runs IYSOrgManagement.DoWork every GlobalQueueCheckSecond
    /// against the İYS stand-in on /iys/ (gatewayVariables IsIYSOrgActive, IYSOrgAddress). The recipients belong to a
    /// user of their own whose İYS brand is on, so its consents are queued.
    /// </summary>
    [Collection("system")]
    public class IysTests
    {
        /// <summary>
        /// Generator for user names, brand codes and phone digits.
        /// </summary>
        private static readonly Random random = new Random();
        /// <summary>
        /// Request log of the local İYS service: each line holds the method and path, a tab, then
        /// the body.
        /// </summary>
        private static readonly string calls = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") ?? "/tmp", "smscenter-stubs", "iys", "calls.log");
        /// <summary>
        /// Lazy: the user and its brand are created on first use and shared by every test in the
        /// class.
        /// </summary>
        private static readonly Lazy<UserSettingsIYSOrgBrands> brand = new Lazy<UserSettingsIYSOrgBrands>(NewBrand);
        /// <summary>
        /// The list reads brand.Value, so using the list also creates the user.
        /// </summary>
        private static readonly Lazy<AddressList> list = new Lazy<AddressList>(() => Lists.AddressList_Create(new AddressList { UserId = brand.Value.UserId, ListName = "İYS" }));

        public IysTests(SystemFixture system) { }

        private static AddressListManager Lists => MainSystem.Context.AddressListManager;

        private static UserSettingsIYSOrgBrands NewBrand()
        {
            // The user name is "iys" plus the UTC time as HHmmss plus six random digits, for
            // example iys134501482913.
            User user = MainSystem.Context.Users.CreateUser("iys" + DateTime.UtcNow.ToString("HHmmss") + random.Next(100000, 999999), "secret1", 3501);
            user.Name = "Ada"; user.Surname = "Lovelace"; user.Email = user.UserName + "@example.com"; user.UserGroup = "F";
            // AddUser returns the new user's id. IsActive switches the brand on, so its
            // recipients' consents are queued.
            UserSettingsIYSOrgBrands settings = new UserSettingsIYSOrgBrands { UserId = MainSystem.Context.Users.AddUser(user), IsActive = true, IYSCode = random.Next(100000, 999999), BrandCode = random.Next(100000, 999999) };
            MainSystem.Context.Users.SettingsProvider.UserSettingsIYSOrg_InsertOrUpdate(settings);
            return settings;
        }

        /// <summary>
        /// The phone is stored with a leading "+"; callers read FixedMobilePhone back and add "+"
        /// again to build the contact string.
        /// </summary>
        private static AddressListRecipient NewRecipient(string email = null)
            => Lists.AddressListRecipient_Create(new AddressListRecipient
            {
                UserId = brand.Value.UserId, Name = "Ada", Surname = "Doe", MobilePhone = "+90532" + random.Next(1000000, 9999999), Email = email
            }, list.Value.ListId);

        /// <summary>
        /// Only the first two switches, SMS and mail, vary; the other five are always off.
        /// </summary>
        private static void SetChannels(AddressListRecipient recipient, bool sms, bool mail)
            => Lists.AddressListRecipient_UpdateIsActiveAddress(recipient.ListRecipientId, sms, mail, false, false, false, false, false);

        /// <summary>
        /// Rows come ordered by Id, oldest first.
        /// </summary>
        private static DataRow[] Details(AddressListRecipient recipient)
            => MainSystem.Context.Databases.AddressBook.ExecuteDataTable("SELECT * FROM AddressListRecipientIYSOrgActivationDetails WHERE ListRecipientId=@Id ORDER BY Id",
                CommandType.Text, new[] { new SqlParameter("@Id", recipient.ListRecipientId) }).Rows.Cast<DataRow>().ToArray();

        private static string Post(string path, string json, string token = null)
        {
            using (WebClient web = new WebClient())
            {
                // Bodies are JSON; the bearer header is added only when a token is given.
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                if (token != null) web.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
                return web.UploadString("http://127.0.0.1:8088/iys" + path, json);
            }
        }

        [Fact]
        public void AChangedConsentIsPushedToTheRegistry()
        {
            AddressListRecipient recipient = NewRecipient();
            SetChannels(recipient, true, false);

            string contact = "+" + Lists.AddressListRecipient_Read(recipient.ListRecipientId).FixedMobilePhone;
            // The first logged call that mentions this recipient's contact.
            string sent = Wait.For(() => File.Exists(calls) ? File.ReadLines(calls).FirstOrDefault(l => l.Contains(contact)) : null);
            Assert.NotNull(sent);
            // The body starts with "[", a batch of consents sent to the brand's consents/request
            // path.
            Assert.StartsWith("POST /iys/sps/" + brand.Value.IYSCode + "/brands/" + brand.Value.BrandCode + "/consents/request\t[", sent);
            Assert.Contains("\"type\":\"MESAJ\",\"source\":\"HS_KARAR\",\"status\":\"ONAY\"", sent);
            // The brand must also be found through the multi-database lookup under "Server1".
            Assert.Equal(brand.Value.BrandCode, Lists.IYSOrgBrandsByUserIdWithMultipleDb(brand.Value.UserId, "Server1").BrandCode);
            // RequestId is set once the service has accepted the push.
            DataRow pushed = Wait.For(() => Details(recipient).FirstOrDefault(d => d["RequestId"] != DBNull.Value));
            Assert.NotNull(pushed);
            Assert.Equal(contact, pushed["ContactDetail"]);
        }

        [Fact]
        public void RegistryStatusesLandOnTheRecipientAndTheReport()
        {
            AddressListRecipient recipient = NewRecipient();
            SetChannels(recipient, true, false);

            // IysMsgCreationDate is filled in once the service's status for the SMS consent has
            // come back.
            AddressListRecipient landed = Wait.For(() => Lists.AddressListRecipient_Read(recipient.ListRecipientId) is AddressListRecipient r && r.IysMsgCreationDate != null ? r : null);
            Assert.NotNull(landed);
            IYSOrgActivationDetails reported = Lists.GetRecipientIYSOrgActivationDetails(brand.Value.UserId, recipient.ListRecipientId).Single();
            // The expected report texts, as the service returns them.
            Assert.Equal(("SMS", "İzin Alındı", "Başarılı", "A"), (reported.ConsentType, reported.ConsentRequest, reported.RequestStatus, reported.ConsentApplicationStatus));
            Assert.Equal(EAddressListRecipientIYSOrgActivationDetailStatus.Completed, reported.Status);
            // The report's CreationDate carries only the date part.
            Assert.Equal(landed.IysMsgCreationDate.Value.Date, reported.CreationDate);
            Assert.Contains(Lists.GetIYSOrgHistoryDetailsBetweenDate(brand.Value.UserId, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)), d => d.Id == reported.Id);
            // The history row is found by the request id written as a string.
            int history = (int)MainSystem.Context.Databases.AddressBook.ExecuteDataTable("SELECT Id FROM AddressListRecipientIYSOrgActivationHistory WHERE RequestId=@RequestId",
                CommandType.Text, new[] { new SqlParameter("@RequestId", reported.RequestId.ToString()) }).Rows[0][0];
            Assert.Contains(Lists.AddressListRecipient_GetIYSOrgActivationHistoryDetail(history), r => r.ListRecipientId == recipient.ListRecipientId);
            // a request whose sub-request id has not come yet still reads
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("UPDATE AddressListRecipientIYSOrgActivationDetails SET SubRequestId = NULL WHERE Id=@Id",
                CommandType.Text, new SqlParameter("@Id", reported.Id));
            // A NULL SubRequestId reads as Guid.Empty, and the row still shows up in the
            // date-window history.
            Assert.Equal(Guid.Empty, Lists.GetRecipientIYSOrgActivationDetails(brand.Value.UserId, recipient.ListRecipientId).Single().SubRequestId);
            Assert.Contains(Lists.GetIYSOrgHistoryDetailsBetweenDate(brand.Value.UserId, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)), d => d.Id == reported.Id);
        }

        [Fact]
        public void ABatchTheRegistryRejectsMarksTheRejectedConsentAndSendsTheRestAgain()
        {
            // The invalid address makes the mail consent fail while the SMS consent in the same
            // batch passes.
            AddressListRecipient recipient = NewRecipient("not-an-address");
            SetChannels(recipient, true, true);

            // Waits until both rows, mail and SMS, reach Status 206.
            DataRow[] details = Wait.For(() => Details(recipient) is DataRow[] d && d.Length == 2 && d.All(x => (int)x["Status"] == 206) ? d : null);
            Assert.NotNull(details);
            // ConsentType "2" is the mail row and "1" is the SMS row.
            DataRow mail = details.Single(d => (string)d["ConsentType"] == "2"), sms = details.Single(d => (string)d["ConsentType"] == "1");
            // The rejected mail consent gets no RequestId and carries the service's
            // INVALID_RECIPIENT response.
            Assert.Equal(("E", "INVALID_RECIPIENT", DBNull.Value), (mail["ConsentApplicationStatus"], mail["ConsentApplicationResponse"], mail["RequestId"]));
            Assert.Equal(("A", "success"), (sms["ConsentApplicationStatus"], sms["RequestStatus"]));
            // The mail creation date stays empty because no mail consent was accepted.
            Assert.Null(Lists.AddressListRecipient_Read(recipient.ListRecipientId).IysEmailCreationDate);
        }

        [Fact]
        public void AChangeMadeOnTheRegistryIsReadIntoTheRecipient()
        {
            AddressListRecipient recipient = NewRecipient();
            SetChannels(recipient, true, false);
            string contact = "+" + Lists.AddressListRecipient_Read(recipient.ListRecipientId).FixedMobilePhone;
            // The first push must land before the consent is changed on the service side.
            Assert.NotNull(Wait.For(() => Lists.AddressListRecipient_Read(recipient.ListRecipientId).IysMsgCreationDate?.ToString()));

            // The token endpoint returns accessToken, which is used as the bearer for the next
            // call.
            string token = (string)Newtonsoft.Json.Linq.JObject.Parse(Post("/oauth2/token", "{\"username\":\"u\",\"password\":\"p\",\"grant_type\":\"password\"}"))["accessToken"];
            // RET for MESAJ withdraws the SMS consent on the service side.
            Post("/sps/" + brand.Value.IYSCode + "/brands/" + brand.Value.BrandCode + "/consents", "{\"recipient\":\"" + contact + "\",\"type\":\"MESAJ\",\"status\":\"RET\"}", token);

            // Polls until the periodic read has switched IsActiveSms off; "read" only gives
            // Wait.For a non-null value.
            Assert.NotNull(Wait.For(() => Lists.AddressListRecipient_Read(recipient.ListRecipientId).IsActiveSms ? null : "read"));
            IYSOrgActivationDetails change = Lists.GetRecipientIYSOrgHistoryDetails(brand.Value.UserId, contact).First();
            // The change is recorded with IYS_INDIVIDUAL as its source.
            Assert.Equal(("izinden çıkarıldı", "Başarılı", EPermissionSource.IYS_INDIVIDUAL), (change.ConsentRequest, change.RequestStatus, change.ConsentSource));
            // Read from İYS, so not sent back to it.
            Thread.Sleep(3000);
            Assert.DoesNotContain(Details(recipient), d => (string)d["ConsentRequest"] == "N" && d["Description"] == DBNull.Value);
        }
    }
}
