/*
 * Manages user accounts in the System database. It resolves users from text hints, loads and saves
 * them, handles pending registrations and resellers, and checks access rights. GetUserHintType
 * classifies a hint. IsUserExist turns the hint into a numeric user id, either through the
 * usrIsExist stored procedure or, for the Src_Msisdn form, a lookup in UserSettingsTcell; the
 * GetUser, GetUserDirect and GetUserId overloads and the authorization checks build on that id.
 * New accounts are built in memory by the Create methods and persisted by AddUser. Inside one
 * TransactionScope, AddUser creates home directories, inserts the row and adds default roles,
 * addresses and settings, then it may send an activation email. The class also builds its own set
 * of related sub-providers and exposes them through read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Web;
using CMFNET.CommonLibrary.Misc;
using SMSCenter.IYSOrg;
using SMSCenter.Users.Activation;
using SMSCenter.Users.Addresses;
using SMSCenter.Users.AgreementRequestForms;
using SMSCenter.Users.Configs;
using SMSCenter.Users.Credits;
using SMSCenter.Users.CRM;
using SMSCenter.Users.CouponCodes;
using SMSCenter.Users.DraftMessages;
using SMSCenter.Users.EmergencyDb;
using SMSCenter.Users.FileReport;
using SMSCenter.Users.PermissionDb;
using SMSCenter.Users.PermitRequestForms;
using SMSCenter.Users.Roles;
using SMSCenter.Users.UserNotification;
using SMSCenter.SystemClasses;
using SMSCenter.SystemClasses.Services;
using MainSystem;

namespace SMSCenter.Users
{
    /// <summary>
    /// Entry point for user-related work; Context, Log and the database helpers it calls are used
    /// here but not declared in this class.
    /// </summary>
    public class UserProvider : ServiceBase
    {
        /// <summary>
        /// Sub-providers owned by this instance; each is created once in the constructor and never
        /// reassigned, since all are readonly.
        /// </summary>
        private readonly CreditProvider credits;
        private readonly RoleProvider roles;
        private readonly AddressProvider address;
        private readonly UserSettingsProvider settingsProvider;
        private readonly CRMProvider crmProvider;
        private readonly ActivationManager activation;
        private readonly DraftMessageProvider draftMessage;
        private readonly DraftEmergencyMessageProvider draftEmergencyMessage;
        private readonly PermissionDbProvider permission;
        private readonly EmergencyDbProvider emergency;
        private readonly PermitRequestFormProvider _permitRequestForm;
        private readonly AgreementRequestFormProvider _agreementRequestForm;
        private readonly CouponCodeProvider _couponCodes;
        private readonly IYSOrgCityTownProvider _iysOrgCityTownProvider;
        private readonly FileReportProvider _fileReport;
        private readonly UserNotificationProvider _userNotificationProvider;

        /// <summary>
        /// Builds a fresh instance of every sub-provider, so two UserProvider objects never share
        /// these helpers through this code.
        /// </summary>
        public UserProvider()
            : base()
        {
            address = new AddressProvider();
            credits = new CreditProvider();
            roles = new RoleProvider();
            settingsProvider = new UserSettingsProvider();
            crmProvider = new CRMProvider();
            activation = new ActivationManager();
            draftMessage = new DraftMessageProvider();
            draftEmergencyMessage = new DraftEmergencyMessageProvider();
            permission = new PermissionDbProvider();
            emergency = new EmergencyDbProvider();
            _permitRequestForm = new PermitRequestFormProvider();
            _agreementRequestForm = new AgreementRequestFormProvider();
            _couponCodes = new CouponCodeProvider();
            _iysOrgCityTownProvider = new IYSOrgCityTownProvider();
            _fileReport = new FileReportProvider();
            _userNotificationProvider = new UserNotificationProvider();
        }

        /// <summary>
        /// Like every accessor below, returns the instance built in the constructor, so after
        /// construction it is never null.
        /// </summary>
        public DraftMessageProvider DraftMessages
        {
            get { return draftMessage; }
        }

        public DraftEmergencyMessageProvider DraftEmergencyMessages
        {
            get { return draftEmergencyMessage; }
        }

        public CreditProvider Credits
        {
            get { return credits; }
        }

        public RoleProvider Roles
        {
            get { return roles; }
        }

        public AddressProvider Address
        {
            get { return address; }
        }

        public UserSettingsProvider SettingsProvider
        {
            get { return settingsProvider; }
        }

        public CRMProvider CRMProvider
        {
            get { return crmProvider; }
        }

        public ActivationManager Activation
        {
            get { return activation; }
        }

        public PermissionDbProvider PermissionDb
        {
            get { return permission; }
        }

        public UserNotificationProvider UserNotificationProvider
        {
            get { return _userNotificationProvider; }
        }

        public EmergencyDbProvider EmergencyDb
        {
            get { return emergency; }
        }

        public PermitRequestFormProvider PermitRequestForm
        {
            get { return _permitRequestForm; }
        }

        public AgreementRequestFormProvider AgreementRequestForm
        {
            get { return _agreementRequestForm; }
        }

        public CouponCodeProvider CouponCode
        {
            get { return _couponCodes; }
        }

        public IYSOrgCityTownProvider IYSOrgCityTownProvider
        {
            get { return _iysOrgCityTownProvider; }
        }

        public FileReportProvider FileReport
        {
            get { return _fileReport; }
        }

        public UserHintType GetUserHintType(string userHint)
        {
            // Null or empty hints are Unknown, which makes IsUserExist answer false without
            // touching the database.
            if (String.IsNullOrEmpty(userHint)) return UserHintType.Unknown;

            // A leading '#' always settles the type here, even if the rest of the text would match
            // a later rule.
            if (userHint.StartsWith("#"))
            {
                int value;
                // Exactly ten characters means '#' plus nine characters that must parse as an
                // Int32; for example '#123456789' is a CustomerNumber, while '#42' is Unknown
                // because it is only three characters long.
                if (userHint.Length == 10 && Int32.TryParse(userHint.Substring(1), out value))
                {
                    return UserHintType.CustomerNumber;
                }
                else
                {
                    return UserHintType.Unknown;
                }
            }
            else if (userHint.Contains("@") && userHint.Contains("."))
            {
                if (userHint.Length >= 3)
                {
                    return UserHintType.Email;
                }

                return UserHintType.Unknown;
            }
            else if (userHint.Contains("-"))
            {
                // Empty pieces are dropped, so '-john' yields one piece and is Unknown, while
                // '12-ab-cd' yields three pieces whose first part parses, making it a
                // FullUserName.
                string[] array = userHint.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                int num;
                // Only the part before the first dash has to be a number; IsUserExist later splits
                // at that first dash into reseller id and user name.
                if (array.Length >= 2 && int.TryParse(array[0], out num))
                {
                    return UserHintType.FullUserName;
                }

                return UserHintType.Unknown;
            }
            else if (userHint.StartsWith("@@") || (userHint.StartsWith("532") && userHint.Length == 10))
            {
                // Two forms count as Src_Msisdn: a hint starting with '@@' (checked only after the
                // Email rule, so '@@x.y' is an Email) or a ten-character hint starting with '532';
                // the digits themselves are not checked.
                return UserHintType.Src_Msisdn;
            }
            else
            {
                return UserHintType.Unknown;
            }
        }

        /// <summary>
        /// Produces the 'resellerId-userName' form that GetUserHintType recognises as FullUserName;
        /// for example reseller 7 and 'john' give '7-john'.
        /// </summary>
        public string GetUserHintFullName(int resellerId, string userName)
        {
            return String.Format("{0}-{1}", resellerId, userName);
        }

        /// <summary>
        /// Accepts 4 to 50 ASCII letters or digits in any case; anything else, including spaces,
        /// dashes or an empty string, fails.
        /// </summary>
        public bool IsValidUserName(string userName)
        {
            // \z anchors the very end of the input, so unlike $ it does not allow a trailing
            // newline to slip through.
            string pattern = @"^([a-z]|[0-9]){4,50}\z";
            return Regex.IsMatch(userName, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        /// <summary>
        /// Wraps the id as a customer-number hint; the id 42 becomes '#42', which GetUserHintType
        /// calls Unknown because it is not ten characters, so this overload finds only users whose
        /// id has exactly nine digits.
        /// </summary>
        public bool IsUserExist(int userId)
        {
            return IsUserExist(String.Format("#{0}", userId));
        }

        /// <summary>
        /// Builds the 'resellerId-userName' hint; an empty userName gives '7-', which splits to one
        /// piece and is Unknown, so the answer is false.
        /// </summary>
        public bool IsUserExist(int resellerId, string userName)
        {
            return IsUserExist(GetUserHintFullName(resellerId, userName));
        }

        /// <summary>
        /// Convenience form of the out overload for callers that only need the yes or no answer.
        /// </summary>
        public bool IsUserExist(string userHint)
        {
            int userId;
            return IsUserExist(userHint, out userId);
        }

        /// <summary>
        /// Probes two stored procedures in turn with the same reseller id and user name and reports
        /// which one answers.
        /// </summary>
        public string IsUserExistAndHasBrandWithMultipleDb(int resellerId, string userName)
        {
            object obj;
            // CheckAgentServer6 is asked first; when it gives a non-null scalar the second
            // procedure is never called, so a user known to both returns 'Server6'.
            if ((obj = Context.Databases.System.ExecuteScalar("CheckAgentServer6", CommandType.StoredProcedure,
                new SqlParameter("@UserName", userName),
                new SqlParameter("@ResellerId", resellerId))) != null)
            {
                return "Server6";
            }
            else if ((obj = Context.Databases.System.ExecuteScalar("CheckAgentServer", CommandType.StoredProcedure,
                new SqlParameter("@UserName", userName),
                new SqlParameter("@ResellerId", resellerId))) != null)
            {
                return "Server1";
            }

            // Null means neither procedure gave a value for this reseller and user name.
            return null;
        }

        /// <summary>
        /// Core lookup behind every hint-based method: classifies the hint, rewrites it into the
        /// form the database expects, and returns the id through userId, which is 0 whenever the
        /// result is false.
        /// </summary>
        public bool IsUserExist(string userHint, out int userId)
        {
            // Empty input never reaches GetUserHintType or the database.
            if (String.IsNullOrEmpty(userHint))
            {
                userId = 0;
                return false;
            }

            // The stored procedure receives reseller id, the rewritten hint and the hint type
            // name, and returns the id through the output parameter @UserId.
            string query = "usrIsExist";
            SqlParameter resellerIdParameter = new SqlParameter("@ResellerId", SqlDbType.Int);
            SqlParameter userHintParameter = new SqlParameter("@UserHint", SqlDbType.VarChar, 100);
            SqlParameter hintTypeParameter = new SqlParameter("@HintType", SqlDbType.VarChar, 50);
            SqlParameter useridParameter = new SqlParameter("@UserId", SqlDbType.Int);
            useridParameter.Direction = ParameterDirection.Output;

            // resellerId stays 0 for every type except FullUserName.
            UserHintType hintType = GetUserHintType(userHint);
            int resellerId = 0;

            // Each case rewrites userHint; for example '#123456789' is sent as '123456789', and
            // '12-ab-cd' is sent as reseller 12 with user name 'ab-cd'.
            switch (hintType)
            {
                case UserHintType.Unknown:
                    {
                        // Clearing the hint makes the check further down skip the database call
                        // and return false.
                        userHint = String.Empty;
                        break;
                    }
                case UserHintType.FullUserName:
                    {
                        // A limit of two pieces keeps any later dashes inside the user name
                        // instead of splitting it further.
                        string[] splittedUserName = userHint.Split(new char[] { '-' }, 2);

                        resellerId = int.Parse(splittedUserName[0]);
                        userHint = splittedUserName[1];

                        break;
                    }
                case UserHintType.CustomerNumber:
                    {
                        // Drops the leading '#' so only the nine-character number is sent.
                        userHint = userHint.Substring(1);
                        break;
                    }
                case UserHintType.Src_Msisdn:
                    {
                        // The classification guarantees one of the first two branches applies:
                        // '@@' hints lose their prefix, while '532' hints are used whole; this
                        // path skips usrIsExist entirely and returns at once.
                        userId = GetUserIdFRomSrcMsisdn((userHint.StartsWith("@@") ? userHint.Substring(2) : (userHint.StartsWith("532") && userHint.Length == 10 ? userHint : "")));
                        return userId > 0;
                    }
            }

            // The enum name, such as 'CustomerNumber', is what the stored procedure receives as
            // @HintType.
            hintTypeParameter.Value = hintType.ToString();
            userHintParameter.Value = userHint;
            resellerIdParameter.Value = resellerId;

            // Only Unknown hints are empty at this point, because the other rewrites always leave
            // at least one character.
            if (userHint != String.Empty)
            {
                Context.Databases.System.ExecuteNonQuery(
                    query,
                    CommandType.StoredProcedure,
                    resellerIdParameter,
                    userHintParameter,
                    hintTypeParameter,
                    useridParameter);
                // The output value is read only after ExecuteNonQuery has run; an id of 0 or less
                // counts as not found.
                userId = (int)useridParameter.Value;
                return userId > 0;
            }

            // Unknown hint: no query, not found.
            userId = 0;
            return false;
        }

        /// <summary>
        /// Looks up the owner of a value stored in UserSettingsTcell.SMS_MSISDN; the parameter name
        /// username is misleading, since callers pass that value, not a user name.
        /// </summary>
        public int GetUserIdFRomSrcMsisdn(string username)
        {

            // The value is bound as a parameter; the query has no ORDER BY, so with several
            // matching rows which one comes first is up to SQL Server.
            string query = "Select UserId from [UserSettingsTcell] where SMS_MSISDN=@SMS_MSISDN";

            DataTable resultTable = Context.Databases.System
                .ExecuteDataTable(query, CommandType.Text, new SqlParameter("@SMS_MSISDN", username));
            // Returns the UserId of the first row, or 0 when nothing matches, which IsUserExist
            // treats as not found.
            if (resultTable.Rows.Count > 0)
            {
                return (int)resultTable.Rows[0]["UserId"];
            }

            return 0;
        }

        /// <summary>
        /// Returns every user whose Telephone equals phone exactly, or an empty list when none
        /// match; each id is then loaded separately through Context.Users.GetUser, so n matches
        /// cost n+1 queries.
        /// </summary>
        public List<User> GetUsersByMobilePhone(string phone)
        {
            var data = Context.Databases.System.ExecuteDataTable(
                "SELECT UserId FROM Users WHERE Telephone = @Phone",
                CommandType.Text,
                new SqlParameter("@Phone", phone));
            // The ids are copied into an array first, then each one is turned into a full User
            // object in the same order as the rows.
            return data.AsEnumerable().Select((dataRow, s) => dataRow.Field<int>("UserId")).ToArray().Select(id => Context.Users.GetUser(id)).ToList();
        }

        /// <summary>
        /// Same pattern as GetUsersByMobilePhone, but the match is on the Email column.
        /// </summary>
        public List<User> GetUsersByEmail(string email)
        {
            var data = Context.Databases.System.ExecuteDataTable(
                "SELECT UserId FROM Users WHERE Email=@Email",
                CommandType.Text,
                new SqlParameter("@Email", email));
            return data.AsEnumerable().Select((dataRow, s) => dataRow.Field<int>("UserId")).ToArray().Select(id => Context.Users.GetUser(id)).ToList();
        }

        /// <summary>
        /// Asks usrIsResellerExist through a bit output parameter; AddUser and
        /// GetResellerAdminUserId both rely on it before touching reseller data.
        /// </summary>
        public bool IsResselerExist(int resselerId)
        {
            SqlParameter isExistParameter = new SqlParameter("IsExist", SqlDbType.Bit);
            isExistParameter.Direction = ParameterDirection.Output;

            Context.Databases.System.ExecuteNonQuery(
                "usrIsResellerExist",
                CommandType.StoredProcedure,
                new SqlParameter("@ResellerId", resselerId),
                isExistParameter);

            // The bit output is read back and cast to bool once the procedure has run.
            return (bool)isExistParameter.Value;
        }

        /// <summary>
        /// Builds an unsaved, active user with defaults from Context.Variables; nothing reaches the
        /// database until AddUser is called.
        /// </summary>
        public User CreateUser(string userName, string passWord, int resellerId)
        {
            return new User()
            {
                UserName = userName,
                Password = passWord,
                IsActive = true,
                ResellerId = resellerId,
                IsClearPassWord = Context.Variables.IsClearPassWord,
                TimeZoneId = Context.Variables.DefaultTimeZoneId,
                Culture = Context.Variables.DefaultCulture
            };
        }

        /// <summary>
        /// The user name is fixed to ResellerDefaultUserName, and AddUser uses exactly that name to
        /// treat the account as a reseller admin; any user created with that name follows the
        /// reseller path.
        /// </summary>
        public User CreateResellerUser(string passWord, int resellerId)
        {
            return new User()
            {
                UserName = Context.Variables.ResellerDefaultUserName,
                IsActive = true,
                Password = passWord,
                ResellerId = resellerId,
                IsClearPassWord = Context.Variables.IsClearPassWord,
                TimeZoneId = Context.Variables.DefaultTimeZoneId,
                Culture = Context.Variables.DefaultCulture
            };
        }

        /// <summary>
        /// Builds an unsaved object marked IsPendingUser with only time zone, culture and password
        /// mode set; callers fill in the rest before AddPendingUser.
        /// </summary>
        public User CreatePendingUser()
        {
            return new User()
            {
                IsPendingUser = true,
                IsClearPassWord = Context.Variables.IsClearPassWord,
                TimeZoneId = Context.Variables.DefaultTimeZoneId,
                Culture = Context.Variables.DefaultCulture
            };
        }

        /// <summary>
        /// Persists a new user and returns its id; throws ResellerAlreadyExistException or
        /// UserAlreadyExistException before any directory or row is created if the account already
        /// exists.
        /// </summary>
        public int AddUser(User user)
        {
            // Reseller status is derived only from the user name, so a reseller admin is checked
            // per reseller id, while other users are checked by reseller id plus name.
            bool isReseller = user.UserName == Context.Variables.ResellerDefaultUserName;
            if (isReseller && IsResselerExist(user.ResellerId))
            {
                throw new ResellerAlreadyExistException(user.ResellerId);
            }
            else if (!isReseller && IsUserExist(user.ResellerId, user.UserName))
            {
                throw new UserAlreadyExistException(
                    String.Format("New user '{0}' is can't save.Reseller '{1}' already have a same user.",
                    user.UserName, user.ResellerId));
            }

            SqlConnection sqlConnection = Context.Databases.System.GetConnection() as SqlConnection;

            int userId;

            // Every database step below is meant to commit together; if any of them throws,
            // tran.Complete is skipped and the scope ends without committing.
            using (TransactionScope tran = new TransactionScope())
            {
                // The directories are created first; a failure while copying the reseller template
                // is rethrown and stops AddUser before the user row is inserted.
                createUserHomeDirectory(user.ResellerId, user.UserName, isReseller);

                // addUser returns the new id, which every following step needs.
                userId = addUser(user);
                // The config value is split on commas, so a value like 'A,B' gives the two role
                // names 'A' and 'B'.
                string defaultRoles = isReseller ?
                    Context.Variables.ResellerDefaultRoles :
                    Context.Variables.UserDefaultRoles;

                // This uses this instance's Roles, while the address and settings calls below go
                // through Context.Users, a provider that may be a different instance.
                Roles.SaveUserRoles(userId, defaultRoles.Split(','));

                // Every new user gets both a billing address and a shipping address, created from
                // the new id and saved right away.
                Address billAddress = Context.Users.Address.CreateAddress(userId, AddressType.BillingAddress);
                Address shipAddress = Context.Users.Address.CreateAddress(userId, AddressType.ShippingAddress);
                Context.Users.Address.SaveAddress(billAddress);
                Context.Users.Address.SaveAddress(shipAddress);

                // Reseller admins get admin settings, and other users get default settings tied to
                // their reseller admin.
                if (isReseller)
                {
                    Context.Users.SettingsProvider.InsertDefaultAdminUserSettings(userId);
                }
                else
                {
                    // Throws ResellerNotExistException when the reseller has no record, which
                    // aborts the scope after the user row was already inserted.
                    int resellerAdminUserId = Context.Users.GetResellerAdminUserId(user.ResellerId);
                    Context.Users.SettingsProvider.InsertDefaultUserSettings(userId, resellerAdminUserId);
                }

                // Every new user, reseller or not, also gets default Tcell settings.
                Context.Users.SettingsProvider.InsertDefaultTcellUserSettings(userId);

                // Marks the scope as successful; the commit happens when the using block disposes
                // it.
                tran.Complete();
            }

            // Activation runs after the transaction, so a failure here never removes the saved
            // user.
            if (user.IsNeedActivation)
            {
                try
                {
                    // A 10-character numeric secret hash and a 5-character uppercase security code
                    // are stored before the email is sent, so the email can refer to them.
                    string secretHash = StringUtils.CreateRandomString(10, StringUtils.AlphabetSet.NUMERIC);
                    string securityCode = StringUtils.CreateRandomString(5, StringUtils.AlphabetSet.UPPERCASE);

                    Context.Users.SettingsProvider.UpdateAccountActivationCodes(userId, secretHash, securityCode);
                    Activation.SendActivationEmail(userId);
                }
                catch (Exception ex)
                {
                    // Errors are only logged as a warning; the caller still receives the new id.
                    Log.Warn(String.Format(
                        "EX userprovider: E-mail activation couldn't be sent to user '#{0}'.",
                        userId), ex);
                }
            }

            // The id returned by usrAddUser, whether or not activation succeeded.
            return userId;
        }

        /// <summary>
        /// Writes every listed field of an existing user through usrUpdateUser, keyed by
        /// user.UserId; LastLoginDate is not sent.
        /// </summary>
        public void UpdateUser(User user)
        {
            SqlParameter userIdParameter = new SqlParameter("UserId", user.UserId);
            SqlParameter userNameParameter = new SqlParameter("UserName", user.UserName);
            // The password is sent exactly as held in the object, with no MD5 step like the one in
            // addUser, so it must already be in the stored form.
            SqlParameter passwordParameter = new SqlParameter("Password", user.Password);
            SqlParameter isClearPassWordParameter = new SqlParameter("IsClearPassWord", user.IsClearPassWord);
            SqlParameter userGroupParameter = new SqlParameter("UserGroup", user.UserGroup);
            SqlParameter nameParameter = new SqlParameter("Name", user.Name);
            SqlParameter surnameParameter = new SqlParameter("Surname", user.Surname);
            SqlParameter companyParameter = new SqlParameter("Company", user.Company);
            SqlParameter resellerIdParameter = new SqlParameter("ResellerId", user.ResellerId);
            SqlParameter timeZoneIdParameter = new SqlParameter("TimeZoneId", user.TimeZoneId);
            // An empty or null culture is replaced by the configured default, as addUser also
            // does.
            SqlParameter cultureParameter = new SqlParameter("Culture", String.IsNullOrEmpty(user.Culture) ? Context.Variables.DefaultCulture : user.Culture);
            SqlParameter countryCodeParameter = new SqlParameter("CountryCode", user.CountryCode);
            SqlParameter recipientCountryCodeParameter = new SqlParameter("RecipientCountryCode", user.RecipientCountryCode);
            SqlParameter genderParameter = new SqlParameter("Gender", (int)user.Gender);
            SqlParameter emailParameter = new SqlParameter("Email", user.Email);
            SqlParameter telephoneParameter = new SqlParameter("Telephone", user.Telephone);
            SqlParameter secretQuestionParameter = new SqlParameter("SecretQuestion", (int)user.SecretQuestion);
            SqlParameter secretQuestionTextParameter = new SqlParameter("SecretQuestionText", user.SecretQuestionText);
            SqlParameter secretAnswerParameter = new SqlParameter("SecretAnswer", user.SecretAnswer);
            // SqlDateTime cannot hold DateTime.MinValue, so MinValue is sent as SQL NULL, and
            // loadUser maps NULL back to MinValue; the same rule applies to the next three dates.
            SqlParameter birthDateParameter = new SqlParameter("BirthDate", user.BirthDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.BirthDate));
            SqlParameter createDateParameter = new SqlParameter("CreateDate", user.CreateDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.CreateDate));
            SqlParameter expireDateParameter = new SqlParameter("ExpireDate", user.ExpireDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.ExpireDate));
            SqlParameter suspendDateParameter = new SqlParameter("SuspendDate", user.SuspendDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.SuspendDate));
            SqlParameter isActiveParameter = new SqlParameter("IsActive", user.IsActive);
            SqlParameter isAgentParameter = new SqlParameter("IsAgent", user.IsAgent);
            SqlParameter mainUserIdParameter = new SqlParameter("MainUserId", user.MainUserId);


            // The parameters carry names without '@' and are matched to the procedure by those
            // names.
            Context.Databases.System.ExecuteNonQuery(
                "usrUpdateUser",
                CommandType.StoredProcedure,
                userIdParameter,
                userNameParameter,
                passwordParameter,
                isClearPassWordParameter,
                userGroupParameter,
                nameParameter,
                surnameParameter,
                companyParameter,
                resellerIdParameter,
                timeZoneIdParameter,
                cultureParameter,
                countryCodeParameter,
                recipientCountryCodeParameter,
                genderParameter,
                emailParameter,
                telephoneParameter,
                secretQuestionParameter,
                secretQuestionTextParameter,
                secretAnswerParameter,
                birthDateParameter,
                createDateParameter,
                expireDateParameter,
                suspendDateParameter,
                isActiveParameter,
                isAgentParameter,
                mainUserIdParameter);
        }

        /// <summary>
        /// Stores a registration in PendingUsers, not in Users, and returns the new PendingUserId;
        /// no duplicate check is made here.
        /// </summary>
        public int AddPendingUser(User user)
        {
            // Address fields go into flat Address_ columns of the same row; the batch ends by
            // selecting @@IDENTITY, the last identity value created in this session, as an int.
            string query = @"
            INSERT INTO PendingUsers
                       ([UserName]
                       ,[Password]
                       ,[Originators]
                       ,[UserGroup]
                       ,[Name]
                       ,[SurName]
                       ,[ResellerId]
                       ,[TimeZoneId]
                       ,[Culture]
                       ,[CountryCode]
                       ,[RecipientCountryCode]
                       ,[Gender]
                       ,[Email]
                       ,[Telephone]
                       ,[SecretQuestion]
                       ,[SecretQuestionText]
                       ,[SecretAnswer]
                       ,[BirthDate]
                       ,[CreateDate]
                       ,[ExpireDate]
                       ,[SuspendDate]
                       ,[LastLoginDate]
                       ,[IsActive]
                       ,[IsAgent]
                       ,[Address_AddressType]
                       ,[Address_Telephone]
                       ,[Address_Fax]
                       ,[Address_Street]
                       ,[Address_Area]
                       ,[Address_City]
                       ,[Address_PostCode]
                       ,[Address_TaxOffice]
                       ,[Address_TaxNo]
                       ,[Address_CountryCode])
                 VALUES
                       (@UserName
                       ,@Password
                       ,@Originators
                       ,@UserGroup
                       ,@Name
                       ,@SurName
                       ,@ResellerId
                       ,@TimeZoneId
                       ,@Culture
                       ,@CountryCode
                       ,@RecipientCountryCode
                       ,@Gender
                       ,@Email
                       ,@Telephone
                       ,@SecretQuestion
                       ,@SecretQuestionText
                       ,@SecretAnswer
                       ,@BirthDate
                       ,@CreateDate
                       ,@ExpireDate
                       ,@SuspendDate
                       ,@LastLoginDate
                       ,@IsActive
                       ,@IsAgent
                       ,@Address_AddressType
                       ,@Address_Telephone
                       ,@Address_Fax
                       ,@Address_Street
                       ,@Address_Area
                       ,@Address_City
                       ,@Address_PostCode
                       ,@Address_TaxOffice
                       ,@Address_TaxNo
                       ,@Address_CountryCode
                    );

                SELECT CAST(@@IDENTITY as int);
            ";

            // Originators are joined with commas, so ['A','B'] is stored as 'A,B', and CreateDate
            // is always the current UTC time, whatever user.CreateDate holds; user.Address must be
            // non-null because every Address_ column reads from it.
            return (int)Context.Databases.System.ExecuteScalar(query, CommandType.Text,
                new SqlParameter("@UserName", user.UserName),
                new SqlParameter("@Password", user.Password),
                new SqlParameter("@Originators", String.Join(",", user.Originators.Originators)),
                new SqlParameter("@UserGroup", user.UserGroup),
                new SqlParameter("@Name", user.Name),
                new SqlParameter("@SurName", user.Surname),
                new SqlParameter("@ResellerId", user.ResellerId),
                new SqlParameter("@TimeZoneId", user.TimeZoneId),
                new SqlParameter("@Culture", user.Culture),
                new SqlParameter("@CountryCode", user.CountryCode),
                new SqlParameter("@RecipientCountryCode", user.RecipientCountryCode),
                new SqlParameter("@Gender", (int)user.Gender),
                new SqlParameter("@Email", user.Email),
                new SqlParameter("@Telephone", user.Telephone),
                new SqlParameter("@SecretQuestion", (int)user.SecretQuestion),
                new SqlParameter("@SecretQuestionText", user.SecretQuestionText),
                new SqlParameter("@SecretAnswer", user.SecretAnswer),
                new SqlParameter("@BirthDate", user.BirthDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.BirthDate)),
                new SqlParameter("@CreateDate", DateTime.UtcNow),
                new SqlParameter("@ExpireDate", user.ExpireDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.ExpireDate)),
                new SqlParameter("@SuspendDate", user.SuspendDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.SuspendDate)),
                new SqlParameter("@LastLoginDate", user.LastLoginDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.LastLoginDate)),
                new SqlParameter("@IsActive", user.IsActive),
                new SqlParameter("@IsAgent", user.IsAgent),
                new SqlParameter("@Address_AddressType", (int)user.Address.AddressType),
                new SqlParameter("@Address_Telephone", user.Address.Telephone),
                new SqlParameter("@Address_Fax", user.Address.Fax),
                new SqlParameter("@Address_Street", user.Address.Street),
                new SqlParameter("@Address_Area", user.Address.Area),
                new SqlParameter("@Address_City", user.Address.City),
                new SqlParameter("@Address_PostCode", user.Address.PostCode),
                new SqlParameter("@Address_TaxOffice", user.Address.TaxOffice),
                new SqlParameter("@Address_TaxNo", user.Address.TaxNo),
                new SqlParameter("@Address_CountryCode", user.Address.CountryCode));
        }

        /// <summary>
        /// Rebuilds a User from a PendingUsers row; throws ItemNotFoundException when the id is
        /// unknown, and UserId is never set, so it keeps the value new User() gives it.
        /// </summary>
        public User GetPendingUser(int pendingUserId)
        {
            User user = new User();

            Context.Databases.System.ExecuteReader(
                "SELECT * FROM PendingUsers WHERE PendingUserId=@PendingUserId",
                CommandType.Text,
                CommandBehavior.Default,
                new[] { new SqlParameter("@PendingUserId", pendingUserId) },
                reader =>
                {
                    // Only the first row is read; the exception is raised inside the reader
                    // callback and passes out through ExecuteReader.
                    if (!reader.Read())
                        throw new ItemNotFoundException(String.Format("Pending user '{0}' can't found.",
                            pendingUserId), typeof(User));

                    user.IsPendingUser = true;
                    user.UserName = (string)reader["UserName"];
                    user.Password = (string)reader["Password"];

                    // Reverses the comma join of AddPendingUser with empty pieces dropped, so
                    // 'A,B' becomes ['A','B'] and an empty column adds nothing.
                    foreach (string item in ((string)reader["Originators"]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        user.Originators.Add(item);
                    }

                    user.UserGroup = (string)reader["UserGroup"];
                    user.Name = (string)reader["Name"];
                    user.Surname = (string)reader["Surname"];
                    user.ResellerId = (int)reader["ResellerId"];
                    user.TimeZoneId = (string)reader["TimeZoneId"];
                    user.Culture = (string)reader["Culture"];
                    user.CountryCode = (string)reader["CountryCode"];
                    // Only RecipientCountryCode and SecretQuestionText fall back to '' on NULL;
                    // the other text columns are cast directly.
                    user.RecipientCountryCode = reader["RecipientCountryCode"] == DBNull.Value ? "" : (string)reader["RecipientCountryCode"];
                    user.Gender = (Gender)(int)reader["Gender"];
                    user.Email = (string)reader["Email"];
                    user.Telephone = (string)reader["Telephone"];
                    user.SecretQuestion = (SecretQuestion)(int)reader["SecretQuestion"];
                    user.SecretQuestionText = reader["SecretQuestionText"] == DBNull.Value ? "" : (string)reader["SecretQuestionText"];
                    user.SecretAnswer = (string)reader["SecretAnswer"];
                    user.BirthDate = reader["BirthDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["BirthDate"];
                    user.CreateDate = reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["CreateDate"];
                    user.ExpireDate = reader["ExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["ExpireDate"];
                    user.SuspendDate = reader["SuspendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["SuspendDate"];
                    user.LastLoginDate = reader["LastLoginDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["LastLoginDate"];
                    user.IsActive = (bool)reader["IsActive"];
                    // IsAgent stays null when the column is NULL, otherwise it holds the stored
                    // bool.
                    user.IsAgent = reader["IsAgent"] == DBNull.Value ? (bool?)null : (bool)reader["IsAgent"];
                    user.Address.AddressType = (AddressType)reader["Address_AddressType"];
                    user.Address.Telephone = (string)reader["Address_Telephone"];
                    user.Address.Fax = (string)reader["Address_Fax"];
                    user.Address.Street = (string)reader["Address_Street"];
                    user.Address.Area = (string)reader["Address_Area"];
                    user.Address.City = (string)reader["Address_City"];
                    user.Address.PostCode = (string)reader["Address_PostCode"];
                    user.Address.TaxOffice = (string)reader["Address_TaxOffice"];
                    user.Address.TaxNo = (string)reader["Address_TaxNo"];
                    user.Address.CountryCode = (string)reader["Address_CountryCode"];
                });

            // Reached only when a row was found, because the callback throws otherwise.
            return user;
        }

        public void ChangePassword(string UserHint, string password, bool isClear)
        {

        }

        /// <summary>
        /// Plain alias of GetUserDirect; no existence check is made for a numeric id.
        /// </summary>
        public User GetUser(int userId)
        {
            return GetUserDirect(userId);
        }

        /// <summary>
        /// Builds the 'resellerId-userName' hint, as GetUserHintFullName does, and resolves it
        /// through the string overload.
        /// </summary>
        public User GetUser(string userName, int resellerId)
        {
            return GetUser(String.Format("{0}-{1}", resellerId, userName));
        }

        /// <summary>
        /// Resolves the hint through IsUserExist and loads that user, or throws
        /// UserNotExistException naming the hint.
        /// </summary>
        public User GetUser(string userHint)
        {
            int userId;
            if (IsUserExist(userHint, out userId))
            {
                return GetUser(userId);
            }
            else
            {
                throw new UserNotExistException(userHint);
            }
        }

        /// <summary>
        /// Loads straight from Users by id; when no row matches, the returned object keeps the
        /// values new User() gives it, since nothing is copied into it.
        /// </summary>
        public User GetUserDirect(int userId)
        {
            User user = new User();
            // loadUser fills the object passed in, so this object is the one returned.
            loadUser(userId, user);
            return user;
        }

        /// <summary>
        /// Same hint building as GetUser(string, int).
        /// </summary>
        public User GetUserDirect(string userName, int resellerId)
        {
            return GetUserDirect(String.Format("{0}-{1}", resellerId, userName));
        }

        /// <summary>
        /// Same resolution as GetUser(string); both end in GetUserDirect(int).
        /// </summary>
        public User GetUserDirect(string userHint)
        {
            int userId;
            if (IsUserExist(userHint, out userId))
            {
                return GetUserDirect(userId);
            }
            else
            {
                throw new UserNotExistException(userHint);
            }
        }

        /// <summary>
        /// Builds the 'resellerId-userName' hint for GetUserId(string).
        /// </summary>
        public int GetUserId(int resellerId, string userName)
        {
            return GetUserId(String.Format("{0}-{1}", resellerId, userName));
        }

        /// <summary>
        /// Returns the resolved id, or throws UserNotExistException instead of returning 0.
        /// </summary>
        public int GetUserId(string userHint)
        {
            int userId;
            if (IsUserExist(userHint, out userId))
            {
                return userId;
            }
            else
            {
                throw new UserNotExistException(userHint);
            }
        }

        /// <summary>
        /// Finds the admin account of a reseller, the one AddUser created under
        /// ResellerDefaultUserName.
        /// </summary>
        public int GetResellerAdminUserId(int resellerId)
        {
            // A missing reseller throws ResellerNotExistException before the procedure runs.
            if (!IsResselerExist(resellerId))
            {
                throw new ResellerNotExistException(resellerId);
            }

            // Output parameter through which usrGetResellerAdminUserId returns the id.
            SqlParameter resellerAdminUserIdParameter = new SqlParameter("@UserId", SqlDbType.Int);
            resellerAdminUserIdParameter.Direction = ParameterDirection.Output;

            Context.Databases.System.ExecuteNonQuery(
                "usrGetResellerAdminUserId",
                CommandType.StoredProcedure,
                resellerAdminUserIdParameter,
                new SqlParameter("@ResellerId", resellerId),
                new SqlParameter("@DefaultResellerName", Context.Variables.ResellerDefaultUserName));

            // Read after the call, once the procedure has set the output.
            return (int)resellerAdminUserIdParameter.Value;
        }

        /// <summary>
        /// Returns a one-column table of distinct reseller ids that have at least one active user,
        /// in ascending order; nolock lets the read see uncommitted rows.
        /// </summary>
        public DataTable GetResellerIds()
        {
            // GROUP BY on the single selected column acts as DISTINCT here.
            return Context.Databases.System.ExecuteDataTable(
                "SELECT ResellerId FROM Users (nolock) WHERE IsActive='1' GROUP BY ResellerId ORDER BY ResellerId ASC",
                CommandType.Text,
                null);
        }

        /// <summary>
        /// Returns the User_SubUsers result for the given user as a table, unchanged.
        /// </summary>
        public DataTable GetSubUsers(int userId)
        {
            return Context.Databases.System.ExecuteDataTable(
                "User_SubUsers",
                CommandType.StoredProcedure, new SqlParameter("@UserId", userId));
        }

        /// <summary>
        /// True when User_HasSubUsers returns a count greater than zero.
        /// </summary>
        public bool HasSubUsers(int userId)
        {
            // The scalar is cast straight to int before the comparison.
            return (int)Context.Databases.System.ExecuteScalar(
                "User_HasSubUsers",
                CommandType.StoredProcedure,
                new SqlParameter("@UserId", userId)) > 0;
        }

        /// <summary>
        /// Grants access in this order: identical hint text, admin requester, reseller requester
        /// with the same ResellerId as the target, then same resolved user id; anything else is
        /// false.
        /// </summary>
        public bool IsHaveAuthorization(string requestUserHint, string targetUserHint)
        {
            // Identical hint strings pass without any database call, even if neither user exists.
            if (requestUserHint == targetUserHint) return true;

            User requestUser = GetUser(requestUserHint);

            // Admins pass before the target is loaded, so an unknown target hint does not stop
            // them.
            if (requestUser.Role.IsInRole(Role.Admins)) return true;

            // An unknown hint makes GetUser throw UserNotExistException, so such calls throw
            // instead of returning false.
            User targetUser = GetUser(targetUserHint);

            // A reseller may reach any user that carries the same ResellerId.
            if (requestUser.Role.IsInRole(Role.Resellers) &&
                requestUser.ResellerId == targetUser.ResellerId) return true;

            // Covers two different hints for the same account, such as '#123456789' and '5-john'
            // resolving to one id.
            if (requestUser.UserId == targetUser.UserId) return true;

            return false;
        }

        /// <summary>
        /// True only for requesters in Role.Admins; an unknown hint throws from GetUser.
        /// </summary>
        public bool IsHaveAdminAuthorization(string requestUserHint)
        {
            User requestUser = GetUser(requestUserHint);

            if (requestUser.Role.IsInRole(Role.Admins)) return true;

            return false;
        }

        /// <summary>
        /// Turns a false from IsHaveAuthorization into SecurityViolationException; errors from
        /// GetUser pass through unchanged.
        /// </summary>
        public void EnsureHaveAuthorization(string requestUserHint, string targetUserHint)
        {
            if (!IsHaveAuthorization(requestUserHint, targetUserHint))
            {
                // The message includes the client IP from HttpContext.Current; outside a web
                // request Current is null, so the message cannot be built.
                throw new SecurityViolationException(
                    String.Format("User '{0}' has tried to access. TargetUser: '{1}' IP: '{2}'.",
                    requestUserHint, targetUserHint, HttpContext.Current.Request.UserHostAddress));
            }
        }

        /// <summary>
        /// Admin-only version of EnsureHaveAuthorization, with the same HttpContext requirement
        /// when it fails.
        /// </summary>
        public void EnsureHaveAdminAuthorization(string requestUserHint)
        {
            if (!IsHaveAdminAuthorization(requestUserHint))
            {
                throw new SecurityViolationException(
                    String.Format("User '{0}' has tried to admin access. IP: '{1}'.",
                    requestUserHint, HttpContext.Current.Request.UserHostAddress));
            }

        }

        /// <summary>
        /// Inserts the Users row through usrAddUser and returns the id set in its UserId output
        /// parameter; called only from AddUser, inside its transaction.
        /// </summary>
        private int addUser(User user)
        {
            // The MD5 hash of the password is always computed, but it is stored only when the
            // account does not keep clear passwords.
            string operatorPassword = CryptographyUtils.MD5Hash(user.Password);

            SqlParameter userIdParameter = new SqlParameter("UserId", SqlDbType.Int);
            userIdParameter.Direction = ParameterDirection.Output;
            SqlParameter isNeedActivationParameter = new SqlParameter("IsNeedActivation", user.IsNeedActivation);
            SqlParameter userNameParameter = new SqlParameter("UserName", user.UserName);
            // With IsClearPassWord true the plain password is stored; otherwise its MD5 hash from
            // above is stored.
            SqlParameter passwordParameter = new SqlParameter("Password", user.IsClearPassWord ? user.Password : operatorPassword);
            SqlParameter isClearPassWordParameter = new SqlParameter("IsClearPassWord", user.IsClearPassWord);
            SqlParameter userGroupParameter = new SqlParameter("UserGroup", user.UserGroup);
            SqlParameter nameParameter = new SqlParameter("Name", user.Name);
            SqlParameter surnameParameter = new SqlParameter("Surname", user.Surname);
            SqlParameter companyParameter = new SqlParameter("Company", user.Company);
            SqlParameter resellerIdParameter = new SqlParameter("ResellerId", user.ResellerId);
            SqlParameter timeZoneIdParameter = new SqlParameter("TimeZoneId", user.TimeZoneId);
            SqlParameter cultureParameter = new SqlParameter("Culture", String.IsNullOrEmpty(user.Culture) ? Context.Variables.DefaultCulture : user.Culture);
            SqlParameter countryCodeParameter = new SqlParameter("CountryCode", user.CountryCode);
            SqlParameter recipientCountryCodeParameter = new SqlParameter("RecipientCountryCode", user.RecipientCountryCode);
            SqlParameter genderParameter = new SqlParameter("Gender", (int)user.Gender);
            SqlParameter emailParameter = new SqlParameter("Email", user.Email);
            SqlParameter telephoneParameter = new SqlParameter("Telephone", user.Telephone);
            SqlParameter secretQuestionParameter = new SqlParameter("SecretQuestion", user.SecretQuestion);
            SqlParameter secretQuestionTextParameter = new SqlParameter("SecretQuestionText", user.SecretQuestionText);
            SqlParameter secretAnswerParameter = new SqlParameter("SecretAnswer", user.SecretAnswer);
            SqlParameter birthDateParameter = new SqlParameter("BirthDate", user.BirthDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.BirthDate));
            SqlParameter createDateParameter = new SqlParameter("CreateDate", user.CreateDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.CreateDate));
            SqlParameter expireDateParameter = new SqlParameter("ExpireDate", user.ExpireDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.ExpireDate));
            SqlParameter suspendDateParameter = new SqlParameter("SuspendDate", user.SuspendDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.SuspendDate));
            // Unlike UpdateUser, this insert also sends LastLoginDate, with the same
            // MinValue-to-NULL rule.
            SqlParameter lastLoginDateParameter = new SqlParameter("LastLoginDate", user.LastLoginDate == DateTime.MinValue ? SqlDateTime.Null : new SqlDateTime(user.LastLoginDate));
            SqlParameter isActiveParameter = new SqlParameter("IsActive", user.IsActive);
            SqlParameter isAgentParameter = new SqlParameter("IsAgent", user.IsAgent);
            SqlParameter mainUserIdParameter = new SqlParameter("MainUserId", user.MainUserId);

            Context.Databases.System.ExecuteNonQuery(
                "usrAddUser",
                CommandType.StoredProcedure,
                userIdParameter,
                isNeedActivationParameter,
                userNameParameter,
                passwordParameter,
                isClearPassWordParameter,
                userGroupParameter,
                nameParameter,
                surnameParameter,
                companyParameter,
                resellerIdParameter,
                timeZoneIdParameter,
                cultureParameter,
                countryCodeParameter,
                recipientCountryCodeParameter,
                genderParameter,
                emailParameter,
                telephoneParameter,
                secretQuestionParameter,
                secretQuestionTextParameter,
                secretAnswerParameter,
                birthDateParameter,
                createDateParameter,
                expireDateParameter,
                suspendDateParameter,
                lastLoginDateParameter,
                isActiveParameter,
                isAgentParameter,
                mainUserIdParameter
                );

            // The id comes back through the output parameter after the procedure has run.
            return (int)userIdParameter.Value;
        }

        /// <summary>
        /// Copies home-directory templates for a new account and returns the user home path.
        /// </summary>
        private string createUserHomeDirectory(int resellerId, string userName, bool isReseller)
        {
            string resellerHomePath = Context.Paths.GetResellerHomePath(resellerId);
            string userHomePath = Context.Paths.GetUserHomePath(resellerId, userName);

            // Only a reseller admin gets the reseller home, copied from the shared reseller
            // template under Context.Paths.Data.
            if (isReseller)
            {
                string resellerHomeTemplatePath = Path.Combine(Context.Paths.Data, @"homeTemplates\reseller.home.template");
                try
                {
                    // Failure here is logged and rethrown, which stops AddUser before any database
                    // work.
                    Context.Paths.CopyDirectory(resellerHomeTemplatePath, resellerHomePath, true);
                }
                catch (Exception ex)
                {
                    Log.Error("EX userprovider: Reseller home directory couldn't be created.", ex);
                    throw;
                }
            }

            // Two sources feed each user home: the shared template under Data, then the reseller's
            // own template under its system folder.
            string userHomeTemplatePath = Path.Combine(Context.Paths.Data, @"homeTemplates\user.home.template");
            string userTemplateResellerHomePath = Path.Combine(resellerHomePath, @"system\user.home.template");

            try
            {
                // The shared template is copied before the reseller's, so the reseller copy is
                // applied second into the same directory.
                Context.Paths.CopyDirectory(userHomeTemplatePath, userHomePath, true);
                Context.Paths.CopyDirectory(userTemplateResellerHomePath, userHomePath, true);
            }
            catch (Exception ex)
            {
                // Failures in the user copies are only logged, so AddUser carries on without the
                // directory.
                Log.Error("EX userprovider: User home directory couldn't be created.", ex);
            }

            // The path is returned whether or not the copies succeeded.
            return userHomePath;
        }

        /// <summary>
        /// Fills the given User from the Users row for userId; reading uses nolock, so it may see
        /// uncommitted data.
        /// </summary>
        private void loadUser(int userId, User user)
        {
            // Only the first row returned is read into the object.
            Context.Databases.System.ExecuteReader(
                "SELECT * FROM Users (nolock) WHERE UserId=@UserId;",
                CommandType.Text,
                CommandBehavior.Default,
                new[] { new SqlParameter("@UserId", userId) },
                reader =>
                {
                    // Assigning null only changes the captured parameter, so when no row matches,
                    // the caller's object is left as it was constructed.
                    if (!reader.Read())
                    {
                        user = null;
                        return;
                    }

                    user.IsPendingUser = false;
                    user.UserId = (int)reader["UserId"];
                    user.UserName = (string)reader["UserName"];
                    user.Password = (string)reader["Password"];
                    user.IsClearPassWord = (bool)reader["IsClearPassWord"];
                    user.UserGroup = (string)reader["UserGroup"];
                    user.Name = (string)reader["Name"];
                    user.Surname = (string)reader["Surname"];
                    user.Company = (string)reader["Company"];
                    user.ResellerId = (int)reader["ResellerId"];
                    user.TimeZoneId = (string)reader["TimeZoneId"];
                    user.Culture = (string)reader["Culture"];
                    user.CountryCode = (string)reader["CountryCode"];
                    user.RecipientCountryCode = reader["RecipientCountryCode"] == DBNull.Value ? "" : (string)reader["RecipientCountryCode"];
                    user.Gender = (Gender)(int)reader["Gender"];
                    user.Email = (string)reader["Email"];
                    user.Telephone = (string)reader["Telephone"];
                    user.SecretQuestion = (SecretQuestion)(int)reader["SecretQuestion"];
                    user.SecretQuestionText = reader["SecretQuestionText"] == DBNull.Value ? "" : (string)reader["SecretQuestionText"];
                    user.SecretAnswer = (string)reader["SecretAnswer"];
                    user.BirthDate = reader["BirthDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["BirthDate"];
                    user.CreateDate = reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["CreateDate"];
                    user.ExpireDate = reader["ExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["ExpireDate"];
                    user.SuspendDate = reader["SuspendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["SuspendDate"];
                    user.LastLoginDate = reader["LastLoginDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["LastLoginDate"];
                    user.IsActive = (bool)reader["IsActive"];
                    user.IsAgent = reader["IsAgent"] == DBNull.Value ? (bool?)null : (bool)reader["IsAgent"];
                    // A NULL MainUserId becomes 0, and UpdateUser and addUser send this field back
                    // as MainUserId.
                    user.MainUserId = reader["MainUserId"] == DBNull.Value ? 0 : (int)reader["MainUserId"];
                    // The MailToSms column fills MailToSmsAddress, with NULL read as an empty
                    // string.
                    user.MailToSmsAddress = reader["MailToSms"] == DBNull.Value ? "" : (string)reader["MailToSms"];
                });
        }

        /// <summary>
        /// Loads a user only if the id and the group both match; when they don't, the result has
        /// UserId 0 rather than being null or throwing.
        /// </summary>
        public User loadUserByGroup(int userId, string userGroup)
        {
            User user = new User();

            // Unlike loadUser, this query has no nolock hint, and both values are bound as
            // parameters.
            Context.Databases.System.ExecuteReader(
                "Select * from Users where (UserId = @UserId) AND UserGroup = @UserGroup",
                CommandType.Text,
                CommandBehavior.Default,
                new[] { new SqlParameter("@UserId", userId), new SqlParameter("@UserGroup", userGroup) },
                reader =>
                {
                    // Setting UserId to 0 on the shared object is what tells the caller that no
                    // row matched.
                    if (!reader.Read())
                    {
                        user.UserId = 0;
                        return;
                    }

                    user.IsPendingUser = false;
                    user.UserId = (int)reader["UserId"];
                    user.UserName = (string)reader["UserName"];
                    user.Password = (string)reader["Password"];
                    user.IsClearPassWord = (bool)reader["IsClearPassWord"];
                    user.UserGroup = (string)reader["UserGroup"];
                    user.Name = (string)reader["Name"];
                    user.Surname = (string)reader["Surname"];
                    user.Company = (string)reader["Company"];
                    user.ResellerId = (int)reader["ResellerId"];
                    user.TimeZoneId = (string)reader["TimeZoneId"];
                    user.Culture = (string)reader["Culture"];
                    user.CountryCode = (string)reader["CountryCode"];
                    user.RecipientCountryCode = reader["RecipientCountryCode"] == DBNull.Value ? "" : (string)reader["RecipientCountryCode"];
                    user.Gender = (Gender)(int)reader["Gender"];
                    user.Email = (string)reader["Email"];
                    user.Telephone = (string)reader["Telephone"];
                    user.SecretQuestion = (SecretQuestion)(int)reader["SecretQuestion"];
                    user.SecretQuestionText = reader["SecretQuestionText"] == DBNull.Value ? "" : (string)reader["SecretQuestionText"];
                    user.SecretAnswer = (string)reader["SecretAnswer"];
                    user.BirthDate = reader["BirthDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["BirthDate"];
                    user.CreateDate = reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["CreateDate"];
                    user.ExpireDate = reader["ExpireDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["ExpireDate"];
                    user.SuspendDate = reader["SuspendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["SuspendDate"];
                    user.LastLoginDate = reader["LastLoginDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["LastLoginDate"];
                    user.IsActive = (bool)reader["IsActive"];
                    user.IsAgent = reader["IsAgent"] == DBNull.Value ? (bool?)null : (bool)reader["IsAgent"];
                    user.MainUserId = reader["MainUserId"] == DBNull.Value ? 0 : (int)reader["MainUserId"];
                    user.MailToSmsAddress = reader["MailToSms"] == DBNull.Value ? "" : (string)reader["MailToSms"];
                });

            // Callers must check UserId, because an object is always returned.
            return user;
        }
    }
}
