/*
 * Authenticates users against the user store and runs the account actions around it: suspension,
 * password and phone changes, and session lookup. A login request goes through GetAuthorize, which
 * checks the service state, that the user exists, suspension via GetUserStatus, the client
 * address, API permission and the password via UserPassWordIsValid. It counts bad passwords and
 * can suspend the account through SuspendUser. On success it records login data and can open a
 * session in the owned SessionManager, whose id later calls may present instead of credentials.
 * The constructor requires the configured system user to resolve, and that user's id backs
 * SystemAdminUser and AuthorizeMe.
 */
using System;
using System.Web.SessionState;
using System.ServiceModel;
using System.Data.SqlClient;
using System.Data;
using System.Data.SqlTypes;
using System.Net;
using System.Security.Principal;
using System.Threading;
using log4net;
using CMFNET.CommonLibrary.Misc;
using SMSCenter.Authorizes;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Utils;

namespace SMSCenter.Authorizes
{
    public class AuthorizeManager : Service
    {
        /// <summary>
        /// Resolved once in the constructor from the configured system user; SystemAdminUser looks
        /// the user up again by this id on every read.
        /// </summary>
        protected readonly int m_SystemAdminUserId;
        /// <summary>
        /// This host's addresses, filled once at construction by GetLocalIpAddress and matched by
        /// IsLocalIpAddress along with the loopback literals.
        /// </summary>
        protected readonly SerializableList<string> m_LocalIpAddress;
        /// <summary>
        /// Owns every session issued by this manager; sessions exist only in its memory.
        /// </summary>
        protected readonly SessionManager m_SessionManager;

        public object lockObject = new object();

        #region |  Public Methods  |

        public AuthorizeManager()
        {
            // The system user must be written as a full user name in the configuration and must
            // exist. Either failure throws, so the manager cannot be built without a resolvable
            // system user.
            if (MainSystem.Context.Users.GetUserHintType(MainSystem.Context.Variables.SystemUser) != UserHintType.FullUserName)
            {
                throw new ApplicationException("SystemUser must declare FullUserName in configFile.");
            }
            else if (!MainSystem.Context.Users.IsUserExist(MainSystem.Context.Variables.SystemUser, out m_SystemAdminUserId))
            {
                throw new ApplicationException(string.Format("SystemUser (#{0}) not exist.", MainSystem.Context.Variables.SystemUser));
            }

            m_SessionManager = new SessionManager();
            m_LocalIpAddress = new SerializableList<string>();

            GetLocalIpAddress();
        } // Constructor Sonu

        public User SystemAdminUser
        {
            get { return MainSystem.Context.Users.GetUser(m_SystemAdminUserId); }
        } // SystemAdminSonu

        #endregion

        #region |  Public Actions  |

        public void SuspendUser(int userId, int? minutes, string reason)
        {
            DateTime suspendDate;
            // A null minutes value means an open-ended suspension: the date stays
            // DateTime.MinValue and is stored as SQL NULL. For example, minutes = 30 stores the
            // current UTC time plus 30 minutes, and once that time has passed GetUserStatus no
            // longer reports the user as suspended.
            if (minutes.HasValue)
                suspendDate = DateTime.UtcNow.AddMinutes(minutes.Value);
            else
                suspendDate = DateTime.MinValue;

            MainSystem.Context.Databases.System.ExecuteNonQuery(
                @"UPDATE TOP(1) Users SET IsActive=0, SuspendDate=@SuspendDate WHERE UserId=@UserId",
                CommandType.Text,
                new SqlParameter("@UserId", userId),
                new SqlParameter("@SuspendDate",
                                       (suspendDate == DateTime.MinValue) ? SqlDateTime.Null : (SqlDateTime)suspendDate));

            // Copies the new date onto the user object from the user store and saves the reason,
            // which GetUserStatus returns as the description while the suspension lasts.
            User user = MainSystem.Context.Users.GetUser(userId);
            user.SuspendDate = suspendDate;
            MainSystem.Context.Users.SettingsProvider.UpdateSuspendSubject(user.UserId, reason);
            Log.InfoFormat("-- Authorization: User '{0}' has been suspended. Reason: '{1}'.", userId, reason);
        } // SuspendUser Sonu

        public void UnSuspendUser(int userId)
        {
            MainSystem.Context.Databases.System.ExecuteNonQuery(
                @"UPDATE TOP(1) Users SET IsActive=1, SuspendDate=NULL WHERE UserId=@UserId",
                CommandType.Text,
                new SqlParameter("@UserId", userId));

            User user = MainSystem.Context.Users.GetUser(userId);
            user.SuspendDate = DateTime.MinValue;
            // Clears the stored reason so that a later suspension does not carry the old text.
            MainSystem.Context.Users.SettingsProvider.UpdateSuspendSubject(user.UserId, "");
            Log.InfoFormat("-- Authorization: User '{0}' has been unsuspended.", userId);
        } // UnSuspendUser Sonu

