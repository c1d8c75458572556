/*
 * Integration tests that drive the program's user subsystem through MainSystem.Context against a
 * live, persisting database. Almost every test starts from fresh users made by NewUser, which
 * creates a user through CreateUser and AddUser and then re-reads it. The test then acts through
 * UserProvider, AuthorizeManager or UserSettingsProvider. Results are checked both through the
 * providers' own readers and through the raw Sql, Scalar and Count helpers, which read the tables
 * directly. Unique and Msisdn share one Random so that names and phone numbers differ from run to
 * run. Membership of the "system" xUnit collection keeps these tests from running in parallel with
 * each other, which matters because one test stops and restarts the authorize manager.
 */
extern alias app;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using SMSCenter.Authorizes;
using SMSCenter.SystemClasses;
using SMSCenter.Users;
using SMSCenter.Users.Addresses;
using SMSCenter.Users.Configs;
using SMSCenter.Users.Credits;
using SMSCenter.Users.CRM;
using SMSCenter.Users.FileReport;
using SMSCenter.Users.Roles;
using Xunit;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>Users, logins and their settings, through MainSystem.Context as the program joins them. Every test
    /// makes its own users (names unique per run: the database persists between runs).</summary>
    [Collection("system")]
    public class UsersTests
    {
        /// <summary>
        /// A reseller id that the seeded database must already contain. Its admin is reached by the
        /// full user name "3501-admin" throughout.
        /// </summary>
        private const int SeedReseller = 3501;
        /// <summary>
        /// The id that GetUserId("3501-admin") must return. It is also the lower bound that new
        /// user ids are checked against, and the support user on CRM records.
        /// </summary>
        private const int SeedAdminId = 100000001;
        /// <summary>
        /// One instance for the whole class, so successive Unique and Msisdn calls in a run draw
        /// from one sequence instead of reseeding.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Taking the fixture makes xUnit build the shared system before any test runs. The body
        /// stays empty because everything is reached through MainSystem.Context statics.
        /// </summary>
        public UsersTests(SystemFixture system) { }

        /// <summary>
        /// Each property re-reads MainSystem.Context on every access. A test that stops and
        /// restarts the authorize manager therefore leaves no stale reference behind.
        /// </summary>
        private static UserProvider Users => MainSystem.Context.Users;
        private static AuthorizeManager Authorize => MainSystem.Context.Authorize;
        private static UserSettingsProvider Settings => MainSystem.Context.Users.SettingsProvider;

        /// <summary>
        /// Prefix, UTC time as HHmmss, then a six-digit random number. For example "u" at 14:03:09
        /// with 123456 gives "u140309123456". Two calls collide only within the same second with
        /// the same draw.
        /// </summary>
        private static string Unique(string prefix) => prefix + DateTime.UtcNow.ToString("HHmmss") + random.Next(100000, 999999);
        /// <summary>
        /// Next's upper bound is exclusive, so the result is "532" plus seven digits, 5321000000 to
        /// 5329999999. That ten-digit bare shape is the one the hint theory classifies as
        /// Src_Msisdn.
        /// </summary>
        private static string Msisdn() => "532" + random.Next(1000000, 9999999);

        /// <summary>A plain user of the seed reseller, made through CreateUser + AddUser.</summary>
        private static User NewUser(string password = "secret1", int resellerId = SeedReseller, int mainUserId = 0)
        {
            // CreateUser only builds an unsaved user. AddUser writes it and returns the new id,
            // which is copied back before the re-read.
            User user = Users.CreateUser(Unique("u"), password, resellerId);
            user.Name = "Ada"; user.Surname = "Lovelace"; user.Email = user.UserName + "@example.com";
            // A mainUserId of 0 leaves the user without a main user. The sub-user test passes a
            // real id here instead.
            user.Telephone = Msisdn(); user.UserGroup = "F"; user.MainUserId = mainUserId;
            user.UserId = Users.AddUser(user);
            // The returned user is a fresh read, so callers see stored values such as the hashed
            // password rather than what was assigned.
            return Users.GetUser(user.UserId);
        }

        private static AuthResponse Login(string hint, string password, string ip = "10.1.1.1", bool session = false, bool api = false)
            => Authorize.GetAuthorize(new AuthRequest(hint, password, ip) { IsCreateSession = session, IsApiRequest = api });

        /// <summary>Text SQL through the program's own Databases.System, with parameters given as name, value pairs.</summary>
        private static DataTable Sql(string sql, params object[] namesAndValues)
        {
            // Arguments are read as name, value pairs, so the count is halved and a trailing odd
            // element is ignored. For example ("@R", 3501, "@N", "u1") gives two parameters.
            SqlParameter[] parameters = new SqlParameter[namesAndValues.Length / 2];
            for (int i = 0; i < parameters.Length; i++)
                parameters[i] = new SqlParameter((string)namesAndValues[2 * i], namesAndValues[2 * i + 1] ?? DBNull.Value);
            // The query runs through the program's own Databases.System, so it reaches the same
            // database as the code under test.
            return MainSystem.Context.Databases.System.ExecuteDataTable(sql, CommandType.Text, parameters);
        }

        /// <summary>
        /// Returns the first column of the first row, or null when no row comes back. Tests use
        /// that null to assert that a row is absent.
        /// </summary>
        private static object Scalar(string sql, params object[] namesAndValues)
            => Sql(sql, namesAndValues).Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault();

        /// <summary>
        /// Convert.ToInt64 accepts whichever integer type COUNT(*) comes back as, so results
        /// compare against long literals such as 1L.
        /// </summary>
        private static long Count(string sql, params object[] namesAndValues) => Convert.ToInt64(Scalar(sql, namesAndValues));

        [Fact]
        public void UserHintResolvesByCustomerNumberEmailFullNameAndMsisdn()
        {
            User user = NewUser();
            string msisdn = Msisdn();
            // The user needs an operator row holding the MSISDN before either MSISDN hint can
            // resolve. The update reports 1 because NewUser already made that row.
            Assert.Equal(1, Settings.UpdateTcellSMS(new UserSettingsTcell { UserId = user.UserId, SMS_IsActive = true, SMS_MSISDN = msisdn }));
            // Five hint shapes for one user: "#" plus the id, the email, UserHint, "@@" plus the
            // MSISDN, and the bare MSISDN. Each must give the same id through IsUserExist's out
            // value and through GetUserId.
            foreach (string hint in new[] { "#" + user.UserId, user.Email, user.UserHint, "@@" + msisdn, msisdn })
            {
                Assert.True(Users.IsUserExist(hint, out int id), hint);
                Assert.Equal((user.UserId, user.UserId), (id, Users.GetUserId(hint)));
            }
            Assert.True(Users.IsUserExist(user.UserId) && Users.IsUserExist(SeedReseller, user.UserName));
            Assert.Equal(SeedAdminId, Users.GetUserId("3501-admin"));
            // Mistake: a user that is not there.
            Assert.False(Users.IsUserExist(SeedReseller + "-" + Unique("nobody"), out int none));
            Assert.Equal(0, none);
            Assert.Throws<UserNotExistException>(() => Users.GetUserId("nobody" + Unique("x") + "@example.com"));
        }

        [Theory]
        [InlineData("#100000001", UserHintType.CustomerNumber)]
        [InlineData("ada@example.com", UserHintType.Email)]
        [InlineData("3501-admin", UserHintType.FullUserName)]
        [InlineData("@@905321234567", UserHintType.Src_Msisdn)]
        [InlineData("5321234567", UserHintType.Src_Msisdn)]
        public void HintTypeFollowsTheHintsShape(string hint, UserHintType expected)
        {
            // Each accepted row shows one hint shape. The full user name shape is reseller id, a
            // dash, then the user name.
            Assert.Equal(expected, Users.GetUserHintType(hint));
            // Near misses of each shape are Unknown, and an Unknown hint finds no user.
            foreach (string miss in new[] { "#12345", "#12345678x", "abc-admin", "53212345678", "admin", "", null })
            {
                Assert.Equal(UserHintType.Unknown, Users.GetUserHintType(miss));
                Assert.False(Users.IsUserExist(miss));
            }
        }

        [Fact]
        public void AddUserMakesHomeRolesAddressesAndSettingsRows()
        {
            User user = NewUser("pa55word");
            // New ids are expected to come after the seeded admin's id.
            Assert.True(user.UserId > SeedAdminId);
            Assert.Equal("Ada", user.Name);
            // The stored password is the MD5 of the plain text, computed with the program's own
            // helper. IsClearPassWord false marks the stored value as a hash.
            Assert.Equal(CMFNET.CommonLibrary.Misc.CryptographyUtils.MD5Hash("pa55word"), user.Password);
            Assert.False(user.IsClearPassWord);
            // AddUser also creates the user's home directory under its reseller, with a readme.txt
            // inside.
            Assert.True(Directory.Exists(MainSystem.Context.Paths.GetUserHomePath(SeedReseller, user.UserName)));
            Assert.True(File.Exists(Path.Combine(MainSystem.Context.Paths.GetUserHomePath(SeedReseller, user.UserName), "readme.txt")));
            // Sorted because the order GetUserRoles returns is not part of what is checked. New
            // plain users get Everyone and Users.
            Assert.Equal(new[] { "Everyone", "Users" }, Users.Roles.GetUserRoles(user.UserId).OrderBy(r => r));
            // Billing and shipping addresses are created with the user, but a contact address is
            // not (the address test starts without one).
            Assert.True(Users.Address.IsExist(user.UserId, AddressType.BillingAddress) && Users.Address.IsExist(user.UserId, AddressType.ShippingAddress));
            // The settings row and the operator row are both keyed to the new user, and the route
            // gateway group starts as "Default".
            Assert.Equal((user.UserId, "Default", user.UserId), (user.Settings.UserId, user.Settings.ConfigRouteGatewayGroup, user.SettingsTcell.UserId));
            // Mistake: the same user name again under the same reseller.
            Assert.Throws<UserAlreadyExistException>(() => Users.AddUser(Users.CreateUser(user.UserName, "x", SeedReseller)));
            // The failed duplicate AddUser left exactly one row for that reseller and name.
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM Users WHERE ResellerId=@R AND UserName=@N", "@R", SeedReseller, "@N", user.UserName));
        }

        [Fact]
        public void AUserReachesItsOwnHomeButNotTheHomeOfAUserWhoseNameBeginsWithItsOwn()
        {
            User user = NewUser();
            Paths paths = MainSystem.Context.Paths;
            // The expected triple is: the user's own readme.txt through %userhome% is allowed. A
            // file in the home of a user whose name is this name plus "0" is refused. So is the
            // system folder under the user's own home. The middle case has a path that begins with
            // the user's home path text.
            Assert.Equal((true, false, false), (paths.IsHaveAuthorize(user.UserId, "%userhome%/readme.txt"),
                paths.IsHaveAuthorize(user.UserId, Path.Combine(paths.GetUserHomePath(SeedReseller, user.UserName + "0"), "readme.txt")),
                paths.IsHaveAuthorize(user.UserId, "%userhome%/system/readme.txt")));
        }

        [Fact]
        public void AddResellerCopiesTheResellerTemplateAndItsUsersCopyFromTheResellerAdmin()
        {
            // A random reseller id keeps resellers from earlier runs apart, since the database
            // persists.
            int resellerId = random.Next(100000, 2000000000);
            // CreateResellerUser builds the admin of a new reseller. AddUser returns its id, which
            // GetResellerAdminUserId must then give back.
            User reseller = Users.CreateResellerUser("resellerpw", resellerId);
            reseller.Email = Unique("r") + "@example.com";
            int adminId = Users.AddUser(reseller);
            Assert.Equal((true, adminId), (Users.IsResselerExist(resellerId), Users.GetResellerAdminUserId(resellerId)));
            // A reseller admin gets Resellers on top of the roles a plain user gets.
            Assert.Equal(new[] { "Everyone", "Resellers", "Users" }, Users.Roles.GetUserRoles(adminId).OrderBy(r => r));
            Assert.True(Directory.Exists(Path.Combine(MainSystem.Context.Paths.GetResellerHomePath(resellerId), "system", "user.home.template")));
            Assert.Equal("Default", Users.GetUser(adminId).Settings.ConfigRouteGatewayGroup);
            // The admin's configuration is changed before any user of the reseller exists. The
            // next user then shows that a new user copies the reseller admin's route rate and
            // gateway group at creation.
            Assert.Equal(1, Settings.UpdateConfigSettings(new UserSettings { UserId = adminId, ConfigRouteRate = "Gold", ConfigRouteGatewayGroup = "Turkcell", ConfigDefaultMessagePriority = "High", ConfigAvailableMessageTypes = "sms" }));
            User user = NewUser(resellerId: resellerId);
            Assert.Equal(("Gold", "Turkcell"), (user.Settings.ConfigRouteRate, user.Settings.ConfigRouteGatewayGroup));
            string home = MainSystem.Context.Paths.GetUserHomePath(resellerId, user.UserName);
            // The new user's home holds both readme.txt and reseller.txt.
            Assert.True(File.Exists(Path.Combine(home, "readme.txt")) && File.Exists(Path.Combine(home, "reseller.txt")));
            // Mistake: a second admin for the same reseller.
            Assert.Throws<ResellerAlreadyExistException>(() => Users.AddUser(Users.CreateResellerUser("x", resellerId)));
        }

        [Fact]
        public void PendingUserIsKeptApartAndReadBack()
        {
            // A pending user is stored apart from real users. AddPendingUser returns an id that
            // only GetPendingUser reads.
            User pending = Users.CreatePendingUser();
            pending.UserName = Unique("p"); pending.Password = "pendingpw"; pending.Name = "Grace"; pending.Surname = "Hopper";
            pending.UserGroup = "K"; pending.ResellerId = SeedReseller; pending.CountryCode = "TR"; pending.Email = pending.UserName + "@example.com";
            pending.Telephone = Msisdn(); pending.SecretQuestionText = ""; pending.IsActive = true; pending.Address.City = "Izmir";
            pending.Originators.Add("PENDINGORG");
            int pendingId = Users.AddPendingUser(pending);
            User read = Users.GetPendingUser(pendingId);
            Assert.Equal((true, pending.UserName, "Grace", "Izmir"), (read.IsPendingUser, read.UserName, read.Name, read.Address.City));
            Assert.Equal(new[] { "PENDINGORG" }, read.Originators.Originators);
            // The pending user is not found as a real user, and its originator was not written to
            // the Originators table (Scalar gives null for no row).
            Assert.Equal((false, null), (Users.IsUserExist(SeedReseller, pending.UserName), Scalar("SELECT UserId FROM Originators WHERE Originator='PENDINGORG'")));
            // Mistake: a pending id that was never given.
            Assert.Throws<ItemNotFoundException>(() => Users.GetPendingUser(-pendingId));
        }

        [Fact]
        public void GetUserAndUpdateUserRoundTrip()
        {
            User user = NewUser();
            user.Company = "Analytical Engines"; user.Name = "Augusta"; user.ExpireDate = new DateTime(2099, 1, 2, 3, 4, 5); user.Gender = Gender.Female;
            // UpdateUser writes back the changed fields. The password that reads back afterwards
            // is the same stored value that GetUser gave before the update.
            Users.UpdateUser(user);
            User read = Users.GetUser(user.UserHint);
            Assert.Equal(("Augusta", "Analytical Engines", new DateTime(2099, 1, 2, 3, 4, 5), Gender.Female, user.Password),
                (read.Name, read.Company, read.ExpireDate, read.Gender, read.Password));
            Assert.Equal("Augusta", Scalar("SELECT Name FROM Users WHERE UserId=@U", "@U", user.UserId));
            // Single works because emails carry the run-unique user name.
            Assert.Single(Users.GetUsersByEmail(user.Email));
            // Mistake: an unknown user: by hint it throws, by id the loader gives an empty user.
            Assert.Throws<UserNotExistException>(() => Users.GetUser(Unique("nobody"), SeedReseller));
            // int.MaxValue serves as an id no user has. The by-id loader returns a User with
            // UserId 0 rather than throwing, unlike the lookup by name and reseller.
            Assert.Equal(0, Users.GetUser(int.MaxValue).UserId);
        }

        [Fact]
        public void SubUsersAreListedUnderTheirMainUser()
        {
            User main = NewUser();
            User sub = NewUser(mainUserId: main.UserId);
            Assert.Equal(main.UserId, sub.MainUserId);
            // GetSubUsers returns a DataTable whose UserId column lists exactly the one sub-user.
            DataTable subs = Users.GetSubUsers(main.UserId);
            Assert.Equal(new[] { sub.UserId }, subs.Rows.Cast<DataRow>().Select(r => (int)r["UserId"]));
            // HasSubUsers is true only for the main user. The sub-user itself has no sub-users, so
            // its own list is empty.
            Assert.Equal((true, false), (Users.HasSubUsers(main.UserId), Users.HasSubUsers(sub.UserId)));
            Assert.Equal(0, Users.GetSubUsers(sub.UserId).Rows.Count);
        }

        [Fact]
        public void SuspendAndUnsuspend()
        {
            User user = NewUser("suspendpw");
            // With a null length, the user becomes inactive and SuspendDate is stored as NULL. The
            // reason text is kept separately.
            Authorize.SuspendUser(user.UserId, null, "unpaid invoice");
            User suspended = Users.GetUser(user.UserId);
            Assert.Equal((false, (object)DBNull.Value), (suspended.IsActive, Scalar("SELECT SuspendDate FROM Users WHERE UserId=@U", "@U", user.UserId)));
            // The reason comes back both through GetUserStatus's out argument and as the
            // Description of a refused login.
            Assert.Equal(UserAuthorizeStatus.UserSuspended, Authorize.GetUserStatus(suspended, out string why));
            AuthResponse login = Login(user.UserHint, "suspendpw");
            Assert.Equal(("unpaid invoice", UserAuthorizeStatus.UserSuspended, "unpaid invoice"), (why, login.Status, login.Description));
            // UnSuspendUser reactivates the user and empties SuspendSubject, after which the same
            // password logs in.
            Authorize.UnSuspendUser(user.UserId);
            User back = Users.GetUser(user.UserId);
            Assert.Equal((true, ""), (back.IsActive, back.Settings.SuspendSubject));
            Assert.Equal(UserAuthorizeStatus.Ok, Login(user.UserHint, "suspendpw").Status);
            // A suspension whose end has passed no longer holds.
            Authorize.SuspendUser(user.UserId, -5, "short");
            Assert.Equal(UserAuthorizeStatus.Ok, Login(user.UserHint, "suspendpw").Status);
        }

        [Fact]
        public void ChangePasswordAndPhone()
        {
            User user = NewUser("oldpw");
            // Passing false stores the MD5 of the new password. From then on the old password is
            // refused and the new one accepted.
            Authorize.ChangeUserPassword(user.UserHint, "newpw", false);
            Assert.Equal(CMFNET.CommonLibrary.Misc.CryptographyUtils.MD5Hash("newpw"), Scalar("SELECT Password FROM Users WHERE UserId=@U", "@U", user.UserId));
            Assert.Equal((UserAuthorizeStatus.InvalidPassWord, UserAuthorizeStatus.Ok), (Login(user.UserHint, "oldpw").Status, Login(user.UserHint, "newpw").Status));
            // Passing true stores the plain text and sets IsClearPassWord. The check that follows
            // is case-sensitive: "clearpw" fails against "ClearPw".
            Authorize.ChangeUserPassword(user.UserHint, "ClearPw", true);
            User clear = Users.GetUser(user.UserId);
            Assert.Equal((true, "ClearPw"), (clear.IsClearPassWord, clear.Password));
            Assert.Equal((true, false), (Authorize.UserPassWordIsValid(user.UserId, "ClearPw"), Authorize.UserPassWordIsValid(user.UserId, "clearpw")));
            string phone = Msisdn();
            // The new phone number is found both by id through GetPhoneNumber and by number
            // through GetUsersByMobilePhone. An unknown id gives null.
            Authorize.ChangePhoneNumber(user.UserId, phone);
            Assert.Equal((phone, user.UserId), (Authorize.GetPhoneNumber(user.UserId), Users.GetUsersByMobilePhone(phone).Single().UserId));
            // Mistake: an unknown user.
            Assert.Throws<UserNotExistException>(() => Authorize.ChangeUserPassword(SeedReseller + "-" + Unique("nobody"), "x", true));
            Assert.Null(Authorize.GetPhoneNumber(int.MaxValue));
        }

        [Fact]
        public void LoginByPasswordOpensASessionThatLoginsBySession()
        {
            User user = NewUser("loginpw");
            // Logging in by email with a session requested returns the user id and a non-empty
            // session id. It also records the client IP and a UTC login time within a minute of
            // now.
            AuthResponse ok = Login(user.Email, "loginpw", "10.2.3.4", session: true);
            Assert.Equal((UserAuthorizeStatus.Ok, user.UserId), (ok.Status, ok.UserId));
            Assert.NotEqual(Guid.Empty, ok.SessionId);
            User loggedIn = Users.GetUser(user.UserId);
            Assert.Equal("10.2.3.4", loggedIn.Settings.LastLoginIp);
            Assert.True((DateTime.UtcNow - loggedIn.LastLoginDate).TotalMinutes < 1);
            // A second session login from another IP returns the same session id, so the user's
            // open session is reused.
            Assert.Equal(ok.SessionId, Login(user.UserHint, "loginpw", "10.9.9.9", session: true).SessionId);
            // GetAuthorize with only a Guid authorizes from the session alone. After DeleteSession
            // returns true, that Guid gives SessionTimeOut.
            AuthResponse bySession = Authorize.GetAuthorize(ok.SessionId);
            Assert.Equal((UserAuthorizeStatus.Ok, user.UserId), (bySession.Status, bySession.UserId));
            Assert.True(Authorize.DeleteSession(ok.SessionId));
            Assert.Equal(UserAuthorizeStatus.SessionTimeOut, Authorize.GetAuthorize(ok.SessionId).Status);
            // Mistake: a wrong password, then the good one: no session, no id on the wrong one.
            AuthResponse wrong = Login(user.UserHint, "loginPW");
            Assert.Equal((UserAuthorizeStatus.InvalidPassWord, 0, 1), (wrong.Status, wrong.UserId, Users.GetUser(user.UserId).Settings.BadpasswordCount));
            Assert.Equal(Guid.Empty, Login(user.UserHint, "loginpw").SessionId);
            Assert.Equal(0, Users.GetUser(user.UserId).Settings.BadpasswordCount);
        }

        [Fact]
        public void LoginGivesEveryStatusTheCodeKnows()
        {
            // Both an unknown full user name and a string of no hint shape give UserNotFound.
            Assert.All(new[] { SeedReseller + "-" + Unique("nobody"), "not a hint" }, h => Assert.Equal(UserAuthorizeStatus.UserNotFound, Login(h, "x").Status));
            User ipUser = NewUser("ippw");
            Assert.Equal(1, Settings.UpdateConfigRestrictClientIps(ipUser.UserId, "10.0.0.1, 10.0.0.20"));
            Assert.Equal((UserAuthorizeStatus.InvalidClientIp, UserAuthorizeStatus.Ok), (Login(ipUser.UserHint, "ippw", "10.0.0.2").Status, Login(ipUser.UserHint, "ippw", "10.0.0.20").Status));
            User apiUser = NewUser("apipw");
            // API usage is switched off by direct SQL. Only the login flagged as an API request is
            // refused; the same credentials without the flag still log in.
            Sql("UPDATE UserSettings SET IsApiUsageEnabled=@E WHERE UserId=@U", "@E", false, "@U", apiUser.UserId);
            Assert.Equal((UserAuthorizeStatus.ApiUsageDisabled, UserAuthorizeStatus.Ok), (Login(apiUser.UserHint, "apipw", api: true).Status, Login(apiUser.UserHint, "apipw").Status));
            User expired = NewUser("exppw");
            // An expire date one day back makes even a session-requesting login fail with
            // UserExpired, no user id and no session.
            expired.ExpireDate = DateTime.UtcNow.AddDays(-1);
            Users.UpdateUser(expired);
            AuthResponse expiredLogin = Login(expired.UserHint, "exppw", session: true);
            Assert.Equal((UserAuthorizeStatus.UserExpired, 0, Guid.Empty), (expiredLogin.Status, expiredLogin.UserId, expiredLogin.SessionId));
            // NeedActivation is computed from a negative UserId; IsUserExist only finds positive ids,
            // so the status comes from GetUserStatus on such a user.
            User activation = Users.GetUser(ipUser.UserId);
            // The negated id exists only on this in-memory copy; no update call follows, so the
            // stored user is unchanged.
            activation.UserId = -activation.UserId;
            Assert.Equal(UserAuthorizeStatus.NeedActivation, Authorize.GetUserStatus(activation, out string _));
            // With the manager stopped, a login that would otherwise pass (the IP is on the user's
            // list) gives ServicePending. The finally block restarts the manager so later tests in
            // the collection find it running.
            Authorize.Stop();
            try { Assert.Equal(UserAuthorizeStatus.ServicePending, Login(ipUser.UserHint, "ippw", "10.0.0.1").Status); }
            finally { Authorize.Start(); }
        }

        [Fact]
        public void BadPasswordsAreCountedAndSuspendAtTheLimit()
        {
            User user = NewUser("rightpw");
            // The limit comes from the program's variables. For example, with a limit of 5 the
            // loop makes four wrong logins whose descriptions contain "#1/5" through "#4/5", and
            // the user is still active after them.
            int limit = MainSystem.Context.Variables.InvalidPasswordAttempt;
            for (int i = 1; i < limit; i++)
            {
                AuthResponse wrong = Login(user.UserHint, "wrongpw" + i);
                Assert.Equal(UserAuthorizeStatus.InvalidPassWord, wrong.Status);
                Assert.Contains(string.Format("#{0}/{1}", i, limit), wrong.Description);
            }
            Assert.True(Users.GetUser(user.UserId).IsActive);
            // The limit-th wrong password suspends the user. BadpasswordCount then equals the
            // limit and SuspendDate lies about InvalidPasswordSuspendMinutes ahead. The window
            // allows two minutes early and one late for clock and run time.
            Assert.Equal(UserAuthorizeStatus.InvalidPassWord, Login(user.UserHint, "wrongpw").Status);
            User suspended = Users.GetUser(user.UserId);
            Assert.Equal((false, limit), (suspended.IsActive, suspended.Settings.BadpasswordCount));
            double minutes = (suspended.SuspendDate - DateTime.UtcNow).TotalMinutes;
            Assert.InRange(minutes, MainSystem.Context.Variables.InvalidPasswordSuspendMinutes - 2, MainSystem.Context.Variables.InvalidPasswordSuspendMinutes + 1);
            // During that suspension even the right password gives UserSuspended.
            Assert.Equal(UserAuthorizeStatus.UserSuspended, Login(user.UserHint, "rightpw").Status);
            // The count is of the last 24 hours: an old bad try counts for nothing.
            UserSettings old = new UserSettings { BadpasswordCount = 7, BadPasswordDate = DateTime.UtcNow.AddHours(-25) };
            // Only the stored date is checked against a 24-hour window: 25 hours back gives 0,
            // while 23 hours back returns the stored count of 7 unchanged.
            Assert.Equal(0, Settings.GetDailyBadPasswordCount(old));
            Assert.Equal(7, Settings.GetDailyBadPasswordCount(new UserSettings { BadpasswordCount = 7, BadPasswordDate = DateTime.UtcNow.AddHours(-23) }));
        }

        [Fact]
        public void SessionsExpireAfterTwentyIdleMinutesOrWhenMarked()
        {
            User idle = NewUser("sesspw");
            User marked = NewUser("sesspw");
            Guid idleId = Login(idle.UserHint, "sesspw", session: true).SessionId;
            Guid markedId = Login(marked.UserHint, "sesspw", session: true).SessionId;
            // A third session, left untouched, for the seed admin with its seeded password. It
            // shows that the expiry sweep spares live sessions.
            Guid freshId = Login("3501-admin", "admin", session: true).SessionId;
            Assert.True(Authorize.TryGetSession(idleId, out UserSession idleSession));
            // TryGetSession returns the live session object, so changing it here affects later
            // authorizations. Twenty-one minutes back is one past the twenty idle minutes.
            idleSession.LastAccess = DateTime.Now.AddMinutes(-21);
            Assert.True(Authorize.TryGetSession(markedId, out UserSession markedSession));
            markedSession.IsExpired = true;
            // Before the expiry check has run they are refused already, and a new login gets a new session.
            Assert.Equal(new[] { UserAuthorizeStatus.SessionTimeOut, UserAuthorizeStatus.SessionTimeOut },
                new[] { idleId, markedId }.Select(id => Authorize.GetAuthorize(id).Status).ToArray());
            // After a timeout, a new password login opens a different session rather than reviving
            // the old one.
            Assert.NotEqual(idleId, Login(idle.UserHint, "sesspw", session: true).SessionId);
            // The expiry check runs on the session manager's 20-minute timer; run it now.
            object sessions = typeof(AuthorizeManager).GetField("m_SessionManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Authorize);
            sessions.GetType().GetMethod("CheckSessionExpire", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sessions, new object[] { null, null });
            // After the sweep, the idle and the marked sessions still time out, while the
            // untouched admin session stays Ok.
            Assert.Equal(new[] { UserAuthorizeStatus.SessionTimeOut, UserAuthorizeStatus.SessionTimeOut, UserAuthorizeStatus.Ok },
                new[] { idleId, markedId, freshId }.Select(id => Authorize.GetAuthorize(id).Status).ToArray());
        }

        [Fact]
        public void PasskeyCheckInItsPlainFormLeavesTheNormalPasswordCheck()
        {
            // A plain password is not taken as a passkey, so UserCheckPassKey gives null and the
            // normal check applies. Of the three candidates, only the exact plain password passes
            // for the seed admin.
            Assert.Null(Authorize.UserCheckPassKey("admin"));
            Assert.Equal(new[] { true, false, false }, new[] { "admin", "21116c86a1014b6bfdd29734201ca434", "Admin" }.Select(p => Authorize.UserPassWordIsValid(SeedAdminId, p)));
            // SystemAdminUser is the seeded admin of the seed reseller.
            Assert.Equal("3501-admin", Authorize.SystemAdminUser.UserHint);
        }

        [Fact]
        public void RolesAreSavedAndRead()
        {
            User user = NewUser();
            UserRoles roles = user.Role;
            Assert.Equal((true, false), (roles.IsInRole(Role.Users), roles.IsInRole(Role.Admins)));
            // AddRole and RemoveRole only change the in-memory UserRoles. Nothing is stored until
            // SaveUserRoles.
            roles.AddRole(Role.MainUser);
            roles.RemoveRole(Role.Users);
            Users.Roles.SaveUserRoles(user.UserId, roles);
            Assert.Equal(new[] { "Everyone", "MainUser" }, Users.Roles.GetUserRoles(user.UserId).OrderBy(r => r));
            // The stored UserRoles table holds two rows for this user after the save.
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM UserRoles WHERE UserId=@U", "@U", user.UserId));
            // The seed admin has admin authorization and authority over the plain user; the plain
            // user has no admin authorization.
            Assert.Equal((true, false, true), (Users.IsHaveAdminAuthorization("3501-admin"), Users.IsHaveAdminAuthorization(user.UserHint), Users.IsHaveAuthorization("3501-admin", user.UserHint)));
            // Saving an empty role list still reads back Everyone.
            Users.Roles.SaveUserRoles(user.UserId, new string[0]);
            Assert.Equal(new[] { "Everyone" }, Users.Roles.GetUserRoles(user.UserId));
            Assert.Equal("Administrators", Users.Roles.GetRoleComment(Role.Admins));
            // Mistake: a role that does not exist.
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => Users.Roles.GetRoleComment("Nobody"));
        }

        [Fact]
        public void MainSettingsRowIsUpdatedAndReadBack()
        {
            User user = NewUser();
            UserSettings s = user.Settings;
            // New users start with API usage enabled.
            Assert.True(s.IsApiUsageEnabled);
            s.IsSendLimitActive = true; s.DailySendLimit = 100; s.MonthlySendLimit = 1000;
            Assert.Equal(1, Settings.UpdateSendLimit(s));
            s.DailySendCount = 40;
            // Without an increment, the counters held in s are written as they are, which stores a
            // daily count of 40.
            Assert.Equal(1, Settings.UpdateSendCount(s));
            // With an increment of 3, the stored daily count grows by 3, from 40 to 43.
            Assert.Equal(1, Settings.UpdateSendCount(s, 3));
            // A second send counted from the same counters, now old, adds to the stored ones.
            s.DailySendCount = 40;
            // s still holds 40, yet the later read gives 46, not 43. The increment is therefore
            // added to the stored count, not to the value in s.
            Assert.Equal(1, Settings.UpdateSendCount(s, 3));
            s.ConfigRouteGatewayGroup = "my-Vodafone";
            // The gateway group "my-Vodafone" makes the settings read back with Operator set to
            // EGatewayOperator.VODAFONE.
            Assert.Equal(1, Settings.UpdateConfigSettings(s));
            Settings.UpdateUserSms2FA(user.UserId, true);
            Assert.Equal(1, Settings.UpdateSuspendSubject(user.UserId, "note"));
            // The second code is the one that reads back as AccountSmsActivationCode.
            Assert.Equal(1, Settings.UpdateAccountActivationCodes(user.UserId, "1234567890", "ABCDE"));
            // The mail-to-SMS updater takes a User carrying only the id and the address.
            Assert.Equal(1, Settings.UpdateMailToSmsSetting(new User { UserId = user.UserId, MailToSmsAddress = "m2s@example.com" }));
            UserSettings read = Users.GetUser(user.UserId).Settings;
            Assert.Equal((true, 100m, 46m, EGatewayOperator.VODAFONE, "note", "ABCDE"),
                (read.IsSendLimitActive, read.DailySendLimit, read.DailySendCount, read.Operator, read.SuspendSubject, read.AccountSmsActivationCode));
            Assert.True(Settings.GetUserSms2FAStatus(user.UserId));
            Assert.Equal("m2s@example.com", Users.GetUser(user.UserId).MailToSmsAddress);
            // Mistake: an update for a user with no settings row reports 0.
            Assert.Equal((0, null), (Settings.UpdateSuspendSubject(int.MaxValue, "x"), Settings.GetUserSms2FAStatus(int.MaxValue)));
        }

        [Fact]
        public void OperatorRowIsUpsertedAndFoundByMsisdn()
        {
            User user = NewUser();
            string msisdn = Msisdn();
            UserSettingsTcell t = user.SettingsTcell;
            t.SMS_IsActive = true; t.SMS_MSISDN = msisdn; t.SMS_VariantId = "variant-7";
            // The operator row already exists from AddUser, so one row is updated.
            Assert.Equal(1, Settings.UpdateTcellSMS(t));
            t.TurkcellKrediMA = 12.5m; t.TurkcellKrediLastQuery = new DateTime(2024, 1, 1, 10, 0, 0);
            Assert.Equal(1, Settings.UpdateTurkcellCreditSettings(t));
            UserSettingsTcell read = Settings.GetUserSettingsTcell(msisdn);
            // Read back by MSISDN alone, the row carries the user's id. SMS_VariantId comes back
            // through TELVIRIX_PASSWORD, and the stored credit amount is returned.
            Assert.Equal((user.UserId, "variant-7", 12.5m), (read.UserId, read.TELVIRIX_PASSWORD, read.TurkcellKrediMA));
            Assert.Equal(1, Settings.ZeroTurkcellCreditQueryTime(user.UserId));
            // A user with no operator row gets one from an upserting updater (2 = insert + update).
            User bare = NewUser();
            // The operator row is deleted by SQL so the updater has to insert one. The update that
            // follows reports 2, an insert plus an update.
            Sql("DELETE FROM UserSettingsTcell WHERE UserId=@U", "@U", bare.UserId);
            Assert.Equal(2, Settings.UpdateTcellSMS(new UserSettingsTcell { UserId = bare.UserId, SMS_MSISDN = Msisdn() }));
            // Mistake: the credit updater does not insert: 0 for an unknown user.
            Assert.Equal(0, Settings.UpdateTurkcellCreditSettings(new UserSettingsTcell { UserId = int.MaxValue }));
        }

        [Fact]
        public void SideSettingsGroupsAreUpsertedAndReadBack()
        {
            User user = NewUser();
            int id = user.UserId;
            // At least one row is accepted here because these upserting updaters can report either
            // one row or an insert plus an update.
            Assert.True(Settings.UpdateUserSettingsOTP(new UserSettingsOTP { UserId = id, ServiceUrl = "http://127.0.0.1/otp", Username = "o", Password = "p", Sender = "SENDER" }) >= 1);
            // user was read before the update, yet shows the new sender. These group properties
            // therefore read the database when accessed, not when the user was loaded.
            Assert.Equal("SENDER", user.SettingsOTP.Sender);
            // A default alert row is inserted first and then updated. Fields left unset, such as
            // WeeklyBalanceAdmin, read back false.
            Assert.Equal(1, Settings.InsertDefaultAlertSettings(id));
            Assert.Equal(1, Settings.UpdateUserSettingsAlert(new UserSettingsAlert { UserId = id, NewsletterAdmin = true, MessageSendStuff = true }));
            UserSettingsAlert alert = user.SettingsAlert;
            Assert.True(alert.NewsletterAdmin && alert.MessageSendStuff && !alert.WeeklyBalanceAdmin);
            UserSettingsContact contact = new UserSettingsContact { UserId = id, Company = "Engines Ltd", Street = "Main", Area = "A", City = "Ankara", CountryCode = "TR", TaxNo = "1", TaxOffice = "T", TurkcellCoverNo = "C",
                AdminName = "Ada", AdminSurname = "L", AdminTitle = "CEO", AdminEmail = "a@example.com", AdminPhone = "1", AdminMobileNo = "2", AdminApproveEmails = "x@example.com",
                StuffName = "Bob", StuffSurname = "B", StuffTitle = "Ops", StuffEmail = "b@example.com", StuffPhone = "3", StuffMobileNo = "4" };
            // Address, admin info and staff info are written by three separate updaters from the
            // same object, and each must touch a row.
            Assert.All(new[] { Settings.UpdateUserSettingsContactAddress(contact), Settings.UpdateUserSettingsContactAdminInfo(contact), Settings.UpdateUserSettingsContactStuffInfo(contact) }, n => Assert.True(n >= 1));
            UserSettingsContact readContact = user.SettingsContact;
            Assert.Equal(new[] { "Ankara", "CEO", "Bob" }, new[] { readContact.City, readContact.AdminTitle, readContact.StuffName });
            // With no FTP row yet, the group reads back as an empty object with UserId 0.
            Assert.Equal(0, user.SettingsFtp.UserId);
            Assert.True(Settings.UpdateUserSettingsFtpInfo(new UserSettingsFtp { UserId = id, FtpAddress = "127.0.0.1", FtpPort = 2121, FtpUsername = "f", FtpPassword = "fp", FtpRoot = "/in" }) >= 1);
            Assert.Equal((2121, "/in"), (user.SettingsFtp.FtpPort, user.SettingsFtp.FtpRoot));
            Sql("UPDATE UserSettingsExternalLogin SET FtpPort=NULL WHERE UserId=@U", "@U", id);
            // After the port is nulled by SQL, the same property reads 22. The FTP group is read
            // again on each access, and a NULL port falls back to 22.
            Assert.Equal(22, user.SettingsFtp.FtpPort);
            DateTime start = new DateTime(2024, 5, 6, 7, 8, 9);
            // The subscription type is stored as a byte cast from EUserSubscriptionType, and the
            // start date reads back exactly.
            Assert.True(Settings.UpdateUserSettingsSubscription(new UserSettingsSubscription { UserId = id, AllInOneSubscriptionType = (byte)EUserSubscriptionType.Bronze, AllInOneSubscriptionStartDate = start }) >= 1);
            Assert.Equal(((byte)EUserSubscriptionType.Bronze, start), (user.SettingsSubscription.AllInOneSubscriptionType, user.SettingsSubscription.AllInOneSubscriptionStartDate));
            Assert.True(Settings.UpdateUserSettingsTcellLocationSms(new UserSettingsTcellLocationSms { UserId = id, LbsUser = "lbs", LbsPassword = "lp", ServiceUser = "su", ServicePassword = "sp", ProductId = "p1", ShortCode = "4545", VariantId = "v" }) >= 1);
            Assert.Equal("4545", user.SettingsTcellLocationSms.ShortCode);
            Assert.Equal(1, Settings.UserSettingsIYSOrg_InsertOrUpdate(new UserSettingsIYSOrgBrands { UserId = id, IsActive = true, BrandCode = 700123, IYSCode = 650001, SmsIsActive = true, SmsBrandCode = 1, SmsIYSCode = 2, SmsPermissionStatus = 3 }));
            // A second insert-or-update with a new brand code reports 1 and replaces the first
            // values. The count check then finds one row for the user.
            Assert.Equal(1, Settings.UserSettingsIYSOrg_InsertOrUpdate(new UserSettingsIYSOrgBrands { UserId = id, IsActive = true, BrandCode = 700124, IYSCode = 650001, SmsPermissionStatus = 4 }));
            UserSettingsIYSOrgBrands brand = user.UserSettingsIYSOrg;
            Assert.Equal(new[] { 700124, 4 }, new[] { brand.BrandCode, (int)brand.SmsPermissionStatus });
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM UserSettingsIYSOrgBrands WHERE UserId=@U", "@U", id));
            // Mistake: reading a group for a user with no row gives the defaults.
            Assert.Equal((0, 0), (Settings.GetUserSettingsOTP(int.MaxValue).UserId, Settings.UserSettingsIYSOrg_Get(int.MaxValue).BrandCode));
        }

        [Fact]
        public void CreditRecordsKeepTheTotals()
        {
            User user = NewUser();
            // One load of 150.00 and one expense of 40.50 are recorded, and the spend's record id
            // comes after the load's. Totals: load 150.00, expense 40.50, current 150.00 − 40.50 =
            // 109.50.
            int load = Users.Credits.AddCreditRecord(user.UserId, CreditType.CreditCard, true, "pay-1", "load", 150.00m);
            int spend = Users.Credits.AddCreditRecord(user.UserId, CreditType.MessageSend, false, null, "spend", 40.50m, true);
            Assert.True(spend > load);
            CreditResult result = Users.Credits.GetUserCreditResult(user.UserId);
            Assert.Equal(new[] { 150.00m, 40.50m, 109.50m }, new[] { result.Load, result.Expend, result.Current });
            // User.Credit of a prepaid ("K") user on an SMSPARK route group reads these totals; a second read keeps them.
            user.UserGroup = "K";
            Users.UpdateUser(user);
            // With group "K" and route group "smspark", User.Credit reads the credit records. Two
            // reads of Current both give 109.50.
            Assert.Equal(1, Settings.UpdateConfigSettings(new UserSettings { UserId = user.UserId, ConfigRouteGatewayGroup = "smspark" }));
            User prepaid = Users.GetUser(user.UserId);
            Assert.Equal((109.50m, 109.50m), (prepaid.Credit.Current, prepaid.Credit.Current));
            // A changed load takes the difference off LoadTotal and off the balance of this and every later record.
            Users.Credits.ChangeCreditRecord(load, 120.00m, " fixed");
            result = Users.Credits.GetUserCreditResult(user.UserId);
            Assert.Equal(new[] { 120.00m, 40.50m }, new[] { result.Load, result.Expend });
            DataTable rows = Sql("SELECT CreditValue, CreditResult, Comment FROM CreditRecords WHERE UserId=@U ORDER BY CreditRecordId", "@U", user.UserId);
            Assert.Equal(new object[] { 120.00m, 120.00m, "load fixed" }, rows.Rows[0].ItemArray);
            Assert.Equal(new object[] { 40.50m, 79.50m, "spend" }, rows.Rows[1].ItemArray);
            // Lowering the expense from 40.50 to 30.50 drops the expense total to 30.50 and raises
            // its record's balance by 10.00, from 79.50 to 89.50.
            Users.Credits.ChangeCreditRecord(spend, 30.50m, "");
            Assert.Equal(30.50m, Users.Credits.GetUserCreditResult(user.UserId).Expend);
            // A smaller expense raises the balance of its record.
            Assert.Equal(89.50m, Scalar("SELECT CreditResult FROM CreditRecords WHERE CreditRecordId=@I", "@I", spend));
            // Deleting the load record removes its row and its amount from the load total, leaving
            // load 0 and expense 30.50.
            Users.Credits.DeleteCreditRecord(load);
            result = Users.Credits.GetUserCreditResult(user.UserId);
            Assert.Equal(new[] { 0m, 30.50m }, new[] { result.Load, result.Expend });
            Assert.Null(Scalar("SELECT CreditRecordId FROM CreditRecords WHERE CreditRecordId=@I", "@I", load));
            // Mistake: a user with no credit records.
            CreditResult none = Users.Credits.GetUserCreditResult(int.MaxValue);
            Assert.Equal((0m, 0m, DateTime.MinValue), (none.Load, none.Expend, none.CalculateDate));
        }

        [Fact]
        public void OperatorCreditIsQueriedThroughTheRoutersGatewayOnlyWhenOld()
        {
            User user = NewUser();
            user.UserGroup = "K";
            Users.UpdateUser(user);
            UserSettingsTcell t = user.SettingsTcell;
            // The stored credit amount is given a query time ten minutes old.
            t.TurkcellKrediMA = 77.25m; t.TurkcellKrediLastQuery = DateTime.UtcNow.AddMinutes(-10);
            Assert.Equal(1, Settings.UpdateTurkcellCreditSettings(t));
            // Recent: the stored amount and its query time, no gateway asked.
            CreditResult recent = Users.Credits.GetTurkcellCredit(Users.GetUser(user.UserId));
            Assert.Equal(77.25m, recent.Load);
            Assert.InRange((recent.CalculateDate - t.TurkcellKrediLastQuery).TotalSeconds, -1, 1);
            // Old: the first gateway the router gives for /tr/gsm/532 in the user's group is asked.
            Assert.Equal("Smpp", MainSystem.Context.Gateway.Router.FindValidGateways("/tr/gsm/532", user.Settings.ConfigRouteGatewayGroup, "sms", Gateway.Messages.MessagePriority.Normal).Single());
            // Zeroing the query time makes the stored amount old. The next Credit read still shows
            // 77.25, with a CalculateDate within a minute of now.
            Assert.Equal(1, Settings.ZeroTurkcellCreditQueryTime(user.UserId));
            CreditResult queried = Users.GetUser(user.UserId).Credit;
            Assert.Equal(77.25m, queried.Current);
            Assert.True((DateTime.UtcNow - queried.CalculateDate).TotalMinutes < 1);
            // Mistake: a user whose group the router does not know has no gateway to ask.
            Assert.Equal(1, Settings.UpdateConfigSettings(new UserSettings { UserId = user.UserId, ConfigRouteGatewayGroup = "NoSuchGroup" }));
            // Once the route group is unknown to the router, the credit lookup throws
            // ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => Users.Credits.GetTurkcellCredit(Users.GetUser(user.UserId)));
        }

        [Fact]
        public void CouponCodeGivesTheUsersUnusedCode()
        {
            User user = NewUser();
            string code = Unique("C");
            // One used and one unused coupon are inserted for the user.
            Sql("INSERT INTO CouponCodes (UserId, Code, IsUsed, CreateDate) VALUES (@U, 'USED', 1, UTC_TIMESTAMP()), (@U, @C, 0, UTC_TIMESTAMP())", "@U", user.UserId, "@C", code);
            // Only the unused code comes back, together with the user's id.
            var coupon = Users.CouponCode.CouponCode_GetNotUsed(user.UserId, user.Telephone);
            Assert.Equal((code, false, user.UserId), (coupon.Code, coupon.IsUsed, coupon.UserId));
            // Mistake: a user with no coupons gets an empty one, never null.
            var none = Users.CouponCode.CouponCode_GetNotUsed(int.MaxValue, "");
            Assert.Equal((0, null), (none.Id, none.Code));
        }

        [Fact]
        public void OriginatorsAndBlacklistAreStoredPerUser()
        {
            User user = NewUser();
            // AddRange splits "FIRMA,,INFO," on commas and drops the empty pieces, so two
            // originators are stored. OTHER is added and removed again. No save call follows, yet
            // a fresh GetUser sees these changes, so each call writes at once.
            user.Originators.AddRange("FIRMA,,INFO,"); user.Originators.Add("OTHER"); user.Originators.Remove("OTHER");
            user.Blacklist.AddRange(new[] { "905321111111", "905322222222" });
            user.Blacklist.Remove("905322222222");
            User read = Users.GetUser(user.UserId);
            Assert.Equal(new[] { "FIRMA", "INFO" }, read.Originators.Originators.OrderBy(o => o));
            // An empty sender name is accepted, and of the two blacklisted numbers only the one
            // not removed remains.
            Assert.True(read.Originators.IsCanUse("FIRMA") && read.Originators.IsCanUse("") && read.Blacklist.IsExist("905321111111"));
            Assert.Equal(new[] { "905321111111" }, read.Blacklist.Addresses);
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM Originators WHERE UserId=@U", "@U", user.UserId));
            // Mistake: a sender name that is not the user's (the admin may use any).
            Assert.False(read.Originators.IsCanUse("BANK"));
            // The system admin may use a sender name that it never added.
            Assert.True(Authorize.SystemAdminUser.Originators.IsCanUse("BANK"));
        }

        [Fact]
        public void AddressesAndCountries()
        {
            User user = NewUser();
            // User.Address is the contact address, which has an empty City until one is saved.
            Assert.Equal((false, ""), (Users.Address.IsExist(user.UserId, AddressType.ContactAddress), user.Address.City));
            Address address = Users.Address.CreateAddress(user.UserId, AddressType.ContactAddress);
            address.City = "Istanbul"; address.Street = "Istiklal"; address.CountryCode = "TR";
            Users.Address.SaveAddress(address);
            // Saving the same address again updates its row. The count that follows finds one row
            // with AddressType 0 for the user.
            address.PostCode = "34000"; Users.Address.SaveAddress(address);
            Address read = Users.GetUser(user.UserId).Address;
            Assert.Equal(new[] { "Istanbul", "Istiklal", "34000" }, new[] { read.City, read.Street, read.PostCode });
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM Address WHERE UserId=@U AND AddressType=0", "@U", user.UserId));
            // The billing address created with the user exists but has an empty City.
            Assert.Equal("", Users.Address.GetAddress(user.UserId, AddressType.BillingAddress).City);
            var countries = Users.Address.Countrys;
            // Countries are looked up by code. An unknown code gives false from IsExist, by string
            // or by number, and GetCountry throws ItemNotFoundException.
            Assert.Equal(("Turkey", "90"), (countries.GetCountry("TR").CountryName, countries.GetCountry("TR").TelephoneCode));
            Assert.Contains(countries.GetAllCountrys(), c => c.CountryCode == "DE" && c.TimeZoneId == "Europe/Berlin");
            Assert.True(countries.IsExist("TR"));
            // Mistake: an unknown country code.
            Assert.False(countries.IsExist("XX") || countries.IsExist(999999));
            Assert.Throws<ItemNotFoundException>(() => countries.GetCountry("XX"));
        }

        [Fact]
        public void CrmRecordsAndDocuments()
        {
            User user = NewUser();
            CRMProvider crm = Users.CRMProvider;
            CRMRecord record = new CRMRecord { UserId = user.UserId, SupportUserId = SeedAdminId, RelationDate = new DateTime(2024, 3, 5, 9, 0, 0), RelationType = CRMRelationType.Phone, Title = "Call", Description = "Asked about credits" };
            // Multiplying by the sign of RecordId checks in one assertion that the insert reported
            // one row and set a positive RecordId.
            Assert.Equal(1, crm.InsertCRMRecord(record) * Math.Sign(record.RecordId));
            record.Title = "Call back";
            Assert.Equal(1, crm.UpdateCRMRecord(record));
            CRMRecord read = crm.ReadCRMRecord(record.RecordId);
            Assert.Equal(new object[] { "Call back", CRMRelationType.Phone, user.UserId }, new object[] { read.Title, read.RelationType, read.UserId });
            // The record's SupportUser resolves to the seed admin.
            Assert.Equal("3501-admin", crm.GetListCRMRecord_ByUserId(user.UserId).Single().SupportUser.UserHint);
            CRMDocument document = new CRMDocument { RecordId = record.RecordId, DocumentType = CRMDocumentType.File, DocumentName = "offer.pdf", DocumentPath = "crm/offer.pdf" };
            Assert.Equal(1, crm.InsertCRMDocument(document));
            document.DocumentName = "offer-2.pdf";
            // The document is updated through the UpdateCRMRecord overload that takes a
            // CRMDocument.
            Assert.Equal(1, crm.UpdateCRMRecord(document));
            Assert.Equal("offer-2.pdf", crm.ReadCRMDocument(document.DocumentId).DocumentName);
            Assert.Equal(CRMDocumentType.File, crm.GetListCRMDocument_ByRecordId(record.RecordId).Single().DocumentType);
            // Each delete reports one row, and afterwards both lists are empty.
            Assert.Equal((1, 1), (crm.DeleteCRMDocument(document.DocumentId), crm.DeleteCRMRecord(record)));
            Assert.Empty(crm.GetListCRMDocument_ByRecordId(record.RecordId));
            Assert.Empty(crm.GetListCRMRecord_ByUserId(user.UserId));
            // Mistake: a record that is gone reads back empty.
            Assert.Equal(0, crm.ReadCRMRecord(record.RecordId).RecordId);
        }

        [Fact]
        public void FileReportRequestIsQueued()
        {
            User user = NewUser();
            // A run-unique condition string lets the stored text be compared exactly.
            string condition = "{\"from\":\"" + Unique("c") + "\"}";
            FileReport report = new FileReport { UserId = user.UserId, ReportType = 2, ConditionExpression = condition };
            Assert.Equal(1, Users.FileReport.Create(report));
            DataTable rows = Sql("SELECT ReportType, ConditionExpression FROM FileReports WHERE UserId=@U", "@U", user.UserId);
            // Create reports one row. The fresh user then has exactly one queued report, holding
            // the given type and the condition text unchanged.
            Assert.Equal((1, 2, (object)condition), (rows.Rows.Count, Convert.ToInt32(rows.Rows[0]["ReportType"]), rows.Rows[0]["ConditionExpression"]));
        }
    }
}