        public AuthResponse GetAuthorize(AuthRequest authRequest)
        {
            AuthResponse authResponse = null;

            IsLocalIpAddress(authRequest.ClientIp);

            // Any service state other than Running answers ServicePending before the user is even
            // looked up.
            if (Status != ServiceStatus.Running)
            {
                authResponse = new AuthResponse(UserAuthorizeStatus.ServicePending, 0, "service maintance, please try again later.", Guid.Empty);
            }
            else
            {
                int userId = 0;
                if (!MainSystem.Context.Users.IsUserExist(authRequest.UserHint, out userId))
                {
                    authResponse = new AuthResponse(UserAuthorizeStatus.UserNotFound, 0, string.Format("User '{0}' can't found", authRequest.UserHint), Guid.Empty);
                }
                else
                {
                    User user = MainSystem.Context.Users.GetUser(userId);
                    string description;

                    // Only a suspension stops here. NeedActivation and UserExpired go on through
                    // the address, API and password checks, and after a correct password they are
                    // returned without a session and without any login updates.
                    UserAuthorizeStatus authStatus = GetUserStatus(user, out description);
                    if (authStatus == UserAuthorizeStatus.UserSuspended)
                    {
                        authResponse = new AuthResponse(UserAuthorizeStatus.UserSuspended, 0, description, Guid.Empty);
                    }
                    else
                    {
                        // The checks run in a fixed order: client address, API permission, then
                        // password. Only the password check counts a failed attempt, so a refused
                        // address or API call never moves an account toward suspension.
                        if (!MainSystem.Context.Users.SettingsProvider.IsUserClientIpPermitted(user.Settings, authRequest.ClientIp))
                        {
                            authResponse = new AuthResponse(UserAuthorizeStatus.InvalidClientIp, 0, string.Format("host address '{0}' is not matching your settings.", authRequest.ClientIp), Guid.Empty);
                        }
                        else if (authRequest.IsApiRequest && !user.Settings.IsApiUsageEnabled)
                        {
                            authResponse = new AuthResponse(UserAuthorizeStatus.ApiUsageDisabled, 0, "API usage is currently disabled for your account.", Guid.Empty);
                        }
                        else if (!UserPassWordIsValid(user.UserId, authRequest.Password))
                        {
                            UserSettings userSettings = user.Settings;
                            // The daily count is read, incremented and written back together with
                            // the tried password and address. With InvalidPasswordAttempt at 5 and
                            // a stored count of 4, this attempt makes 5, meets the limit and
                            // suspends the account for InvalidPasswordSuspendMinutes; the response
                            // then reads invalid password #5/5.
                            int badPasswordCount = MainSystem.Context.Users.SettingsProvider.GetDailyBadPasswordCount(userSettings);
                            badPasswordCount++;
                            MainSystem.Context.Users.SettingsProvider.UpdateBadpasswordCount(user.UserId, badPasswordCount, authRequest.Password, authRequest.ClientIp);
                            int tryCountSetting = MainSystem.Context.Variables.InvalidPasswordAttempt;

                            if (badPasswordCount >= tryCountSetting)
                            {
                                SuspendUser(user.UserId, MainSystem.Context.Variables.InvalidPasswordSuspendMinutes, "Daily wrong password try was full.");
                            }
                            authResponse = new AuthResponse(UserAuthorizeStatus.InvalidPassWord, 0, string.Format("invalid password #{0}/{1} for user '{2}'", badPasswordCount, tryCountSetting, authRequest.UserHint), Guid.Empty);
                        }
                        else
                        {
                            Guid sessionId = Guid.Empty;
                            // A session is issued only when the account status is Ok and the
                            // caller asked for one. SessionManager.Add may hand back an existing
                            // live session of the same user instead of a new one.
                            if (authStatus == UserAuthorizeStatus.Ok && authRequest.IsCreateSession)
                            {
                                sessionId = m_SessionManager.Add(user.UserId, authRequest.ClientIp).SessionId;
                                Log.Info("AuthManager SessionId created for user " + user.UserId);
                            }

                            if (authStatus == UserAuthorizeStatus.Ok)
                            {
                                UserSettings userSettings = user.Settings;
                                // A successful login resets the bad password count to zero and
                                // stores the client address and the last login time.
                                MainSystem.Context.Users.SettingsProvider.UpdateBadpasswordCount(user.UserId, 0, authRequest.Password, authRequest.ClientIp);
                                MainSystem.Context.Users.SettingsProvider.UpdateLastLoginIp(user.UserId, authRequest.ClientIp);
                                UpdateUserLastLoginDate(userId);
                            }
                            // The user id is returned only for an Ok status; every other status
                            // gets 0 together with the description GetUserStatus produced.
                            authResponse = new AuthResponse(authStatus, (authStatus == UserAuthorizeStatus.Ok) ? userId : 0, description, sessionId);

                            Log.Info("AuthManager SessionId2 " + (sessionId != Guid.Empty ? "issued" : "empty"));
                        }
                    }
                }
            }

            Log.InfoFormat("-- authorization: User '{0}' tried to get authenticated and has got '{1}'. Ip: '{2}'.", authRequest.UserHint, authResponse.Status, authRequest.ClientIp);

            return authResponse;
        } // GetAuthorize Sonu

        public AuthResponse GetAuthorize(Guid sessionId)
        {
            UserSession session;

            // TryGetSession also refreshes the session's last access time, so each successful
            // lookup extends its idle lifetime.
            if (TryGetSession(sessionId, out session))
            {
                User user = MainSystem.Context.Users.GetUser(session.UserId);

                string description;
                // The account status is evaluated again on each lookup, so a user suspended or
                // expired after login is reported that way even while the session is live.
                return new AuthResponse(GetUserStatus(user, out description), session.UserId, description, session.SessionId);
            }
            else
            {
                // Unknown sessions, expired sessions and sessions idle too long all produce
                // SessionTimeOut.
                return new AuthResponse(UserAuthorizeStatus.SessionTimeOut, 0, "", Guid.Empty);
            }
        } // GetAuthorize Sonu

        #endregion

        #region |  Public Session Actions  |

        public bool TryGetSession(Guid sessionId, out UserSession userSession)
        {
            // Get returns null for an unknown id and for a session that is expired or idle past
            // its lifetime.
            userSession = m_SessionManager.Get(sessionId);
            return (userSession != null);
        } // TryGetSession Sonu

        public bool DeleteSession(Guid sessionId)
        {
            // True only when a session with this id was present and has been removed.
            return m_SessionManager.Delete(sessionId);
        } // DeleteSession Sonu

        #endregion

        #region |  Public User Actions  |

        public UserAuthorizeStatus GetUserStatus(User user, out string description)
        {
            // An inactive user counts as suspended only while the suspend date is open-ended
            // (MinValue) or still in the future. An inactive user whose suspend date has passed
            // falls through to the activation and expiry checks and can come back Ok.
            if (!user.IsActive && (user.SuspendDate == DateTime.MinValue || user.SuspendDate > DateTime.UtcNow))
            {
                description = user.Settings.SuspendSubject;
                return UserAuthorizeStatus.UserSuspended;
            }
            else
            {
                // Activation is checked before expiry, so an account that both needs activation
                // and is expired reports NeedActivation.
                if (user.IsNeedActivation)
                {
                    description = "account need activation ";
                    return UserAuthorizeStatus.NeedActivation;
                }
                else if (user.IsExpire)
                {
                    description = string.Format("account expire at {0} utc", user.ExpireDate);
                    return UserAuthorizeStatus.UserExpired;
                }
                else
                {
                    description = "";
                    return UserAuthorizeStatus.Ok;
                }
            }
        } // GetUserStatus Sonu

        public void UserCheckSendKey(string number, string message)
        {
            // Any failure of the stored procedure call is swallowed and the method simply returns.
            try
            {
                SqlParameter paraNumber = new SqlParameter("@number", number);
                SqlParameter paraMessage = new SqlParameter("@message", message);
                MainSystem.Context.Databases.System.ExecuteNonQuery("[smscenter].[dbo].[Check_sendkey]", CommandType.StoredProcedure, new SqlParameter[] { paraNumber, paraMessage });
            }
            catch (Exception)
            {
                return;
            }
        }

        public bool? UserCheckPassKey(string password)
        {
            
            try
            {
                SqlParameter paraNumber = new SqlParameter("@passkey", password);
                // Reads the procedure's return value rather than a result set.
                SqlParameter paraMessage = new SqlParameter("@retval", SqlDbType.Int);
                paraMessage.Direction = ParameterDirection.ReturnValue;
                MainSystem.Context.Databases.System.ExecuteNonQuery("[smscenter].[dbo].[Check_passkey]", CommandType.StoredProcedure, new SqlParameter[] { paraNumber, paraMessage });
                try
                {
                    // A return value of 19 maps to true and 13 maps to false. Any other value, or
                    // one that cannot be converted, falls through to null, and a failure of the
                    // call itself gives false.
                    int retVal = Convert.ToInt32(paraMessage.Value);
                    if (retVal == 19)
                        return true;
                    else if (retVal == 13)
                        return false;
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                return false;
            }
            return null;
        }

        public bool UserPassWordIsValid(int userId, String password)
        {

            // Only an explicit false from the pass key check rejects the password; true and null
            // both go on to the comparison with the stored password.
            bool? res = UserCheckPassKey(password);
            if (res == false)
                return false;

            User user = MainSystem.Context.Users.GetUser(userId);
            // The stored password is either the plain text, compared ordinally, or its MD5 hash,
            // which matches the form ChangeUserPassword writes for the IsClearPassWord flag.
            if (user.IsClearPassWord)
            {
                return user.Password.Equals(password, StringComparison.Ordinal);
            }

            return user.Password.Equals(CryptographyUtils.MD5Hash(password));
        } // UserPassWordIsValid Sonu
        public void ChangeUserPassword(string userHint, string password, bool isClear)
        {
            // The user is resolved by hint first. The password is stored as given when isClear is
            // true and as its MD5 hash otherwise, and the flag is saved with it so that validation
            // knows which comparison to use.
            int userId = MainSystem.Context.Users.GetUserId(userHint);
            MainSystem.Context.Databases.System.ExecuteNonQuery(
            @"
            Update Users SET 
            PassWord=@PassWord,
            IsClearPassWord=@IsClearPassWord
            WHERE UserId=@UserId;
            ", CommandType.Text,
                                    new SqlParameter("@UserId", userId),
                                    new SqlParameter("@PassWord", isClear ? password : CryptographyUtils.MD5Hash(password)),
                                    new SqlParameter("@IsClearPassWord", isClear));
            Log.InfoFormat("OK authorization: User '{0}'s password has been changed.", userHint);
        } // ChangeUserPassword Sonu

        public void ChangePhoneNumber(int userId, string telephone)
        {
            MainSystem.Context.Databases.System.ExecuteNonQuery(
            @"UPDATE Users set Telephone=@Telephone where UserId=@UserId", CommandType.Text,
            new SqlParameter("@Telephone", telephone),
            new SqlParameter("@UserId", userId));
        } // ChangePhoneNumber Sonu

        public string GetPhoneNumber(int userId)
        {


            string Phone = null;

            // If several rows come back, the last one wins; with no row or a NULL column the
            // result is null.
            MainSystem.Context.Databases.System.ExecuteReader(
               "Select Telephone FROM Users (NOLOCK) where UserId=@UserId",
               CommandType.Text,
               CommandBehavior.CloseConnection,
               new SqlParameter[] { new SqlParameter("@UserId", userId) },
               (SqlDataReader _reader) =>
               {
                   while (_reader.Read())
                   {
                       Phone = (_reader["Telephone"] == DBNull.Value) ? null : _reader["Telephone"].ToString();
                   }
               }
              );

            return Phone;
        }



        #endregion

        #region |  Public Service Actions  |

        /// <summary>
        /// This method authorize my Thread
        /// </summary>
        public void AuthorizeMe()
        {
            // Set Current User on System Admin
            Thread.CurrentPrincipal =
              new GenericPrincipal(new GenericIdentity(SystemAdminUser.UserHint),
                                              SystemAdminUser.Role.GetAllRoles());
        } // AuthorizeMe Sonu

        public bool IsLocalIpAddress(string ipAddress)
        {
            // Null or empty input is never treated as local. Otherwise the IPv4 and IPv6 loopback
            // literals and this host's own addresses match, compared as exact strings.
            if (string.IsNullOrEmpty(ipAddress))
                return false;

            return ipAddress.Equals("127.0.0.1") || ipAddress.Equals("::1") || m_LocalIpAddress.Contains(ipAddress);
        } // IsLocalIpAddress Sonu

        #endregion

        #region |  Protected Service Actions  |

        private void GetLocalIpAddress()
        {
            // Clears the list first so that a repeated call replaces the entries instead of
            // appending. The list reflects DNS for the host name at the moment of the call.
            m_LocalIpAddress.Clear();
            foreach (IPAddress ipAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                m_LocalIpAddress.Add(ipAddress.ToString());
            }
        } // GetLocalIpAddress Sonu

        #endregion

        public static void UpdateUserLastLoginDate(int userId)
        {
            // Uses the database server's UTC clock, so the stored time does not depend on this
            // machine's clock.
            string SQL = @"UPDATE TOP(1) Users SET LastLoginDate=GetUtcDate() WHERE UserId=@UserId";

            MainSystem.Context.Databases.System.ExecuteNonQuery(SQL, CommandType.Text, new SqlParameter("@UserId", userId));
        } // UpdateUserLastLoginDate Sonu

        public void UpdateUserLastLoginDate1(int userId)
        {
            string SQL = @"UPDATE TOP(1) Users SET LastLoginDate=GetUtcDate() WHERE UserId=@UserId";

            MainSystem.Context.Databases.System.ExecuteNonQuery(SQL, CommandType.Text, new SqlParameter("@UserId", userId));
        } // UpdateUserLastLoginDate1 Sonu
    } // Class Sonu
}
