/*
 * Reads and writes per-user settings rows in SQL Server tables (UserSettings and its OTP, Tcell,
 * Alert, Contact, ExternalLogin, Subscription and TcellLocationSms companions, plus two IYS
 * procedures) through MainSystem.Context.Databases.System with parameterized commands. Each getter
 * creates an empty object, fills it from the first returned row through a mapper that replaces
 * NULL with fixed defaults, and returns the empty object when no row matches. Most setters run one
 * UPDATE or an insert-if-absent batch, treat a count below 1 as a missing row, log the outcome,
 * and turn every exception into a warning plus a 0 result. The class keeps no fields, so all
 * shared state lives in the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using SMSCenter.SystemClasses;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.Users.Configs
{
    /// <summary>
    /// Derives from MarshalByRefObject, so a caller in another application domain works through a
    /// proxy to an instance that lives in this domain instead of a serialized copy. The class holds
    /// no fields, so every instance behaves the same, and calls share state only through the
    /// database.
    /// </summary>
    public class UserSettingsProvider : MarshalByRefObject
    {
         /// <summary>
         /// Uses the UserSettings row whose UserId is 0 as the template for the new user. If no
         /// such row exists, the INSERT ... SELECT has no source row, so nothing is inserted, and
         /// no not-found check or exception tells the caller; the result is whatever count the
         /// insert reports.
         /// </summary>
         public int InsertDefaultAdminUserSettings(int userId)
         {
             //Bayilere de kiralandığı için admin kullanıcıyı default olarak id = 0 alıyoruz onun configleri base olarak kopyalanıyor.
             return InsertDefaultUserSettings(userId, 0);
         }

         /// <summary>
         /// Creates a user's UserSettings row by copying five configuration columns (route rate,
         /// gateway group, default priority, negative-balance flag, available message types) from
         /// the row of adminUserId; every other column gets the table default. Nothing checks
         /// whether the new user already has a row or whether the template row exists, and any
         /// exception is logged with both ids and ends in a 0 result.
         /// </summary>
         public int InsertDefaultUserSettings(int userId, int adminUserId)
         {
             try
             {
                 // @AdminUserId only filters the source rows, while @UserId is selected as a
                 // constant, so each copied row carries the new user's id. If the template user
                 // has several rows, one row is inserted for each of them.
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"INSERT INTO UserSettings 
                             ([UserId],[ConfigRouteRate],[ConfigRouteGatewayGroup],[ConfigDefaultMessagePriority],[ConfigIsCanNegative],[ConfigAvailableMessageTypes])
                       SELECT @UserId,ConfigRouteRate,ConfigRouteGatewayGroup,ConfigDefaultMessagePriority,ConfigIsCanNegative,ConfigAvailableMessageTypes
                        FROM UserSettings where UserId = @AdminUserId",
                         CommandType.Text,
                         new SqlParameter("@UserId", userId),
                         new SqlParameter("@AdminUserId", adminUserId));

                 // This info line is written whatever count the command reported, so it also
                 // appears when the template row was absent and nothing was copied.
                 LogManager.SystemLog.InfoFormat("UserSettings tablosuna default settings kaydı oluşturuldu userId:'{0}' ", userId);

                 return result;
             }
             catch (Exception ex)
             {
                 // The warning carries both ids, and this is the only place where the failed
                 // template and target pair is recorded; execution then falls through to the 0
                 // return.
                 LogManager.SystemLog.Warn("AdminUserId : " + adminUserId.ToString() + " - userId : " + userId.ToString(), ex);
             }
             return 0;
         }

         /// <summary>
         /// Returns a fresh UserSettings in every case. When the user has no row, the callback maps
         /// nothing and the object keeps whatever its constructor set, so callers that must detect
         /// absence have to check a field such as UserId. Database errors are not caught here and
         /// reach the caller. The NOLOCK hint reads without shared locks, so the row can include
         /// changes from transactions that have not yet committed.
         /// </summary>
         public UserSettings GetUserSettings(int userId)
         {
             UserSettings _sett = new UserSettings();
             // The reader is handed to a callback that fills the captured _sett, so returning
             // _sett afterwards relies on the callback having run before ExecuteReader returns.
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT * FROM UserSettings (nolock) WHERE UserId=@UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             // Only the first row is mapped. The query has no ORDER BY, so when
                             // one UserId has several rows, which of them comes first is not
                             // fixed.
                             if (_reader.Read())
                             {
                                 GetSettingsFromReader(_sett, _reader);
                             }
                         });
             return _sett;
         }

         /// <summary>
         /// Three-state result: null when the user has no row or Sms2FA is NULL, otherwise the
         /// stored flag. This keeps "never set" distinct from an explicit false, and
         /// UpdateUserSms2FA can write either form back. There is no try/catch, so database errors
         /// reach the caller.
         /// </summary>
         public Boolean? GetUserSms2FAStatus(int userId)
         {
             Boolean? sms2FA = null;

             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT Sms2FA FROM UserSettings (NOLOCK) WHERE UserId = @UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             // The NULL test must come before GetBoolean, which throws on a NULL
                             // column. The && also keeps GetOrdinal from running when Read found
                             // no row.
                             if (_reader.Read() && !_reader.IsDBNull(_reader.GetOrdinal("Sms2FA")))
                             {
                                 sms2FA = _reader.GetBoolean(_reader.GetOrdinal("Sms2FA"));
                             }
                         });
             return sms2FA;
         }


         /// <summary>
         /// Writes the nullable flag and sends null as DBNull, so the column is cleared and
         /// GetUserSms2FAStatus later reports null. There is no try/catch and no row-count check:
         /// database errors reach the caller, and a user without a UserSettings row is left
         /// unchanged with no signal.
         /// </summary>
         public void UpdateUserSms2FA(int userId, Boolean? isEnabled)
         {
             MainSystem.Context.Databases.System.ExecuteNonQuery
                (@"UPDATE UserSettings SET Sms2FA = @Sms2FA WHERE UserId = @UserId",
                 CommandType.Text,
                 new SqlParameter("@UserId", userId),
                 new SqlParameter("@Sms2FA", isEnabled ?? (object)DBNull.Value));
         }


         /// <summary>
         /// Maps one UserSettings row column by column and gives each column a fixed value for
         /// NULL: an empty string for text, false for flags other than SendToOnlyPermitted, -1 for
         /// limits, send counters and the two int counters, 0 for the annoy period, and
         /// DateTime.MinValue for dates. Other methods here treat those defaults as data (the
         /// send-count increment starts from -1, the bad-password window tests the date), so
         /// changing one changes their results. Every named column must exist in the result set,
         /// and each cast unboxes an exact CLR type, so a column of another type makes the cast
         /// throw.
         /// </summary>
         void GetSettingsFromReader(UserSettings _sett, SqlDataReader _reader)
         {
             // A NULL UserId reads as 0. A user with no row never reaches this mapper, so 0 here
             // does not by itself mark a missing user.
             _sett.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];
             _sett.ConfigRouteRate = _reader["ConfigRouteRate"] == DBNull.Value ? "" : (string)_reader["ConfigRouteRate"];
             _sett.ConfigRouteGatewayGroup = _reader["ConfigRouteGatewayGroup"] == DBNull.Value ? "" : (string)_reader["ConfigRouteGatewayGroup"];
             _sett.ConfigRestrictClientIps = _reader["ConfigRestrictClientIps"] == DBNull.Value ? "" : (string)_reader["ConfigRestrictClientIps"];
             // Flags use "not NULL and true", so NULL reads as false, and the (bool) cast runs
             // only when a value is present.
             _sett.ConfigOriginatorIsFree = _reader["ConfigOriginatorIsFree"] != DBNull.Value && (bool)_reader["ConfigOriginatorIsFree"];
             _sett.ConfigIsCanNegative = _reader["ConfigIsCanNegative"] != DBNull.Value && (bool)_reader["ConfigIsCanNegative"];
             // A NULL priority becomes the name of MessagePriority.Normal. Stored text is passed
             // through without being checked against the enum.
             _sett.ConfigDefaultMessagePriority = _reader["ConfigDefaultMessagePriority"] == DBNull.Value ? MessagePriority.Normal.ToString() : (string)_reader["ConfigDefaultMessagePriority"];
             _sett.ConfigAvailableMessageTypes = _reader["ConfigAvailableMessageTypes"] == DBNull.Value ? "" : (string)_reader["ConfigAvailableMessageTypes"];

             // The two Inherit flags and the five SubUser flags below form the group that
             // UpdateSubUserIYSSettings writes in one statement.
             _sett.InheritIYSPackageFromAdminAccount = _reader["InheritIYSPackageFromAdminAccount"] != DBNull.Value && (bool)_reader["InheritIYSPackageFromAdminAccount"];
             _sett.InheritSendToOnlyPermittedSettingFromAdminAccount = _reader["InheritSendToOnlyPermittedSettingFromAdminAccount"] != DBNull.Value && (bool)_reader["InheritSendToOnlyPermittedSettingFromAdminAccount"];

             _sett.SubUserPermissionLimitingIsActive = _reader["SubUserPermissionLimitingIsActive"] != DBNull.Value && (bool)_reader["SubUserPermissionLimitingIsActive"];
             _sett.SubUserCanDisplayListDetails = _reader["SubUserCanDisplayListDetails"] != DBNull.Value && (bool)_reader["SubUserCanDisplayListDetails"];
             _sett.SubUserCanDisplayMessageReportDetails = _reader["SubUserCanDisplayMessageReportDetails"] != DBNull.Value && (bool)_reader["SubUserCanDisplayMessageReportDetails"];
             _sett.SubUserCanUseSearch = _reader["SubUserCanUseSearch"] != DBNull.Value && (bool)_reader["SubUserCanUseSearch"];
             _sett.SubUserCanUseDownload = _reader["SubUserCanUseDownload"] != DBNull.Value && (bool)_reader["SubUserCanUseDownload"];

             // This send-limit block is saved by UpdateSendLimit. A NULL limit reads as -1, and
             // UpdateSendLimit writes the object's values back as they are, so a read followed by
             // a save turns a NULL limit into a stored -1.
             _sett.IsSendLimitActive = _reader["IsSendLimitActive"] != DBNull.Value && (bool)_reader["IsSendLimitActive"];
             _sett.IsUseAdminLimit = _reader["IsUseAdminLimit"] != DBNull.Value && (bool)_reader["IsUseAdminLimit"];
             _sett.DailySendLimit = _reader["DailySendLimit"] == DBNull.Value ? -1 : (decimal)_reader["DailySendLimit"];
             _sett.MonthlySendLimit = _reader["MonthlySendLimit"] == DBNull.Value ? -1 : (decimal)_reader["MonthlySendLimit"];
             _sett.YearlySendLimit = _reader["YearlySendLimit"] == DBNull.Value ? -1 : (decimal)_reader["YearlySendLimit"];
             _sett.TotalSendLimit = _reader["TotalSendLimit"] == DBNull.Value ? -1 : (decimal)_reader["TotalSendLimit"];

             // NULL counters read as -1, the same start value the increment query uses through
             // ISNULL(...,-1), so after an increment the object and the row agree. For example, a
             // NULL DailySendCount plus an amount of 5 gives 4 on both sides.
             _sett.DailySendCount = _reader["DailySendCount"] == DBNull.Value ? -1 : (decimal)_reader["DailySendCount"];
             _sett.MonthlySendCount = _reader["MonthlySendCount"] == DBNull.Value ? -1 : (decimal)_reader["MonthlySendCount"];
             _sett.YearlySendCount = _reader["YearlySendCount"] == DBNull.Value ? -1 : (decimal)_reader["YearlySendCount"];
             _sett.TotalSendCount = _reader["TotalSendCount"] == DBNull.Value ? -1 : (decimal)_reader["TotalSendCount"];

             // LastSendDate reads DateTime.MinValue when NULL; the incrementing UpdateSendCount
             // overload sets it to DateTime.UtcNow.
             _sett.LastSendDate = _reader["LastSendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["LastSendDate"];


             // The Email block has the same shape and the same NULL defaults as the SMS send-limit
             // fields above, read from separate columns that carry an Email suffix.
             _sett.IsSendLimitActiveEmail = _reader["IsSendLimitActiveEmail"] != DBNull.Value && (bool)_reader["IsSendLimitActiveEmail"];
             _sett.IsUseAdminLimitEmail = _reader["IsUseAdminLimitEmail"] != DBNull.Value && (bool)_reader["IsUseAdminLimitEmail"];
             _sett.DailySendLimitEmail = _reader["DailySendLimitEmail"] == DBNull.Value ? -1 : (decimal)_reader["DailySendLimitEmail"];
             _sett.MonthlySendLimitEmail = _reader["MonthlySendLimitEmail"] == DBNull.Value ? -1 : (decimal)_reader["MonthlySendLimitEmail"];
             _sett.YearlySendLimitEmail = _reader["YearlySendLimitEmail"] == DBNull.Value ? -1 : (decimal)_reader["YearlySendLimitEmail"];
             _sett.TotalSendLimitEmail = _reader["TotalSendLimitEmail"] == DBNull.Value ? -1 : (decimal)_reader["TotalSendLimitEmail"];

             _sett.DailySendCountEmail = _reader["DailySendCountEmail"] == DBNull.Value ? -1 : (decimal)_reader["DailySendCountEmail"];
             _sett.MonthlySendCountEmail = _reader["MonthlySendCountEmail"] == DBNull.Value ? -1 : (decimal)_reader["MonthlySendCountEmail"];
             _sett.YearlySendCountEmail = _reader["YearlySendCountEmail"] == DBNull.Value ? -1 : (decimal)_reader["YearlySendCountEmail"];
             _sett.TotalSendCountEmail = _reader["TotalSendCountEmail"] == DBNull.Value ? -1 : (decimal)_reader["TotalSendCountEmail"];

             _sett.LastSendDateEmail = _reader["LastSendDateEmail"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["LastSendDateEmail"];


             // A NULL reseller date reads as DateTime.MinValue, and the reseller setter further
             // down stores MinValue as NULL, so an unset date survives a read followed by a save.
             _sett.PrimTurkcellResellerType = _reader["PrimTurkcellResellerType"] == DBNull.Value ? "" : (string)_reader["PrimTurkcellResellerType"];
             _sett.PrimTurkcellResellerDate = _reader["PrimTurkcellResellerDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["PrimTurkcellResellerDate"];

             // UpdateIncomingSettings stores blank or whitespace-only incoming-message text as
             // NULL, and this mapper reads it back as an empty string.
             _sett.IncomingAutoReplyMesageText = _reader["IncomingAutoReplyMesageText"] == DBNull.Value ? "" : (string)_reader["IncomingAutoReplyMesageText"];
             _sett.IncomingReceiverServiceUrl = _reader["IncomingReceiverServiceUrl"] == DBNull.Value ? "" : (string)_reader["IncomingReceiverServiceUrl"];
             _sett.IncomingReceiverServiceUrlShell2313 = _reader["IncomingReceiverServiceUrlShell2313"] == DBNull.Value ? "" : (string)_reader["IncomingReceiverServiceUrlShell2313"];
             _sett.IncomingInfoMail = _reader["IncomingInfoMail"] == DBNull.Value ? "" : (string)_reader["IncomingInfoMail"];

             _sett.IncomingReceiverServiceVersion = _reader["IncomingReceiverServiceVersion"] == DBNull.Value ? "" : (string)_reader["IncomingReceiverServiceVersion"];

             // BadpasswordCount reads -1 and BadPasswordDate reads DateTime.MinValue when NULL.
             // With MinValue the 24-hour test in GetDailyBadPasswordCount fails, so a user with no
             // recorded failure gets 0 there.
             _sett.BadpasswordCount = _reader["BadpasswordCount"] == DBNull.Value ? -1 : (int)_reader["BadpasswordCount"];
             _sett.BadPasswordDate = _reader["BadPasswordDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["BadPasswordDate"];
             _sett.LastLoginIp = _reader["LastLoginIp"] == DBNull.Value ? "" : (string)_reader["LastLoginIp"];

             _sett.UserHasEditInfos = _reader["UserHasEditInfos"] != DBNull.Value && (bool)_reader["UserHasEditInfos"];
             _sett.WhoChangePassword = _reader["WhoChangePassword"] == DBNull.Value ? "" : (string)_reader["WhoChangePassword"];
             _sett.SuspendSubject = _reader["SuspendSubject"] == DBNull.Value ? "" : (string)_reader["SuspendSubject"];
             _sett.AccountEmailActivationCode = _reader["AccountEmailActivationCode"] == DBNull.Value ? "" : (string)_reader["AccountEmailActivationCode"];
             _sett.AccountSmsActivationCode = _reader["AccountSmsActivationCode"] == DBNull.Value ? "" : (string)_reader["AccountSmsActivationCode"];
             // NULL reads as -1 rather than 0, so "never set" stays distinct from a count of zero.
             _sett.AccountSmsActivationCount = _reader["AccountSmsActivationCount"] == DBNull.Value ? -1 : (int)_reader["AccountSmsActivationCount"];
             _sett.AccountPasswordResetCode = _reader["AccountPasswordResetCode"] == DBNull.Value ? "" : (string)_reader["AccountPasswordResetCode"];
             _sett.CanUseDifferentGateway = _reader["CanUseDifferentGateway"] != DBNull.Value && (bool)_reader["CanUseDifferentGateway"];
             _sett.RedirectServerUrl = _reader["RedirectServerUrl"] == DBNull.Value ? "" : (string)_reader["RedirectServerUrl"];
             // This is the only flag in this mapper whose NULL reads as true: the ||
             // short-circuits on DBNull, and the cast runs only when a value is stored.
             _sett.SendToOnlyPermitted = _reader["SendToOnlyPermitted"] == DBNull.Value || (bool)_reader["SendToOnlyPermitted"];

             _sett.IsBulkAnnoyPeriodActive = _reader["IsBulkAnnoyPeriodActive"] != DBNull.Value && (bool)_reader["IsBulkAnnoyPeriodActive"];
             // A NULL period reads as 0 days, unlike the -1 used for the counters.
             _sett.BulkAnnoyPeriodDays = _reader["BulkAnnoyPeriodDays"] == DBNull.Value ? 0 :  (int)_reader["BulkAnnoyPeriodDays"];
             // A NULL operator reads as "UNKNOWN", the same text UpdateConfigSettings stores when
             // it finds no known name in the gateway group.
             _sett.OperatorName = _reader["OperatorName"] == DBNull.Value ? "UNKNOWN" : (string)_reader["OperatorName"];
             _sett.AddressBookServiceUrl = _reader["AddressBookServiceUrl"] == DBNull.Value ? "" : (string)_reader["AddressBookServiceUrl"];
             _sett.IsFa2Change = _reader["IsFa2Change"] != DBNull.Value && (bool)_reader["IsFa2Change"];

             _sett.IsApiUsageEnabled = _reader["IsApiUsageEnabled"] != DBNull.Value && (bool)_reader["IsApiUsageEnabled"];

         }


         /// <summary>
         /// Writes both limit flags and all four limits in one UPDATE and leaves the counters
         /// untouched. A count below 1 raises ItemNotFoundException, which the catch turns into a
         /// warning and a 0 result. The caller therefore sees 0 both for an unknown user and for a
         /// database error.
         /// </summary>
         public int UpdateSendLimit(UserSettings sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET IsSendLimitActive = @IsSendLimitActive, IsUseAdminLimit = @IsUseAdminLimit, 
                                            DailySendLimit=@DailySendLimit, MonthlySendLimit=@MonthlySendLimit,
                                            YearlySendLimit=@YearlySendLimit,TotalSendLimit=@TotalSendLimit 
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@IsSendLimitActive", sett.IsSendLimitActive),
                         new SqlParameter("@IsUseAdminLimit", sett.IsUseAdminLimit),
                         new SqlParameter("@DailySendLimit", sett.DailySendLimit),
                         new SqlParameter("@MonthlySendLimit", sett.MonthlySendLimit),
                         new SqlParameter("@YearlySendLimit", sett.YearlySendLimit),
                         new SqlParameter("@TotalSendLimit", sett.TotalSendLimit),
                         new SqlParameter("@UserId", sett.UserId));
                 // Throwing inside the try sends the not-found case through the same warning as a
                 // database error, with every value in the message. The exception never leaves the
                 // method.
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  DailySendLimit:'{1}', MonthlySendLimit:'{2}', YearlySendLimit:'{3}', TotalSendLimit:'{4}', IsSendLimitActive:'{5}', IsUseAdminLimit:'{6}'", sett.UserId, sett.DailySendLimit, sett.MonthlySendLimit, sett.YearlySendLimit, sett.TotalSendLimit, sett.IsSendLimitActive, sett.IsUseAdminLimit), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings SendLimit updated UserId:'{0}' -  DailySendLimit:'{1}', MonthlySendLimit:'{2}', YearlySendLimit:'{3}', TotalSendLimit:'{4}', IsSendLimitActive:'{5}', IsUseAdminLimit:'{6}'", sett.UserId, sett.DailySendLimit, sett.MonthlySendLimit, sett.YearlySendLimit, sett.TotalSendLimit, sett.IsSendLimitActive, sett.IsUseAdminLimit);

                 return result;
             }
             catch (Exception ex)
             {
                 // The empty message leaves the warning text to the exception, which in the
                 // not-found case already lists all values.
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Adds the amount to all four period counters on the caller's object and stamps the send
         /// time in UTC, then adds the same amount to the stored counters in a single statement,
         /// so concurrent sends each count. Example: a stored DailySendCount of 40 with an amount
         /// of 3 becomes 43.
         /// </summary>
         public int UpdateSendCount(UserSettings sett, decimal amount)
         {
             // The caller's object changes before the database call and is not reverted if the
             // UPDATE fails or finds no row. After a 0 result the object therefore already shows
             // the added amount and the new LastSendDate.
             sett.DailySendCount += amount;
             sett.MonthlySendCount += amount;
             sett.YearlySendCount += amount;
             sett.TotalSendCount += amount;
             sett.LastSendDate = DateTime.UtcNow;

             try
             {
                 // ISNULL(...,-1) starts a NULL counter from -1, the value GetSettingsFromReader
                 // gives NULL, so a NULL MonthlySendCount with an amount of 3 is stored as 2,
                 // matching the object.
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET DailySendCount=ISNULL(DailySendCount,-1)+@Amount, MonthlySendCount=ISNULL(MonthlySendCount,-1)+@Amount,
                                            YearlySendCount=ISNULL(YearlySendCount,-1)+@Amount, TotalSendCount=ISNULL(TotalSendCount,-1)+@Amount, LastSendDate=@LastSendDate
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@Amount", amount),
                         new SqlParameter("@LastSendDate", sett.LastSendDate),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  Amount:'{1}', LastSendDate:'{2}'", sett.UserId, amount, sett.LastSendDate), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings SendCount incremented UserId:'{0}' -  Amount:'{1}', LastSendDate:'{2}'", sett.UserId, amount, sett.LastSendDate);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Stores the object's four counters and LastSendDate as absolute values instead of adding
         /// to them. Any increment stored by the other overload after this object was read is
         /// replaced: with a stored DailySendCount of 43 and an object holding 40, the row ends at
         /// 40. The in-memory object is not changed.
         /// </summary>
         public int UpdateSendCount(UserSettings sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET DailySendCount=@DailySendCount, MonthlySendCount=@MonthlySendCount,
                                            YearlySendCount=@YearlySendCount, TotalSendCount=@TotalSendCount , LastSendDate=@LastSendDate
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@DailySendCount", sett.DailySendCount),
                         new SqlParameter("@MonthlySendCount", sett.MonthlySendCount),
                         new SqlParameter("@YearlySendCount", sett.YearlySendCount),
                         new SqlParameter("@TotalSendCount", sett.TotalSendCount),
                         new SqlParameter("@LastSendDate", sett.LastSendDate),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  DailySendCount:'{1}', MonthlySendCount:'{2}', YearlySendCount:'{3}', TotalSendCount:'{4}', LastSendDate:'{5}'", sett.UserId, sett.DailySendCount, sett.MonthlySendCount, sett.YearlySendCount, sett.TotalSendCount, sett.LastSendDate), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings SendLimit updated UserId:'{0}' -  DailySendCount:'{1}', MonthlySendCount:'{2}', YearlySendCount:'{3}', TotalSendCount:'{4}', LastSendDate:'{5}'", sett.UserId, sett.DailySendCount, sett.MonthlySendCount, sett.YearlySendCount, sett.TotalSendCount, sett.LastSendDate);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Saves the two Inherit flags and the five SubUser permission flags as one unit, all
         /// taken from the object, so one flag cannot change without sending the current values of
         /// the others. The result is the count, or 0 after a warning when no row matched or the
         /// command failed.
         /// </summary>
         public int UpdateSubUserIYSSettings(UserSettings sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings 
                      SET 
                        InheritIYSPackageFromAdminAccount = @InheritIYSPackageFromAdminAccount, 
                        InheritSendToOnlyPermittedSettingFromAdminAccount = @InheritSendToOnlyPermittedSettingFromAdminAccount, 
                        SubUserPermissionLimitingIsActive = @SubUserPermissionLimitingIsActive, 
                        SubUserCanDisplayListDetails = @SubUserCanDisplayListDetails,
                        SubUserCanDisplayMessageReportDetails = @SubUserCanDisplayMessageReportDetails,
                        SubUserCanUseSearch = @SubUserCanUseSearch,
                        SubUserCanUseDownload = @SubUserCanUseDownload  
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@InheritIYSPackageFromAdminAccount", sett.InheritIYSPackageFromAdminAccount),
                         new SqlParameter("@InheritSendToOnlyPermittedSettingFromAdminAccount", sett.InheritSendToOnlyPermittedSettingFromAdminAccount),
                         new SqlParameter("@SubUserPermissionLimitingIsActive", sett.SubUserPermissionLimitingIsActive),
                         new SqlParameter("@SubUserCanDisplayListDetails", sett.SubUserCanDisplayListDetails),
                         new SqlParameter("@SubUserCanDisplayMessageReportDetails", sett.SubUserCanDisplayMessageReportDetails),
                         new SqlParameter("@SubUserCanUseSearch", sett.SubUserCanUseSearch),
                         new SqlParameter("@SubUserCanUseDownload", sett.SubUserCanUseDownload),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(
                            string.Format("UserSettings User not found to update UserId:'{0}' - ", sett.UserId)
                          + string.Format("InheritIYSPackageFromAdminAccount:'{0}', ", sett.InheritIYSPackageFromAdminAccount)
                          + string.Format("InheritSendToOnlyPermittedSettingFromAdminAccount:'{0}', ", sett.InheritSendToOnlyPermittedSettingFromAdminAccount)
                          + string.Format("SubUserPermissionLimitingIsActive:'{0}', ", sett.SubUserPermissionLimitingIsActive)
                          + string.Format("SubUserCanDisplayListDetails:'{0}', ", sett.SubUserCanDisplayListDetails)
                          + string.Format("SubUserCanDisplayMessageReportDetails:'{0}', ", sett.SubUserCanDisplayMessageReportDetails)
                          + string.Format("SubUserCanUseSearch:'{0}', ", sett.SubUserCanUseSearch)
                          + string.Format("SubUserCanUseDownload:'{0}'", sett.SubUserCanUseDownload),
                      typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings User not found to update UserId:'{0}' - " +
                          "InheritIYSPackageFromAdminAccount:'{1}', " +
                          "InheritSendToOnlyPermittedSettingFromAdminAccount:'{2}', " +
                          "SubUserPermissionLimitingIsActive:'{3}', " +
                          "SubUserCanDisplayListDetails:'{4}', " +
                          "SubUserCanDisplayMessageReportDetails:'{5}', " +
                          "SubUserCanUseSearch:'{6}', " +
                          "SubUserCanUseDownload:'{7}'",
                         sett.UserId,
                          sett.InheritIYSPackageFromAdminAccount,
                          sett.InheritSendToOnlyPermittedSettingFromAdminAccount,
                          sett.SubUserPermissionLimitingIsActive,
                          sett.SubUserCanDisplayListDetails,
                          sett.SubUserCanDisplayMessageReportDetails,
                          sett.SubUserCanUseSearch,
                          sett.SubUserCanUseDownload);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Sets the stored last credit-query time in UserSettingsTcell to NULL, which
         /// GetSettingsTcellFromReader reads as DateTime.MinValue; the credit amounts are left as
         /// they are. Unlike most Tcell setters it does not create a missing row, so a user without
         /// one gets the not-found warning and 0.
         /// </summary>
         public int ZeroTurkcellCreditQueryTime(int userId)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettingsTcell SET TurkcellKrediLastQuery = NULL
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(
                            string.Format("UserSettings User not found to update UserId:'{0}' ", userId),
                      typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings ZeroTurkcellCreditQueryTime UserId:'{0}' ", userId);
                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes the MailToSms column of the Users table, not UserSettings, from the User
         /// object's MailToSmsAddress, so the row-count check tests for a Users row. As with the
         /// other setters, a missing row or a database error ends in a warning and 0.
         /// </summary>
         public int UpdateMailToSmsSetting(User user)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE Users SET MailToSms = @MailAddress WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@UserId", user.UserId),
                         new SqlParameter("@MailAddress", user.MailToSmsAddress));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' ", user.UserId), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings MailToSms updated UserId:'{0}' MailToSmsAddress:'{1}'", user.UserId, user.MailToSmsAddress);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }


         /// <summary>
         /// Returns the raw count with no not-found check, so 0 simply means no row matched. The
         /// catch only rethrows, which keeps the original stack. Unlike the neighbouring setters,
         /// database errors reach the caller and nothing is logged.
         /// </summary>
         public int UpdateIsFa2Change(bool isFa2Change, User user)
         {
             try
             {
                 return MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET IsFa2Change=@IsFa2Change   
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@UserId", user.UserId),
                         new SqlParameter("@IsFa2Change", isFa2Change));
             }
             catch (Exception)
             {
                 throw;
             }
         }

         /// <summary>
         /// Saves four incoming-message fields, each sent as DBNull when it is null, empty or
         /// whitespace-only, so "   " is stored as NULL and read back as an empty string. The Tcell
         /// setters further down use IsNullOrEmpty instead, which keeps whitespace-only text.
         /// </summary>
         public int UpdateIncomingSettings(UserSettings sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET IncomingAutoReplyMesageText=@IncomingAutoReplyMesageText, IncomingReceiverServiceUrl=@IncomingReceiverServiceUrl, 
                        IncomingInfoMail=@IncomingInfoMail, IncomingReceiverServiceVersion=@IncomingReceiverServiceVersion
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@IncomingAutoReplyMesageText", !string.IsNullOrWhiteSpace(sett.IncomingAutoReplyMesageText) ? sett.IncomingAutoReplyMesageText : (object)DBNull.Value),
                         new SqlParameter("@IncomingReceiverServiceUrl", !string.IsNullOrWhiteSpace(sett.IncomingReceiverServiceUrl) ? sett.IncomingReceiverServiceUrl : (object)DBNull.Value),
                         new SqlParameter("@IncomingInfoMail", !string.IsNullOrWhiteSpace(sett.IncomingInfoMail) ? sett.IncomingInfoMail : (object)DBNull.Value),
                         new SqlParameter("@IncomingReceiverServiceVersion", !string.IsNullOrWhiteSpace(sett.IncomingReceiverServiceVersion) ? sett.IncomingReceiverServiceVersion : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  IncomingAutoReplyMesageText:'{1}', IncomingReceiverServiceUrl:'{2}', IncomingInfoMail:'{3}'", sett.UserId, sett.IncomingAutoReplyMesageText, sett.IncomingReceiverServiceUrl, sett.IncomingInfoMail), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings SendLimit updated UserId:'{0}' -  IncomingAutoReplyMesageText:'{1}', IncomingReceiverServiceUrl:'{2}', IncomingInfoMail:'{3}'", sett.UserId, sett.IncomingAutoReplyMesageText, sett.IncomingReceiverServiceUrl, sett.IncomingInfoMail);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Saves the whole configuration group and, in the same UPDATE, recomputes OperatorName
         /// from the gateway group. A value set earlier by UpdateOperatorName is therefore replaced
         /// on every configuration save. A count below 1 or any error gives a warning and 0.
         /// </summary>
         public int UpdateConfigSettings(UserSettings sett)
         {
             try
             {
                 // Changes the caller's object: a null group becomes "" for the ToLower calls
                 // below, which would throw on null, and for the stored value. The operator name
                 // then comes out as UNKNOWN.
                 if (sett.ConfigRouteGatewayGroup == null)
                     sett.ConfigRouteGatewayGroup = "";

                 // Each configuration parameter gets an explicit SqlDbType (NVarChar for text, Bit
                 // for flags) instead of a type inferred from the runtime value.
                 SqlParameter ConfigRouteRate = new SqlParameter("@ConfigRouteRate", SqlDbType.NVarChar); ConfigRouteRate.Value = sett.ConfigRouteRate;
                 SqlParameter ConfigRouteGatewayGroup = new SqlParameter("@ConfigRouteGatewayGroup", SqlDbType.NVarChar); ConfigRouteGatewayGroup.Value = sett.ConfigRouteGatewayGroup;
                 SqlParameter ConfigRestrictClientIps = new SqlParameter("@ConfigRestrictClientIps", SqlDbType.NVarChar); ConfigRestrictClientIps.Value = sett.ConfigRestrictClientIps;
                 SqlParameter ConfigOriginatorIsFree = new SqlParameter("@ConfigOriginatorIsFree", SqlDbType.Bit); ConfigOriginatorIsFree.Value = sett.ConfigOriginatorIsFree;
                 SqlParameter ConfigIsCanNegative = new SqlParameter("@ConfigIsCanNegative", SqlDbType.Bit); ConfigIsCanNegative.Value = sett.ConfigIsCanNegative;
                 SqlParameter ConfigDefaultMessagePriority = new SqlParameter("@ConfigDefaultMessagePriority", SqlDbType.NVarChar); ConfigDefaultMessagePriority.Value = sett.ConfigDefaultMessagePriority;
                 SqlParameter ConfigAvailableMessageTypes = new SqlParameter("@ConfigAvailableMessageTypes", SqlDbType.NVarChar); ConfigAvailableMessageTypes.Value = sett.ConfigAvailableMessageTypes;

                 // Matching is a case-insensitive substring test in this fixed order, and the
                 // first hit wins. For example, "Turkcell-Vodafone" gives TURKCELL, "telvirix_main"
                 // gives TURKTELEKOM, and "" gives UNKNOWN. Reordering the checks changes the
                 // result for groups that contain more than one name.
                 SqlParameter OperatorName = new SqlParameter("@OperatorName", SqlDbType.NVarChar); OperatorName.Value = (sett.ConfigRouteGatewayGroup.ToLower().Contains("turkcell") ? "TURKCELL" : sett.ConfigRouteGatewayGroup.ToLower().Contains("vodafone") ? "VODAFONE" : sett.ConfigRouteGatewayGroup.ToLower().Contains("superonline") ? "SUPERONLINE" : sett.ConfigRouteGatewayGroup.ToLower().Contains("telvirix") ? "TURKTELEKOM" : sett.ConfigRouteGatewayGroup.ToLower().Contains("smspark") ? "SMSPARK" : "UNKNOWN");

                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET ConfigRouteRate=@ConfigRouteRate, ConfigRouteGatewayGroup=@ConfigRouteGatewayGroup,
                                            ConfigRestrictClientIps=@ConfigRestrictClientIps, ConfigOriginatorIsFree=@ConfigOriginatorIsFree,
                                            ConfigIsCanNegative=@ConfigIsCanNegative, ConfigDefaultMessagePriority=@ConfigDefaultMessagePriority,
                                            ConfigAvailableMessageTypes=@ConfigAvailableMessageTypes, OperatorName = @OperatorName
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         ConfigRouteRate,
                         ConfigRouteGatewayGroup,
                         ConfigRestrictClientIps,
                         ConfigOriginatorIsFree,
                         ConfigIsCanNegative,
                         ConfigDefaultMessagePriority,
                         ConfigAvailableMessageTypes,
                         OperatorName,
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  ConfigRouteRate:'{1}', ConfigRouteGatewayGroup:'{2}', ConfigRestrictClientIps:'{3}', ConfigOriginatorIsFree:'{4}', ConfigIsCanNegative:'{5}', ConfigDefaultMessagePriority:'{6}', ConfigAvailableMessageTypes:'{7}'", sett.UserId, sett.ConfigRouteRate, sett.ConfigRouteGatewayGroup, sett.ConfigRestrictClientIps, sett.ConfigOriginatorIsFree, sett.ConfigIsCanNegative, sett.ConfigDefaultMessagePriority, sett.ConfigAvailableMessageTypes), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings config updated UserId:'{0}' -  ConfigRouteRate:'{1}', ConfigRouteGatewayGroup:'{2}', ConfigRestrictClientIps:'{3}', ConfigOriginatorIsFree:'{4}', ConfigIsCanNegative:'{5}', ConfigDefaultMessagePriority:'{6}', ConfigAvailableMessageTypes:'{7}'", sett.UserId, sett.ConfigRouteRate, sett.ConfigRouteGatewayGroup, sett.ConfigRestrictClientIps, sett.ConfigOriginatorIsFree, sett.ConfigIsCanNegative, sett.ConfigDefaultMessagePriority, sett.ConfigAvailableMessageTypes);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Replaces only the IP restriction list. IsUserClientIpPermitted compares against this
         /// text as stored, so an empty string lifts the restriction, and entries must be separated
         /// by characters other than letters, digits, dots and colons.
         /// </summary>
         public int UpdateConfigRestrictClientIps(int userId, string configRestrictClientIps)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET ConfigRestrictClientIps=@ConfigRestrictClientIps
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@ConfigRestrictClientIps", configRestrictClientIps),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  ConfigRestrictClientIps:'{1}'",userId, configRestrictClientIps), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings ConfigRestrictClientIps updated UserId:'{0}' -  ConfigRestrictClientIps:'{1}'", userId , configRestrictClientIps);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Stores the count the caller supplies rather than adding to it, and stamps
         /// BadPasswordDate with the current UTC time, which GetDailyBadPasswordCount measures
         /// against UtcNow. requestIp appears only in the log line and is not stored.
         /// </summary>
         public int UpdateBadpasswordCount(int userId, int badpasswordCount, string badPassword, string requestIp)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET BadpasswordCount=@BadpasswordCount, BadPasswordDate=@BadPasswordDate
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@BadpasswordCount", badpasswordCount),
                         new SqlParameter("@BadPasswordDate", DateTime.UtcNow),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  BadpasswordCount:'{1}', BadPasswordDate:'{2}'", userId, badpasswordCount, DateTime.UtcNow), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings BadpasswordCount updated UserId:'{0}' -  BadpasswordCount:'{1}', BadPasswordRequestIp:'{2}', BadPasswordDate:'{3}'", userId, badpasswordCount, requestIp, DateTime.UtcNow);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Overwrites the single stored login address; earlier addresses remain only in the info
         /// log lines.
         /// </summary>
         public int UpdateLastLoginIp(int userId, string lastLoginIp)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET LastLoginIp=@LastLoginIp
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@LastLoginIp", lastLoginIp),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  LastLoginIp:'{1}'", userId, lastLoginIp), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings LastLoginIp updated UserId:'{0}' -  LastLoginIp:'{1}'", userId, lastLoginIp);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }


        /// <summary>
        /// Stamps LastAddressBookAPICallDate with DateTime.Now, the local clock of this process,
        /// whereas the send and bad-password stamps use UTC. Success writes no info log; only a
        /// failure reaches the warning.
        /// </summary>
        public int UpdateLastAddressBookAPICallDate(int userId)
        {
            try
            {
                int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                     (@"UPDATE UserSettings SET LastAddressBookAPICallDate = @LastAddressBookAPICallDate WHERE UserId = @UserId",
                        CommandType.Text,
                        new SqlParameter("@LastAddressBookAPICallDate", DateTime.Now),
                        new SqlParameter("@UserId", userId));
                if (result < 1)
                {
                    throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  LastAddressBookAPICallDate:'{1}'", userId, DateTime.Now), typeof(UserSettings));
                }

                return result;
            }
            catch (Exception ex)
            {
                LogManager.SystemLog.Warn("", ex);
            }
            return 0;
        }

        /// <summary>
        /// Replaces RedirectServerUrl, which GetSettingsFromReader returns as an empty string when
        /// NULL. A missing row or an error ends in a warning and 0.
        /// </summary>
        public int UpdateRedirectUrl(int userId, string redirectUrl)
        {
            try
            {
                int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                     (@"UPDATE UserSettings SET RedirectServerUrl=@RedirectServerUrl
                       WHERE UserId=@UserId",
                        CommandType.Text,
                        new SqlParameter("@RedirectServerUrl", redirectUrl),
                        new SqlParameter("@UserId", userId));
                if (result < 1)
                {
                    throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  RedirectServerUrl:'{1}'", userId, redirectUrl), typeof(UserSettings));
                }

                LogManager.SystemLog.InfoFormat("UserSettings RedirectServerUrl updated UserId:'{0}' -  LastLoginIp:'{1}'", userId, redirectUrl);

                return result;
            }
            catch (Exception ex)
            {
                LogManager.SystemLog.Warn("", ex);
            }
            return 0;
        }

        /// <summary>
        /// Sets the single UserHasEditInfos flag, which reads back as false when NULL.
        /// </summary>
        public int UpdateUserHasEditInfos(int userId, bool userHasEditInfos)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET UserHasEditInfos=@UserHasEditInfos
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@UserHasEditInfos", userHasEditInfos),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  UserHasEditInfos:'{1}'", userId, userHasEditInfos), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings userHasEditInfos updated UserId:'{0}' -  UserHasEditInfos:'{1}'", userId, userHasEditInfos);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Stores the enum member's name from ToString, or its number when the value has no named
         /// member. UpdateConfigSettings recomputes this column from the gateway group on every
         /// save, so the value written here lasts only until the next configuration save.
         /// </summary>
         public int UpdateOperatorName(int userId, EGatewayOperator gatewayOperator)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET OperatorName=@OperatorName
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@OperatorName", gatewayOperator.ToString()),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  UpdateOperatorName:'{1}'", userId, gatewayOperator.ToString()), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings userHasEditInfos updated UserId:'{0}' -  UpdateOperatorName:'{1}'", userId, gatewayOperator.ToString());

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Stores the text as given. It is written unmasked to both the exception message and the
         /// info log, and reads back as an empty string when NULL.
         /// </summary>
         public int UpdateWhoChangePassword(int userId, string whoChangePassword)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET WhoChangePassword=@WhoChangePassword
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@WhoChangePassword", whoChangePassword),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  WhoChangePassword:'{1}'", userId, whoChangePassword), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings WhoChangePassword updated UserId:'{0}' -  WhoChangePassword:'{1}'", userId, whoChangePassword);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes the single SuspendSubject column; NULL in the row reads back as an empty string.
         /// </summary>
         public int UpdateSuspendSubject(int userId, string suspendSubject)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET SuspendSubject=@SuspendSubject
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@SuspendSubject", suspendSubject),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  SuspendSubject:'{1}'", userId, suspendSubject), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings SuspendSubject updated UserId:'{0}' -  SuspendSubject:'{1}'", userId, suspendSubject);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes the e-mail and SMS activation codes together, so changing one requires passing
         /// the current value of the other. Both codes appear only as *** in the exception and log
         /// text.
         /// </summary>
         public int UpdateAccountActivationCodes(int userId, string accountEmailActivationCode, string accountSmsActivationCode)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET AccountEmailActivationCode=@AccountEmailActivationCode, AccountSmsActivationCode=@AccountSmsActivationCode
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@AccountEmailActivationCode", accountEmailActivationCode),
                         new SqlParameter("@AccountSmsActivationCode", accountSmsActivationCode),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  AccountEmailActivationCode:'{1}', AccountSmsActivationCode:'{2}'", userId, "***", "***"), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings activation codes updated UserId:'{0}' -  AccountEmailActivationCode:'{1}', AccountSmsActivationCode:'{2}'", userId, "***", "***");

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes one reset code, masked as *** in the exception and in the log.
         /// </summary>
         public int UpdateAccountPasswordResetCode(int userId, string accountPasswordResetCode)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET AccountPasswordResetCode=@AccountPasswordResetCode
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@AccountPasswordResetCode", accountPasswordResetCode),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  AccountPasswordResetCode:'{1}'", userId, "***"), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings account settings updated UserId:'{0}' -  AccountPasswordResetCode:'{1}'", userId, "***");

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Runs one UPDATE per user with no surrounding transaction. The first failure stops the
         /// loop, logs a warning and returns 0, while rows already written stay changed. A failure
         /// can be a missing row, a database error or a code list shorter than users. For example,
         /// with three users and a missing second row, the first is updated and the result is 0. An
         /// empty users list returns 0 with no database call, and codes beyond users.Count are
         /// ignored.
         /// </summary>
         public int UpdateAccountPasswordResetCodes(List<User> users, List<string> accountPasswordResetCodes)
         {
             int count = 0;
             try
             {
                 // The index i drives both lists, so users[i] is paired with
                 // accountPasswordResetCodes[i] by position only.
                 for (int i = 0; i < users.Count; i++)
                 {

                     int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                          (@"UPDATE UserSettings SET AccountPasswordResetCode=@AccountPasswordResetCode
                       WHERE UserId=@UserId",
                             CommandType.Text,
                             new SqlParameter("@AccountPasswordResetCode", accountPasswordResetCodes[i]),
                             new SqlParameter("@UserId", users[i].UserId));
                     if (result < 1)
                     {
                         throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  AccountPasswordResetCode:'{1}'", users[i].UserId, "***"), typeof(UserSettings));
                     }

                     LogManager.SystemLog.InfoFormat("UserSettings account settings updated UserId:'{0}' -  AccountPasswordResetCode:'{1}'", users[i].UserId, "***");
                     // The count grows only after a confirmed update, so a normal finish returns
                     // users.Count.
                     count++;
                 }
                 return count;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Stores the count as the caller computed it; the mapper reads NULL as -1.
         /// </summary>
         public int UpdateAccountSmsActivationCount(int userId, int accountSmsActivationCount)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET AccountSmsActivationCount=@AccountSmsActivationCount
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@AccountSmsActivationCount", accountSmsActivationCount),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  AccountSmsActivationCount:'{1}'", userId, accountSmsActivationCount), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings AccountSmsActivationCount updated UserId:'{0}' -  AccountSmsActivationCount:'{1}'", userId, accountSmsActivationCount);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Stores the reseller type and date and sends DateTime.MinValue as NULL. The mapper turns
         /// NULL back into MinValue, so an unset date round-trips. Values are logged in full.
         /// </summary>
         public int UpdatePrimTurkcellResellerSettings(int userId, string primTurkcellResellerType, DateTime primTurkcellResellerDate)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET PrimTurkcellResellerType=@PrimTurkcellResellerType, PrimTurkcellResellerDate=@PrimTurkcellResellerDate
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@PrimTurkcellResellerType", primTurkcellResellerType),
                         new SqlParameter("@PrimTurkcellResellerDate", primTurkcellResellerDate == DateTime.MinValue ? (object)DBNull.Value : primTurkcellResellerDate),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  PrimTurkcellResellerType:'{1}', PrimTurkcellResellerDate:'{2}'", userId, primTurkcellResellerType, primTurkcellResellerDate), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings prim turkcell reseller settings updated UserId:'{0}' -  PrimTurkcellResellerType:'{1}', PrimTurkcellResellerDate:'{2}'", userId, primTurkcellResellerType, primTurkcellResellerDate);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Sets one flag, which reads back as false when NULL.
         /// </summary>
         public int UpdateCanUseDifferentGateway(int userId, bool canUseDifferentGateway)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET CanUseDifferentGateway=@CanUseDifferentGateway
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@CanUseDifferentGateway", canUseDifferentGateway),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  CanUseDifferentGateway:'{1}'", userId, canUseDifferentGateway), typeof(UserSettings));
                 }


                 LogManager.SystemLog.InfoFormat("UserSettings AccountSmsActivationCount updated UserId:'{0}' -  CanUseDifferentGateway:'{1}'", userId, canUseDifferentGateway);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes an explicit value. The mapper reads NULL as true, so a row never written here
         /// already behaves as true, and within this class this method is the only way to store
         /// false.
         /// </summary>
         public int UpdateSendToOnlyPermitted(int userId, bool sendToOnlyPermitted)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings SET SendToOnlyPermitted=@SendToOnlyPermitted
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@SendToOnlyPermitted", sendToOnlyPermitted),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  SendToOnlyPermitted:'{1}'", userId, sendToOnlyPermitted), typeof(UserSettings));
                 }


                 LogManager.SystemLog.InfoFormat("UserSettings SendToOnlyPermitted updated UserId:'{0}' -  SendToOnlyPermitted:'{1}'", userId, sendToOnlyPermitted);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         #region USER SPECIFIC FUNCTIONS

             public bool IsUserClientIpPermitted(UserSettings sett, string clientIp)
             {
                 if (string.IsNullOrEmpty(sett.ConfigRestrictClientIps))
                     return true;
                 // This is checked after the list test, so an empty address is refused only when a
                 // restriction list exists.
                 if (string.IsNullOrEmpty(clientIp))
                     return false;

                 string list = sett.ConfigRestrictClientIps;
                 int index = list.IndexOf(clientIp, StringComparison.Ordinal);
                 while (index >= 0)
                 {
                     int end = index + clientIp.Length;
                     bool startsEntry = index == 0 || !IsIpAddressChar(list[index - 1]);
                     bool endsEntry = end == list.Length || !IsIpAddressChar(list[end]);
                     if (startsEntry && endsEntry)
                         return true;
                     // The search resumes one character after the previous hit, not after its end,
                     // so overlapping occurrences are also tried.
                     index = list.IndexOf(clientIp, index + 1, StringComparison.Ordinal);
                 }
                 return false;
             }

             /// <summary>
             /// Letters, digits, dots and colons count as part of an address, which covers IPv4 and
             /// IPv6 text. Every other character, such as a comma, semicolon, space or slash, acts
             /// as a separator between entries.
             /// </summary>
             private static bool IsIpAddressChar(char c)
             {
                 return char.IsLetterOrDigit(c) || c == '.' || c == ':';
             }

             /// <summary>
             /// Returns the stored failure count while the last failure is under 24 hours old and 0
             /// after that, so the count lapses without any write. For example, a count of 4
             /// stamped 23 hours ago gives 4, and the same count stamped 25 hours ago gives 0. A
             /// MinValue date from a NULL column gives 0, while a future date gives a negative span
             /// and keeps the count.
             /// </summary>
             public int GetDailyBadPasswordCount(UserSettings sett)
             {
                 // TotalHours keeps fractions, so 23.9 hours still counts as inside the window.
                 if (DateTime.UtcNow.Subtract(sett.BadPasswordDate).TotalHours < 24)
                     return sett.BadpasswordCount;
                 return 0;
             }

         #endregion

         #region BULK ANNOY PERIOD

         /// <summary>
         /// Sets the flag and the day count together and stores the day count as given; the mapper
         /// reads NULL days as 0 and a NULL flag as false.
         /// </summary>
         public int UpdateBulkAnnoyPeriod(int userId, bool isBulkAnnoyPeriodActive, int bulkAnnoyPeriodDays)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettings 
                        SET IsBulkAnnoyPeriodActive=@IsBulkAnnoyPeriodActive, BulkAnnoyPeriodDays=@BulkAnnoyPeriodDays
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@IsBulkAnnoyPeriodActive", isBulkAnnoyPeriodActive),
                         new SqlParameter("@BulkAnnoyPeriodDays", bulkAnnoyPeriodDays),
                         new SqlParameter("@UserId", userId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  IsBulkAnnoyPeriodActive:'{1}', BulkAnnoyPeriodDays:'{2}'", userId, isBulkAnnoyPeriodActive, bulkAnnoyPeriodDays), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings BulkAnnoyPeriod updated UserId:'{0}' -  IsBulkAnnoyPeriodActive:'{1}', BulkAnnoyPeriodDays:'{2}'", userId, isBulkAnnoyPeriodActive, bulkAnnoyPeriodDays);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         #endregion
         #region UserSettingsOTP HELPERS

         /// <summary>
         /// TOP 1 returns at most one row, with no ORDER BY to choose which. A user without a row
         /// gets an empty UserSettingsOTP, and database errors reach the caller.
         /// </summary>
         public UserSettingsOTP GetUserSettingsOTP(int userId)
         {
             UserSettingsOTP _sett = new UserSettingsOTP();
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT top 1 * FROM UserSettingsOTP (nolock) WHERE UserId=@UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             if (_reader.Read())
                             {
                                 getSettingsOTPFromReader(_sett, _reader);
                             }
                         });
             return _sett;
         }

         /// <summary>
         /// Every text field reads as an empty string when NULL, and UserId reads as 0.
         /// </summary>
         void getSettingsOTPFromReader(UserSettingsOTP _sett, SqlDataReader _reader)
         {
             _sett.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];
             _sett.ServiceUrl = _reader["ServiceUrl"] == DBNull.Value ? "" : (string)_reader["ServiceUrl"];
             _sett.Username = _reader["Username"] == DBNull.Value ? "" : (string)_reader["Username"];
             _sett.Password = _reader["Password"] == DBNull.Value ? "" : (string)_reader["Password"];
             _sett.Sender = _reader["Sender"] == DBNull.Value ? "" : (string)_reader["Sender"];
         }

         /// <summary>
         /// Inserts a row holding only UserId and leaves the other columns to table defaults.
         /// Nothing checks for an existing row, the count is returned as reported, and any error
         /// becomes a warning carrying the userId and a 0 result.
         /// </summary>
         public int InsertDefaultOTPSettings(int userId)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"INSERT INTO UserSettingsOTP ([UserId])
                       VALUES(@UserId)",
                         CommandType.Text,
                         new SqlParameter("@UserId", userId));

                 LogManager.SystemLog.InfoFormat("UserSettingsOTP tablosuna default settings kaydı oluşturuldu userId:'{0}' ", userId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("userId : " + userId.ToString(), ex);
             }
             return 0;
         }

         public int UpdateUserSettingsOTP(UserSettingsOTP sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsOTP WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsOTP ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE 
                            UserSettingsOTP 
                        SET 
                            ServiceUrl=@ServiceUrl, Username=@Username, 
                            Password=@Password, Sender=@Sender
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@ServiceUrl", sett.ServiceUrl),
                         new SqlParameter("@Username", sett.Username),
                         new SqlParameter("@Password", sett.Password),
                         new SqlParameter("@Sender", sett.Sender),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsOTP User not found to update or insert UserId:'{0}'", sett.UserId), typeof(UserSettingsSubscription));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsOTP subscription updated UserId:'{0}' ", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         #endregion
         #region UserSettingsTcell HELPERS

         /// <summary>
         /// Inserts a bare UserSettingsTcell row holding only UserId. The Tcell setters with an
         /// insert-if-absent step create the same row on demand, but the credit-settings update and
         /// the query-time reset above need it to exist already.
         /// </summary>
         public int InsertDefaultTcellUserSettings(int userId)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"INSERT INTO UserSettingsTcell ([UserId])
                       VALUES(@UserId)",
                         CommandType.Text,
                         new SqlParameter("@UserId", userId));

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell tablosuna default settings kaydı oluşturuldu userId:'{0}' ", userId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("userId : " + userId.ToString(), ex);
             }
             return 0;
         }

         /// <summary>
         /// Follows the same pattern as the other getters: one row by user id, an empty object when
         /// none matches, and errors left to the caller.
         /// </summary>
         public UserSettingsTcell GetUserSettingsTcell(int userId)
         {
             UserSettingsTcell _sett = new UserSettingsTcell();
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT * FROM UserSettingsTcell (nolock) WHERE UserId=@UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             if (_reader.Read())
                             {
                                 GetSettingsTcellFromReader(_sett, _reader);
                             }
                         });
             return _sett;
         }

         /// <summary>
         /// Looks the row up by the SMS_MSISDN column, with the SRC_MSISDN argument as its value,
         /// instead of by user id. An unmatched number gives an empty object whose UserId is
         /// whatever the constructor set.
         /// </summary>
         public UserSettingsTcell GetUserSettingsTcell(string SRC_MSISDN)
         {
             UserSettingsTcell _sett = new UserSettingsTcell();
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT * FROM UserSettingsTcell (nolock) WHERE SMS_MSISDN=@SMS_MSISDN",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@SMS_MSISDN", SRC_MSISDN) },
                         (_reader) =>
                         {
                             // When several users store the same SMS_MSISDN, only the first row
                             // returned is mapped. The query has no ORDER BY, so which row that is
                             // is not fixed.
                             if (_reader.Read())
                             {
                                 GetSettingsTcellFromReader(_sett, _reader);
                             }
                         });
             return _sett;
         }

         /// <summary>
         /// Reads every service group of a UserSettingsTcell row. Text fields default to an empty
         /// string, IsActive flags to false, the three credit amounts to -1, and the last credit
         /// query to DateTime.MinValue. Every named column must exist in the row, and each cast
         /// must match the column's CLR type exactly.
         /// </summary>
         void GetSettingsTcellFromReader(UserSettingsTcell _sett, SqlDataReader _reader)
         {
             _sett.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];

             _sett.VoiceMessage_Msisdn = _reader["VoiceMessage_Msisdn"] == DBNull.Value ? "" : (string)_reader["VoiceMessage_Msisdn"];
             _sett.VoiceMessage_UserName = _reader["VoiceMessage_UserName"] == DBNull.Value ? "" : (string)_reader["VoiceMessage_UserName"];
             _sett.VoiceMessage_Password = _reader["VoiceMessage_Password"] == DBNull.Value ? "" : (string)_reader["VoiceMessage_Password"];
             _sett.VoiceMessage_IsActive = _reader["VoiceMessage_IsActive"] != DBNull.Value && (bool)_reader["VoiceMessage_IsActive"];

             _sett.TargetedMessage_IsActive = _reader["TargetedMessage_IsActive"] != DBNull.Value && (bool)_reader["TargetedMessage_IsActive"];
             _sett.TargetedMessage_Msisdn = _reader["TargetedMessage_Msisdn"] == DBNull.Value ? "" : (string)_reader["TargetedMessage_Msisdn"];
             _sett.TargetedMessage_VariantId = _reader["TargetedMessage_VariantId"] == DBNull.Value ? "" : (string)_reader["TargetedMessage_VariantId"];
             _sett.TargetedMessage_CID = _reader["TargetedMessage_CID"] == DBNull.Value ? "" : (string)_reader["TargetedMessage_CID"];
             _sett.TargetedMessage_Alphanumeric1 = _reader["TargetedMessage_Alphanumeric1"] == DBNull.Value ? "" : (string)_reader["TargetedMessage_Alphanumeric1"];
             _sett.TargetedMessage_Alphanumeric2 = _reader["TargetedMessage_Alphanumeric2"] == DBNull.Value ? "" : (string)_reader["TargetedMessage_Alphanumeric2"];
             _sett.TargetedMessage_Alphanumeric3 = _reader["TargetedMessage_Alphanumeric3"] == DBNull.Value ? "" : (string)_reader["TargetedMessage_Alphanumeric3"];

             _sett.TargetedMessageMMS_IsActive = _reader["TargetedMessageMMS_IsActive"] != DBNull.Value && (bool)_reader["TargetedMessageMMS_IsActive"];
             _sett.TargetedMessageMMS_Msisdn = _reader["TargetedMessageMMS_Msisdn"] == DBNull.Value ? "" : (string)_reader["TargetedMessageMMS_Msisdn"];
             _sett.TargetedMessageMMS_VariantId = _reader["TargetedMessageMMS_VariantId"] == DBNull.Value ? "" : (string)_reader["TargetedMessageMMS_VariantId"];
             _sett.TargetedMessageMMS_CID = _reader["TargetedMessageMMS_CID"] == DBNull.Value ? "" : (string)_reader["TargetedMessageMMS_CID"];
             _sett.TargetedMessageMMS_Alphanumeric1 = _reader["TargetedMessageMMS_Alphanumeric1"] == DBNull.Value ? "" : (string)_reader["TargetedMessageMMS_Alphanumeric1"];
             _sett.TargetedMessageMMS_Alphanumeric2 = _reader["TargetedMessageMMS_Alphanumeric2"] == DBNull.Value ? "" : (string)_reader["TargetedMessageMMS_Alphanumeric2"];
             _sett.TargetedMessageMMS_Alphanumeric3 = _reader["TargetedMessageMMS_Alphanumeric3"] == DBNull.Value ? "" : (string)_reader["TargetedMessageMMS_Alphanumeric3"];

             _sett.MMS_IsActive = _reader["MMS_IsActive"] != DBNull.Value && (bool)_reader["MMS_IsActive"];
             // The column is named MMS_MSISDN while the property is MMS_Msisdn; the MMS setter
             // writes the same upper-case column name.
             _sett.MMS_Msisdn = _reader["MMS_MSISDN"] == DBNull.Value ? "" : (string)_reader["MMS_MSISDN"];
             _sett.MMS_VariantId = _reader["MMS_VariantId"] == DBNull.Value ? "" : (string)_reader["MMS_VariantId"];
             _sett.MMS_CID = _reader["MMS_CID"] == DBNull.Value ? "" : (string)_reader["MMS_CID"];
             _sett.MMS_Alphanumeric1 = _reader["MMS_Alphanumeric1"] == DBNull.Value ? "" : (string)_reader["MMS_Alphanumeric1"];
             _sett.MMS_Alphanumeric2 = _reader["MMS_Alphanumeric2"] == DBNull.Value ? "" : (string)_reader["MMS_Alphanumeric2"];
             _sett.MMS_Alphanumeric3 = _reader["MMS_Alphanumeric3"] == DBNull.Value ? "" : (string)_reader["MMS_Alphanumeric3"];

             _sett.WapPush_IsActive = _reader["WapPush_IsActive"] != DBNull.Value && (bool)_reader["WapPush_IsActive"];
             _sett.WapPush_Msisdn = _reader["WapPush_MSISDN"] == DBNull.Value ? "" : (string)_reader["WapPush_MSISDN"];
             _sett.WapPush_VariantId = _reader["WapPush_VariantId"] == DBNull.Value ? "" : (string)_reader["WapPush_VariantId"];
             _sett.WapPush_CID = _reader["WapPush_CID"] == DBNull.Value ? "" : (string)_reader["WapPush_CID"];

             _sett.MobileInfo_IsActive = _reader["MobileInfo_IsActive"] != DBNull.Value && (bool)_reader["MobileInfo_IsActive"];
             _sett.MobileInfo_Msisdn = _reader["MobileInfo_Msisdn"] == DBNull.Value ? "" : (string)_reader["MobileInfo_Msisdn"];
             _sett.MobileInfo_VariantId = _reader["MobileInfo_VariantId"] == DBNull.Value ? "" : (string)_reader["MobileInfo_VariantId"];
             _sett.MobileInfo_CID = _reader["MobileInfo_CID"] == DBNull.Value ? "" : (string)_reader["MobileInfo_CID"];
             _sett.MobileInfo_Alphanumeric1 = _reader["MobileInfo_Alphanumeric1"] == DBNull.Value ? "" : (string)_reader["MobileInfo_Alphanumeric1"];
             _sett.MobileInfo_Alphanumeric2 = _reader["MobileInfo_Alphanumeric2"] == DBNull.Value ? "" : (string)_reader["MobileInfo_Alphanumeric2"];
             _sett.MobileInfo_Alphanumeric3 = _reader["MobileInfo_Alphanumeric3"] == DBNull.Value ? "" : (string)_reader["MobileInfo_Alphanumeric3"];

             _sett.SmartCapabilities_IsActive = _reader["SmartCapabilities_IsActive"] != DBNull.Value && (bool)_reader["SmartCapabilities_IsActive"];
             _sett.SmartCapabilities_UserId = _reader["SmartCapabilities_UserId"] == DBNull.Value ? "" : (string)_reader["SmartCapabilities_UserId"];
             _sett.SmartCapabilities_Password = _reader["SmartCapabilities_Password"] == DBNull.Value ? "" : (string)_reader["SmartCapabilities_Password"];
             _sett.SmartCapabilities_VariantId = _reader["SmartCapabilities_VariantId"] == DBNull.Value ? "" : (string)_reader["SmartCapabilities_VariantId"];
             _sett.SmartCapabilities_Vdfn_Username = _reader["SmartCapabilities_Vdfn_Username"] == DBNull.Value ? "" : (string)_reader["SmartCapabilities_Vdfn_Username"];
             _sett.SmartCapabilities_Vdfn_Password = _reader["SmartCapabilities_Vdfn_Password"] == DBNull.Value ? "" : (string)_reader["SmartCapabilities_Vdfn_Password"];
             _sett.SmartCapabilities_Telvirix_Username = _reader["SmartCapabilities_Telvirix_Username"] == DBNull.Value ? "" : (string)_reader["SmartCapabilities_Telvirix_Username"];
             _sett.SmartCapabilities_Telvirix_Password = _reader["SmartCapabilities_Telvirix_Password"] == DBNull.Value ? "" : (string)_reader["SmartCapabilities_Telvirix_Password"];

             _sett.SimInteraktif_IsActive = _reader["SimInteraktif_IsActive"] != DBNull.Value && (bool)_reader["SimInteraktif_IsActive"];
             _sett.SimInteraktif_UserId = _reader["SimInteraktif_UserId"] == DBNull.Value ? "" : (string)_reader["SimInteraktif_UserId"];
             _sett.SimInteraktif_Password = _reader["SimInteraktif_Password"] == DBNull.Value ? "" : (string)_reader["SimInteraktif_Password"];
             _sett.SimInteraktif_VariantId = _reader["SimInteraktif_VariantId"] == DBNull.Value ? "" : (string)_reader["SimInteraktif_VariantId"];

             _sett.SMS_IsActive = _reader["SMS_IsActive"] != DBNull.Value && (bool)_reader["SMS_IsActive"];
             _sett.SMS_TTMSISDN = _reader["SMS_TTMSISDN"] == DBNull.Value ? "" : (string)_reader["SMS_TTMSISDN"];
             _sett.SMS_MSISDN = _reader["SMS_MSISDN"] == DBNull.Value ? "" : (string)_reader["SMS_MSISDN"];
             _sett.SMS_SRCMSISDN = _reader["SMS_SRCMSISDN"] == DBNull.Value ? "" : (string)_reader["SMS_SRCMSISDN"];
             _sett.SMS_VariantId = _reader["SMS_VariantId"] == DBNull.Value ? "" : (string)_reader["SMS_VariantId"];
             _sett.SMS_CID = _reader["SMS_CID"] == DBNull.Value ? "" : (string)_reader["SMS_CID"];
             _sett.SMS_Turkce_IsActive = _reader["SMS_Turkce_IsActive"] != DBNull.Value && (bool)_reader["SMS_Turkce_IsActive"];

             // NULL becomes DateTime.MinValue, which the credit-settings update sends back as
             // NULL, so an unset time round-trips.
             _sett.TurkcellKrediLastQuery = _reader["TurkcellKrediLastQuery"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["TurkcellKrediLastQuery"];
             // NULL amounts read as -1, and the credit-settings update stores them as given, so an
             // amount saved back without being read from a value becomes a stored -1.
             _sett.TurkcellKrediMA = _reader["TurkcellKrediMA"] == DBNull.Value ? -1 : (decimal)_reader["TurkcellKrediMA"];
             _sett.TurkcellKrediSMSDA = _reader["TurkcellKrediSMSDA"] == DBNull.Value ? -1 : (decimal)_reader["TurkcellKrediSMSDA"];
             _sett.TurkcellKrediMMSDA = _reader["TurkcellKrediMMSDA"] == DBNull.Value ? -1 : (decimal)_reader["TurkcellKrediMMSDA"];

             _sett.TCKN_IsActive = _reader["TCKN_IsActive"] != DBNull.Value && (bool)_reader["TCKN_IsActive"];
             _sett.TCKN_Alphanumeric1 = _reader["TCKN_Alphanumeric1"] == DBNull.Value ? "" : (string)_reader["TCKN_Alphanumeric1"];
             _sett.TCKN_Alphanumeric2 = _reader["TCKN_Alphanumeric2"] == DBNull.Value ? "" : (string)_reader["TCKN_Alphanumeric2"];
             _sett.TCKN_Alphanumeric3 = _reader["TCKN_Alphanumeric3"] == DBNull.Value ? "" : (string)_reader["TCKN_Alphanumeric3"];

             _sett.VergiNo_IsActive = _reader["VergiNo_IsActive"] != DBNull.Value && (bool)_reader["VergiNo_IsActive"];

             _sett.TurkcellAbroad_IsActive = _reader["TurkcellAbroad_IsActive"] != DBNull.Value && (bool)_reader["TurkcellAbroad_IsActive"];

             _sett.VIP_OTPSIM = _reader["VIP_OTPSIM"] == DBNull.Value ? "" : (string)_reader["VIP_OTPSIM"];
             _sett.VIP_ONNETSIMCHANGE = _reader["VIP_ONNETSIMCHANGE"] == DBNull.Value ? "" : (string)_reader["VIP_ONNETSIMCHANGE"];

         }


         /// <summary>
         /// Creates the Tcell row when it is absent, then writes the voice message group. Empty or
         /// null text goes to the database as NULL, while whitespace-only text is kept. The
         /// password appears as *** in the exception and the log, but the user name and number do
         /// not.
         /// </summary>
         public int UpdateVoiceMessage(UserSettingsTcell sett)
         {
             try
             {
                 // This is the three-step batch shared by the insert-if-absent setters: count the
                 // user's rows into @C, insert a row holding only UserId when the count is 0, then
                 // UPDATE by UserId.
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET VoiceMessage_Msisdn=@VoiceMessage_Msisdn, VoiceMessage_UserName=@VoiceMessage_UserName, 
                            VoiceMessage_Password=@VoiceMessage_Password, VoiceMessage_IsActive=@VoiceMessage_IsActive
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@VoiceMessage_Msisdn", !string.IsNullOrEmpty(sett.VoiceMessage_Msisdn) ? sett.VoiceMessage_Msisdn : (object)DBNull.Value),
                         new SqlParameter("@VoiceMessage_UserName", !string.IsNullOrEmpty(sett.VoiceMessage_UserName) ? sett.VoiceMessage_UserName : (object)DBNull.Value),
                         new SqlParameter("@VoiceMessage_Password", !string.IsNullOrEmpty(sett.VoiceMessage_Password) ? sett.VoiceMessage_Password : (object)DBNull.Value),
                         new SqlParameter("@VoiceMessage_IsActive", sett.VoiceMessage_IsActive),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  VoiceMessage_UserName:'{1}', VoiceMessage_Password:'{2}', VoiceMessage_IsActive:'{3}', VoiceMessage_Msisdn:'{4}'", sett.UserId, sett.VoiceMessage_UserName, "***", sett.VoiceMessage_IsActive, sett.VoiceMessage_Msisdn), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell VoiceMessageSett updated UserId:'{0}' -  VoiceMessage_UserName:'{1}', VoiceMessage_Password:'{2}', VoiceMessage_IsActive:'{3}', VoiceMessage_Msisdn:'{4}'", sett.UserId, sett.VoiceMessage_UserName, "***", sett.VoiceMessage_IsActive, sett.VoiceMessage_Msisdn);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes the targeted message group with the same insert-if-absent batch. The flag is
         /// always written, and each of the six text fields goes as NULL when null or empty.
         /// </summary>
         public int UpdateTargetedMessage(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET TargetedMessage_IsActive=@TargetedMessage_IsActive, TargetedMessage_Msisdn=@TargetedMessage_Msisdn, 
                            TargetedMessage_VariantId=@TargetedMessage_VariantId, TargetedMessage_CID=@TargetedMessage_CID, TargetedMessage_Alphanumeric1=@TargetedMessage_Alphanumeric1,
                            TargetedMessage_Alphanumeric2=@TargetedMessage_Alphanumeric2, TargetedMessage_Alphanumeric3=@TargetedMessage_Alphanumeric3
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@TargetedMessage_IsActive", sett.TargetedMessage_IsActive),
                         new SqlParameter("@TargetedMessage_Msisdn", !string.IsNullOrEmpty(sett.TargetedMessage_Msisdn) ? sett.TargetedMessage_Msisdn : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessage_VariantId", !string.IsNullOrEmpty(sett.TargetedMessage_VariantId) ? sett.TargetedMessage_VariantId : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessage_CID", !string.IsNullOrEmpty(sett.TargetedMessage_CID) ? sett.TargetedMessage_CID : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessage_Alphanumeric1", !string.IsNullOrEmpty(sett.TargetedMessage_Alphanumeric1) ? sett.TargetedMessage_Alphanumeric1 : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessage_Alphanumeric2", !string.IsNullOrEmpty(sett.TargetedMessage_Alphanumeric2) ? sett.TargetedMessage_Alphanumeric2 : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessage_Alphanumeric3", !string.IsNullOrEmpty(sett.TargetedMessage_Alphanumeric3) ? sett.TargetedMessage_Alphanumeric3 : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  TargetedMessage",sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell TargetedMessageSettings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// This is the MMS counterpart of the targeted message group: the same seven columns under
         /// a TargetedMessageMMS prefix, with the same NULL handling.
         /// </summary>
         public int UpdateTargetedMessageMMS(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET TargetedMessageMMS_IsActive=@TargetedMessageMMS_IsActive, TargetedMessageMMS_Msisdn=@TargetedMessageMMS_Msisdn, 
                            TargetedMessageMMS_VariantId=@TargetedMessageMMS_VariantId, TargetedMessageMMS_CID=@TargetedMessageMMS_CID, 
                            TargetedMessageMMS_Alphanumeric1=@TargetedMessageMMS_Alphanumeric1,
                            TargetedMessageMMS_Alphanumeric2=@TargetedMessageMMS_Alphanumeric2, TargetedMessageMMS_Alphanumeric3=@TargetedMessageMMS_Alphanumeric3
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@TargetedMessageMMS_IsActive", sett.TargetedMessageMMS_IsActive),
                         new SqlParameter("@TargetedMessageMMS_Msisdn", !string.IsNullOrEmpty(sett.TargetedMessageMMS_Msisdn) ? sett.TargetedMessageMMS_Msisdn : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessageMMS_VariantId", !string.IsNullOrEmpty(sett.TargetedMessageMMS_VariantId) ? sett.TargetedMessageMMS_VariantId : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessageMMS_CID", !string.IsNullOrEmpty(sett.TargetedMessageMMS_CID) ? sett.TargetedMessageMMS_CID : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessageMMS_Alphanumeric1", !string.IsNullOrEmpty(sett.TargetedMessageMMS_Alphanumeric1) ? sett.TargetedMessageMMS_Alphanumeric1 : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessageMMS_Alphanumeric2", !string.IsNullOrEmpty(sett.TargetedMessageMMS_Alphanumeric2) ? sett.TargetedMessageMMS_Alphanumeric2 : (object)DBNull.Value),
                         new SqlParameter("@TargetedMessageMMS_Alphanumeric3", !string.IsNullOrEmpty(sett.TargetedMessageMMS_Alphanumeric3) ? sett.TargetedMessageMMS_Alphanumeric3 : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  TargetedMessage", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell TargetedMessageSettings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         public int UpdateTcellMMS(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET MMS_IsActive=@MMS_IsActive, MMS_MSISDN=@MMS_MSISDN, 
                            MMS_VariantId=@MMS_VariantId, MMS_CID=@MMS_CID, 
                            MMS_Alphanumeric1=@MMS_Alphanumeric1,
                            MMS_Alphanumeric2=@MMS_Alphanumeric2, MMS_Alphanumeric3=@MMS_Alphanumeric3
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@MMS_IsActive", sett.MMS_IsActive),
                         new SqlParameter("@MMS_MSISDN", !string.IsNullOrEmpty(sett.MMS_Msisdn) ? sett.MMS_Msisdn : (object)DBNull.Value),
                         new SqlParameter("@MMS_VariantId", !string.IsNullOrEmpty(sett.MMS_VariantId) ? sett.MMS_VariantId : (object)DBNull.Value),
                         new SqlParameter("@MMS_CID", !string.IsNullOrEmpty(sett.MMS_CID) ? sett.MMS_CID : (object)DBNull.Value),
                         new SqlParameter("@MMS_Alphanumeric1", !string.IsNullOrEmpty(sett.MMS_Alphanumeric1) ? sett.MMS_Alphanumeric1 : (object)DBNull.Value),
                         new SqlParameter("@MMS_Alphanumeric2", !string.IsNullOrEmpty(sett.MMS_Alphanumeric2) ? sett.MMS_Alphanumeric2 : (object)DBNull.Value),
                         new SqlParameter("@MMS_Alphanumeric3", !string.IsNullOrEmpty(sett.MMS_Alphanumeric3) ? sett.MMS_Alphanumeric3 : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  MMS", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell MMS settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes a smaller group of four columns (flag, number, variant and CID) with no
         /// alphanumeric fields; empty text is stored as NULL.
         /// </summary>
         public int UpdateTcellWapPush(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET WapPush_IsActive=@WapPush_IsActive, WapPush_MSISDN=@WapPush_MSISDN, 
                            WapPush_VariantId=@WapPush_VariantId, WapPush_CID=@WapPush_CID
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@WapPush_IsActive", sett.WapPush_IsActive),
                         new SqlParameter("@WapPush_MSISDN", !string.IsNullOrEmpty(sett.WapPush_Msisdn) ? sett.WapPush_Msisdn : (object)DBNull.Value),
                         new SqlParameter("@WapPush_VariantId", !string.IsNullOrEmpty(sett.WapPush_VariantId) ? sett.WapPush_VariantId : (object)DBNull.Value),
                         new SqlParameter("@WapPush_CID", !string.IsNullOrEmpty(sett.WapPush_CID) ? sett.WapPush_CID : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  WapPush", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell WapPush settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes the mobile info group, which has the same seven-column layout and NULL handling
         /// as the targeted message group.
         /// </summary>
         public int UpdateMobileInfo(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET MobileInfo_IsActive=@MobileInfo_IsActive, MobileInfo_Msisdn=@MobileInfo_Msisdn, 
                            MobileInfo_VariantId=@MobileInfo_VariantId, MobileInfo_CID=@MobileInfo_CID, MobileInfo_Alphanumeric1=@MobileInfo_Alphanumeric1,
                            MobileInfo_Alphanumeric2=@MobileInfo_Alphanumeric2, MobileInfo_Alphanumeric3=@MobileInfo_Alphanumeric3
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@MobileInfo_IsActive", sett.MobileInfo_IsActive),
                         new SqlParameter("@MobileInfo_Msisdn", !string.IsNullOrEmpty(sett.MobileInfo_Msisdn) ? sett.MobileInfo_Msisdn : (object)DBNull.Value),
                         new SqlParameter("@MobileInfo_VariantId", !string.IsNullOrEmpty(sett.MobileInfo_VariantId) ? sett.MobileInfo_VariantId : (object)DBNull.Value),
                         new SqlParameter("@MobileInfo_CID", !string.IsNullOrEmpty(sett.MobileInfo_CID) ? sett.MobileInfo_CID : (object)DBNull.Value),
                         new SqlParameter("@MobileInfo_Alphanumeric1", !string.IsNullOrEmpty(sett.MobileInfo_Alphanumeric1) ? sett.MobileInfo_Alphanumeric1 : (object)DBNull.Value),
                         new SqlParameter("@MobileInfo_Alphanumeric2", !string.IsNullOrEmpty(sett.MobileInfo_Alphanumeric2) ? sett.MobileInfo_Alphanumeric2 : (object)DBNull.Value),
                         new SqlParameter("@MobileInfo_Alphanumeric3", !string.IsNullOrEmpty(sett.MobileInfo_Alphanumeric3) ? sett.MobileInfo_Alphanumeric3 : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  MobileInfo", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell MobileInfoSettings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes the flag, user id, password and variant. The user id is passed as it is, so an
         /// empty string stays empty, while an empty password or variant becomes NULL. The two
         /// other credential pairs in the same row are written only by the two methods that follow.
         /// </summary>
         public int UpdateTcellSmartCapabilities(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET SmartCapabilities_IsActive=@SmartCapabilities_IsActive, SmartCapabilities_UserId=@SmartCapabilities_UserId, 
                            SmartCapabilities_Password=@SmartCapabilities_Password, SmartCapabilities_VariantId=@SmartCapabilities_VariantId
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@SmartCapabilities_IsActive", sett.SmartCapabilities_IsActive),
                         new SqlParameter("@SmartCapabilities_UserId", sett.SmartCapabilities_UserId),
                         new SqlParameter("@SmartCapabilities_Password", !string.IsNullOrEmpty(sett.SmartCapabilities_Password) ? sett.SmartCapabilities_Password : (object)DBNull.Value),
                         new SqlParameter("@SmartCapabilities_VariantId", !string.IsNullOrEmpty(sett.SmartCapabilities_VariantId) ? sett.SmartCapabilities_VariantId : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SmartCapabilities", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell SmartCapabilities settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes only one user name and password pair, each NULL when empty, and leaves the
         /// SmartCapabilities flag, user id and variant as they are.
         /// </summary>
         public int UpdateTcellSmartCapabilitiesTelvirix(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET SmartCapabilities_Telvirix_Username=@SmartCapabilities_Telvirix_Username, 
                            SmartCapabilities_Telvirix_Password=@SmartCapabilities_Telvirix_Password
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@SmartCapabilities_UserId", sett.SmartCapabilities_UserId),
                         new SqlParameter("@SmartCapabilities_Telvirix_Username", !string.IsNullOrEmpty(sett.SmartCapabilities_Telvirix_Username) ? sett.SmartCapabilities_Telvirix_Username : (object)DBNull.Value),
                         new SqlParameter("@SmartCapabilities_Telvirix_Password", !string.IsNullOrEmpty(sett.SmartCapabilities_Telvirix_Password) ? sett.SmartCapabilities_Telvirix_Password : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SmartCapabilities", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell SmartCapabilities Telvirix settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Has the same shape as the method above, applied to the Vdfn credential pair.
         /// </summary>
         public int UpdateTcellSmartCapabilitiesVdfn(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET SmartCapabilities_Vdfn_Username=@SmartCapabilities_Vdfn_Username, 
                            SmartCapabilities_Vdfn_Password=@SmartCapabilities_Vdfn_Password
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@SmartCapabilities_UserId", sett.SmartCapabilities_UserId),
                         new SqlParameter("@SmartCapabilities_Vdfn_Username", !string.IsNullOrEmpty(sett.SmartCapabilities_Vdfn_Username) ? sett.SmartCapabilities_Vdfn_Username : (object)DBNull.Value),
                         new SqlParameter("@SmartCapabilities_Vdfn_Password", !string.IsNullOrEmpty(sett.SmartCapabilities_Vdfn_Password) ? sett.SmartCapabilities_Vdfn_Password : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SmartCapabilities", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell SmartCapabilities Telvirix settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Has the same layout as the SmartCapabilities group: the user id is passed as it is, and
         /// an empty password or variant becomes NULL.
         /// </summary>
         public int UpdateTcellSimInteraktif(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET SimInteraktif_IsActive=@SimInteraktif_IsActive, SimInteraktif_UserId=@SimInteraktif_UserId, 
                            SimInteraktif_Password=@SimInteraktif_Password, SimInteraktif_VariantId=@SimInteraktif_VariantId
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@SimInteraktif_IsActive", sett.SimInteraktif_IsActive),
                         new SqlParameter("@SimInteraktif_UserId", sett.SimInteraktif_UserId),
                         new SqlParameter("@SimInteraktif_Password", !string.IsNullOrEmpty(sett.SimInteraktif_Password) ? sett.SimInteraktif_Password : (object)DBNull.Value),
                         new SqlParameter("@SimInteraktif_VariantId", !string.IsNullOrEmpty(sett.SimInteraktif_VariantId) ? sett.SimInteraktif_VariantId : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SimInteraktif", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell SimInteraktif settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes the SMS group, including SMS_MSISDN, the column that the string overload of
         /// GetUserSettingsTcell searches; changing it changes which user that lookup finds.
         /// Parameters bind by name, so their order in the list need not follow the SET list.
         /// </summary>
         public int UpdateTcellSMS(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell
                        SET SMS_IsActive=@SMS_IsActive, 
                            SMS_MSISDN=@SMS_MSISDN, 
                            SMS_TTMSISDN=@SMS_TTMSISDN, 
                            SMS_SRCMSISDN = @SMS_SRCMSISDN,
                            SMS_VariantId=@SMS_VariantId, 
                            SMS_CID=@SMS_CID, 
                            SMS_Turkce_IsActive=@SMS_Turkce_IsActive
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@SMS_IsActive", sett.SMS_IsActive),
                         new SqlParameter("@SMS_TTMSISDN", !string.IsNullOrEmpty(sett.SMS_TTMSISDN) ? sett.SMS_TTMSISDN : (object)DBNull.Value),
                         new SqlParameter("@SMS_MSISDN", !string.IsNullOrEmpty(sett.SMS_MSISDN) ? sett.SMS_MSISDN : (object)DBNull.Value),
                         new SqlParameter("@SMS_SRCMSISDN", !string.IsNullOrEmpty(sett.SMS_SRCMSISDN) ? sett.SMS_SRCMSISDN : (object)DBNull.Value),
                         new SqlParameter("@SMS_VariantId", !string.IsNullOrEmpty(sett.SMS_VariantId) ? sett.SMS_VariantId : (object)DBNull.Value),
                         new SqlParameter("@SMS_CID", !string.IsNullOrEmpty(sett.SMS_CID) ? sett.SMS_CID : (object)DBNull.Value),
                         new SqlParameter("@SMS_Turkce_IsActive", sett.SMS_Turkce_IsActive),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SMS", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell SMS settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Renames the user in the Users table, using only sett.UserId from the Tcell object.
         /// There is no count check: when no Users row matches, the result is 0 and the info line
         /// is still written. Only a database error reaches the warning.
         /// </summary>
         public int UpdateUserName(UserSettingsTcell sett, string username)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                       (@"  UPDATE Users
                        SET Username=@Username
                        WHERE UserId=@UserId
                     ",
                          CommandType.Text,
                          new SqlParameter("@Username", username),
                          new SqlParameter("@UserId", sett.UserId));

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell username is updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Runs a plain UPDATE without an insert-if-absent step, so a user without a
         /// UserSettingsTcell row gets the warning and 0. A MinValue query time is stored as NULL,
         /// and the three amounts are stored as given, -1 included.
         /// </summary>
         public int UpdateTurkcellCreditSettings(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"UPDATE UserSettingsTcell SET TurkcellKrediLastQuery=@TurkcellKrediLastQuery, TurkcellKrediMA=@TurkcellKrediMA,
                                            TurkcellKrediSMSDA=@TurkcellKrediSMSDA, TurkcellKrediMMSDA=@TurkcellKrediMMSDA
                       WHERE UserId=@UserId",
                         CommandType.Text,
                         new SqlParameter("@TurkcellKrediLastQuery", sett.TurkcellKrediLastQuery == DateTime.MinValue ? DBNull.Value : (object)sett.TurkcellKrediLastQuery),
                         new SqlParameter("@TurkcellKrediMA", sett.TurkcellKrediMA),
                         new SqlParameter("@TurkcellKrediSMSDA", sett.TurkcellKrediSMSDA),
                         new SqlParameter("@TurkcellKrediMMSDA", sett.TurkcellKrediMMSDA),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettings User not found to update UserId:'{0}' -  TurkcellKrediLastQuery:'{1}', TurkcellKrediMA:'{2}', TurkcellKrediSMSDA:'{3}', TurkcellKrediMMSDA:'{4}'",
                         sett.UserId, sett.TurkcellKrediLastQuery, sett.TurkcellKrediMA, sett.TurkcellKrediSMSDA, sett.TurkcellKrediMMSDA), typeof(UserSettings));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettings Turkcell Credits updated UserId:'{0}' -  TurkcellKrediLastQuery:'{1}', TurkcellKrediMA:'{2}', TurkcellKrediSMSDA:'{3}', TurkcellKrediMMSDA:'{4}'",
                         sett.UserId, sett.TurkcellKrediLastQuery, sett.TurkcellKrediMA, sett.TurkcellKrediSMSDA, sett.TurkcellKrediMMSDA);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes a flag plus three alphanumeric fields, each NULL when null or empty, after
         /// creating the row when it is absent.
         /// </summary>
         public int UpdateTcellTCKN(UserSettingsTcell sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET TCKN_IsActive=@TCKN_IsActive,
                            TCKN_Alphanumeric1=@TCKN_Alphanumeric1,
                            TCKN_Alphanumeric2=@TCKN_Alphanumeric2, TCKN_Alphanumeric3=@TCKN_Alphanumeric3                            
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@TCKN_IsActive", sett.TCKN_IsActive),
                         new SqlParameter("@TCKN_Alphanumeric1", !string.IsNullOrEmpty(sett.TCKN_Alphanumeric1) ? sett.TCKN_Alphanumeric1 : (object)DBNull.Value),
                         new SqlParameter("@TCKN_Alphanumeric2", !string.IsNullOrEmpty(sett.TCKN_Alphanumeric2) ? sett.TCKN_Alphanumeric2 : (object)DBNull.Value),
                         new SqlParameter("@TCKN_Alphanumeric3", !string.IsNullOrEmpty(sett.TCKN_Alphanumeric3) ? sett.TCKN_Alphanumeric3 : (object)DBNull.Value),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SMS", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell TCKN settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes only the VergiNo flag. The insert-if-absent step still runs first, so a call
         /// also creates the row.
         /// </summary>
         public int UpdateTcellVergiNo(UserSettingsTcell sett)
         {
             try
             {

                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET VergiNo_IsActive=@VergiNo_IsActive
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@VergiNo_IsActive", sett.VergiNo_IsActive),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SMS", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell VergiNo settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Writes only the abroad flag, creating the row first when it is absent.
         /// </summary>
         public int UpdateTcellAbroad(UserSettingsTcell sett)
         {
             try
             {

                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET TurkcellAbroad_IsActive=@TurkcellAbroad_IsActive
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@TurkcellAbroad_IsActive", sett.TurkcellAbroad_IsActive),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SMS", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell Abroad settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Passes both VIP text fields as they are, so an empty string is stored as empty rather
         /// than NULL, unlike the other Tcell text fields.
         /// </summary>
         public int UpdateVIP(UserSettingsTcell sett)
         {
             try
             {

                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcell WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcell ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsTcell SET VIP_OTPSIM=@VIP_OTPSIM, VIP_ONNETSIMCHANGE=@VIP_ONNETSIMCHANGE
                        WHERE UserId=@UserId
                     ",
                         CommandType.Text,
                         new SqlParameter("@VIP_OTPSIM", sett.VIP_OTPSIM),
                         new SqlParameter("@VIP_ONNETSIMCHANGE", sett.VIP_ONNETSIMCHANGE),
                          new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcell User not found to update or insert UserId:'{0}' -  SMS", sett.UserId), typeof(UserSettingsTcell));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell Tcell VIP settings updated UserId:'{0}'", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         #endregion
         #region UserSettingsAlert HELPERS

         /// <summary>
         /// Inserts an alert row holding only UserId. The other columns take table defaults, and
         /// the mapper reads NULL flags as false.
         /// </summary>
         public int InsertDefaultAlertSettings(int userId)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"INSERT INTO UserSettingsAlert ([UserId])
                       VALUES(@UserId)",
                         CommandType.Text,
                         new SqlParameter("@UserId", userId));

                 LogManager.SystemLog.InfoFormat("UserSettingsAlert tablosuna default settings kaydı oluşturuldu userId:'{0}' ", userId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("userId : " + userId.ToString(), ex);
             }
             return 0;
         }

         /// <summary>
         /// Follows the same getter pattern: the first matching row, an empty object when none
         /// matches, and errors left to the caller.
         /// </summary>
         public UserSettingsAlert GetUserSettingsAlert(int userId)
         {

             UserSettingsAlert _sett = new UserSettingsAlert();
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT * FROM UserSettingsAlert (nolock) WHERE UserId=@UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             if (_reader.Read())
                             {
                                 GetSettingsAlertFromReader(_sett, _reader);
                             }
                         });
             return _sett;
         }

         /// <summary>
         /// Reads eight flags in four Admin/Stuff pairs; each reads as false when NULL.
         /// </summary>
         void GetSettingsAlertFromReader(UserSettingsAlert _sett, SqlDataReader _reader)
         {
             _sett.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];

             _sett.NewsletterAdmin = _reader["NewsletterAdmin"] != DBNull.Value && (bool)_reader["NewsletterAdmin"];
             _sett.NewsletterStuff = _reader["NewsletterStuff"] != DBNull.Value && (bool)_reader["NewsletterStuff"];

             _sett.CyriticalSystemAdmin = _reader["CyriticalSystemAdmin"] != DBNull.Value && (bool)_reader["CyriticalSystemAdmin"];
             _sett.CyriticalSystemStuff = _reader["CyriticalSystemStuff"] != DBNull.Value && (bool)_reader["CyriticalSystemStuff"];

             _sett.WeeklyBalanceAdmin = _reader["WeeklyBalanceAdmin"] != DBNull.Value && (bool)_reader["WeeklyBalanceAdmin"];
             _sett.WeeklyBalanceStuff = _reader["WeeklyBalanceStuff"] != DBNull.Value && (bool)_reader["WeeklyBalanceStuff"];

             _sett.MessageSendAdmin = _reader["MessageSendAdmin"] != DBNull.Value && (bool)_reader["MessageSendAdmin"];
             _sett.MessageSendStuff = _reader["MessageSendStuff"] != DBNull.Value && (bool)_reader["MessageSendStuff"];
         }

         /// <summary>
         /// Writes all eight alert flags at once, after creating the row when it is absent. The
         /// object must therefore carry current values for any flag the caller does not mean to
         /// change.
         /// </summary>
         public int UpdateUserSettingsAlert(UserSettingsAlert sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsAlert WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsAlert ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsAlert SET NewsletterAdmin=@NewsletterAdmin, NewsletterStuff=@NewsletterStuff, 
                            CyriticalSystemAdmin=@CyriticalSystemAdmin, CyriticalSystemStuff=@CyriticalSystemStuff,
                            WeeklyBalanceAdmin=@WeeklyBalanceAdmin, WeeklyBalanceStuff=@WeeklyBalanceStuff,
                            MessageSendAdmin=@MessageSendAdmin, MessageSendStuff=@MessageSendStuff
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@NewsletterAdmin", sett.NewsletterAdmin),
                         new SqlParameter("@NewsletterStuff", sett.NewsletterStuff),
                         new SqlParameter("@CyriticalSystemAdmin", sett.CyriticalSystemAdmin),
                         new SqlParameter("@CyriticalSystemStuff", sett.CyriticalSystemStuff),
                         new SqlParameter("@WeeklyBalanceAdmin", sett.WeeklyBalanceAdmin),
                         new SqlParameter("@WeeklyBalanceStuff", sett.WeeklyBalanceStuff),
                         new SqlParameter("@MessageSendAdmin", sett.MessageSendAdmin),
                         new SqlParameter("@MessageSendStuff", sett.MessageSendStuff),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsAlert User not found to update or insert UserId:'{0}'", sett.UserId), typeof(UserSettingsAlert));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcell VoiceMessageSett updated UserId:'{0}' -  NewsletterAdmin:'{1}', NewsletterStuff:'{2}', CyriticalSystemAdmin:'{3}', CyriticalSystemStuff:'{4}', WeeklyBalanceAdmin:'{5}', WeeklyBalanceStuff:'{6}', MessageSendAdmin:'{7}', MessageSendStuff:'{8}'", sett.UserId, sett.NewsletterAdmin, sett.NewsletterStuff, sett.CyriticalSystemAdmin, sett.CyriticalSystemStuff, sett.WeeklyBalanceAdmin, sett.WeeklyBalanceStuff, sett.MessageSendAdmin, sett.MessageSendStuff);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         #endregion
         #region UserSettingsContact HELPERS

         /// <summary>
         /// Seeds the five address columns with empty strings rather than NULL. The mapper reads
         /// either as an empty string, and the remaining columns take table defaults.
         /// </summary>
         public int InsertDefaultContactSettings(int userId)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"INSERT INTO UserSettingsContact ([UserId],Company,Street,Area,City,CountryCode)
                      VALUES(@UserId,'','','','','')",
                         CommandType.Text,
                         new SqlParameter("@UserId", userId));

                 LogManager.SystemLog.InfoFormat("UserSettingsContact tablosuna default settings kaydı oluşturuldu userId:'{0}' ", userId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("userId : " + userId.ToString(), ex);
             }
             return 0;
         }

         /// <summary>
         /// Follows the same getter pattern over UserSettingsContact: one row by user id, or an
         /// empty object when none matches.
         /// </summary>
         public UserSettingsContact GetUserSettingsContact(int userId)
         {
             UserSettingsContact _sett = new UserSettingsContact();
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT * FROM UserSettingsContact (nolock) WHERE UserId=@UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             if (_reader.Read())
                             {
                                 GetSettingsContactFromReader(_sett, _reader);
                             }
                         });
             return _sett;
         }

         /// <summary>
         /// Every text field reads as an empty string when NULL, and UpdateDate reads as
         /// DateTime.MinValue. After any of the three contact setters, UpdateDate holds the
         /// database server's UTC time of that save.
         /// </summary>
         void GetSettingsContactFromReader(UserSettingsContact _sett, SqlDataReader _reader)
         {
             _sett.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];

             _sett.Company = _reader["Company"] == DBNull.Value ? "" : (string)_reader["Company"];
             _sett.Street = _reader["Street"] == DBNull.Value ? "" : (string)_reader["Street"];
             _sett.Area = _reader["Area"] == DBNull.Value ? "" : (string)_reader["Area"];
             _sett.City = _reader["City"] == DBNull.Value ? "" : (string)_reader["City"];
             _sett.CountryCode = _reader["CountryCode"] == DBNull.Value ? "" : (string)_reader["CountryCode"];
             _sett.TaxNo = _reader["TaxNo"] == DBNull.Value ? "" : (string)_reader["TaxNo"];
             _sett.TaxOffice = _reader["TaxOffice"] == DBNull.Value ? "" : (string)_reader["TaxOffice"];
             _sett.TurkcellCoverNo = _reader["TurkcellCoverNo"] == DBNull.Value ? "" : (string)_reader["TurkcellCoverNo"];

             _sett.AdminName = _reader["AdminName"] == DBNull.Value ? "" : (string)_reader["AdminName"];
             _sett.AdminSurname = _reader["AdminSurname"] == DBNull.Value ? "" : (string)_reader["AdminSurname"];
             _sett.AdminTitle = _reader["AdminTitle"] == DBNull.Value ? "" : (string)_reader["AdminTitle"];
             _sett.AdminEmail = _reader["AdminEmail"] == DBNull.Value ? "" : (string)_reader["AdminEmail"];
             _sett.AdminPhone = _reader["AdminPhone"] == DBNull.Value ? "" : (string)_reader["AdminPhone"];
             _sett.AdminMobileNo = _reader["AdminMobileNo"] == DBNull.Value ? "" : (string)_reader["AdminMobileNo"];
             _sett.AdminApproveEmails = _reader["AdminApproveEmails"] == DBNull.Value ? "" : (string)_reader["AdminApproveEmails"];

             _sett.StuffName = _reader["StuffName"] == DBNull.Value ? "" : (string)_reader["StuffName"];
             _sett.StuffSurname = _reader["StuffSurname"] == DBNull.Value ? "" : (string)_reader["StuffSurname"];
             _sett.StuffTitle = _reader["StuffTitle"] == DBNull.Value ? "" : (string)_reader["StuffTitle"];
             _sett.StuffEmail = _reader["StuffEmail"] == DBNull.Value ? "" : (string)_reader["StuffEmail"];
             _sett.StuffPhone = _reader["StuffPhone"] == DBNull.Value ? "" : (string)_reader["StuffPhone"];
             _sett.StuffMobileNo = _reader["StuffMobileNo"] == DBNull.Value ? "" : (string)_reader["StuffMobileNo"];

             _sett.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];
             
         }

         /// <summary>
         /// Reads the UserSettingsExternalLogin table into a UserSettingsFtp, with the same
         /// empty-object result when no row matches.
         /// </summary>
         public UserSettingsFtp GetUserSettingsFtp(int userId)
         {
             UserSettingsFtp _sett = new UserSettingsFtp();
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT * FROM UserSettingsExternalLogin (nolock) WHERE UserId=@UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             if (_reader.Read())
                             {
                                 GetSettingsFtpFromReader(_sett, _reader);
                             }
                         });
             return _sett;
         }

         void GetSettingsFtpFromReader(UserSettingsFtp _sett, SqlDataReader _reader)
         {
             _sett.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];
             _sett.FtpAddress = _reader["FtpAddress"] == DBNull.Value ? "" : (string)_reader["FtpAddress"];
             // A NULL port reads as 22 rather than 0.
             _sett.FtpPort = _reader["FtpPort"] == DBNull.Value ? 22 : (int)_reader["FtpPort"];
             _sett.FtpUsername = _reader["FtpUsername"] == DBNull.Value ? "" : (string)_reader["FtpUsername"];
             _sett.FtpPassword = _reader["FtpPassword"] == DBNull.Value ? "" : (string)_reader["FtpPassword"];
             _sett.FtpRoot = _reader["FtpRoot"] == DBNull.Value ? "" : (string)_reader["FtpRoot"];
             _sett.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];

         }

         /// <summary>
         /// Updates the address and tax columns and stamps UpdateDate with GETUTCDATE. Each of the
         /// three contact setters touches only its own column group, so saving address, admin and
         /// Stuff details in any order leaves the other groups as they were.
         /// </summary>
         public int UpdateUserSettingsContactAddress(UserSettingsContact sett)
         {
             try
             {
                 // The insert-if-absent row uses the same five empty strings as
                 // InsertDefaultContactSettings, so both creation paths start from the same row.
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsContact WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsContact ([UserId],Company,Street,Area,City,CountryCode)
                            VALUES(@UserId,'','','','','')
                        END
                        
                        UPDATE UserSettingsContact SET Company=@Company, Street=@Street, 
                            Area=@Area, City=@City,
                            CountryCode=@CountryCode, TaxNo=@TaxNo, TaxOffice=@TaxOffice, TurkcellCoverNo=@TurkcellCoverNo,
                            UpdateDate=GETUTCDATE()
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@Company", sett.Company),
                         new SqlParameter("@Street", sett.Street),
                         new SqlParameter("@Area", sett.Area),
                         new SqlParameter("@City", sett.City),
                         new SqlParameter("@CountryCode", sett.CountryCode),
                         new SqlParameter("@TaxNo", sett.TaxNo),
                         new SqlParameter("@TaxOffice", sett.TaxOffice),
                         new SqlParameter("@TurkcellCoverNo", sett.TurkcellCoverNo),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsContact User not found to update or insert UserId:'{0}'", sett.UserId), typeof(UserSettingsContact));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsContact Address updated UserId:'{0}' ", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Updates the six admin contact columns and UpdateDate, creating the row first when it is
         /// absent.
         /// </summary>
         public int UpdateUserSettingsContactAdminInfo(UserSettingsContact sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsContact WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsContact ([UserId],Company,Street,Area,City,CountryCode)
                            VALUES(@UserId,'','','','','')
                        END
                        
                        UPDATE UserSettingsContact SET AdminName=@AdminName, AdminSurname=@AdminSurname, 
                            AdminTitle=@AdminTitle, AdminEmail=@AdminEmail,
                            AdminPhone=@AdminPhone, AdminMobileNo=@AdminMobileNo,
                            UpdateDate=GETUTCDATE()
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@AdminName", sett.AdminName),
                         new SqlParameter("@AdminSurname", sett.AdminSurname),
                         new SqlParameter("@AdminTitle", sett.AdminTitle),
                         new SqlParameter("@AdminEmail", sett.AdminEmail),
                         new SqlParameter("@AdminPhone", sett.AdminPhone),
                         new SqlParameter("@AdminMobileNo", sett.AdminMobileNo),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsContact User not found to update or insert UserId:'{0}'", sett.UserId), typeof(UserSettingsContact));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsContact Admin Info updated UserId:'{0}' ", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Updates the six Stuff contact columns and UpdateDate, creating the row first when it is
         /// absent.
         /// </summary>
         public int UpdateUserSettingsContactStuffInfo(UserSettingsContact sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsContact WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsContact ([UserId],Company,Street,Area,City,CountryCode)
                            VALUES(@UserId,'','','','','')
                        END
                        
                        UPDATE UserSettingsContact SET StuffName=@StuffName, StuffSurname=@StuffSurname, 
                            StuffTitle=@StuffTitle, StuffEmail=@StuffEmail,
                            StuffPhone=@StuffPhone, StuffMobileNo=@StuffMobileNo,
                            UpdateDate=GETUTCDATE()
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@StuffName", sett.StuffName),
                         new SqlParameter("@StuffSurname", sett.StuffSurname),
                         new SqlParameter("@StuffTitle", sett.StuffTitle),
                         new SqlParameter("@StuffEmail", sett.StuffEmail),
                         new SqlParameter("@StuffPhone", sett.StuffPhone),
                         new SqlParameter("@StuffMobileNo", sett.StuffMobileNo),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsContact User not found to update or insert UserId:'{0}'", sett.UserId), typeof(UserSettingsContact));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsContact Stuff Info updated UserId:'{0}' ", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         /// <summary>
         /// Creates the ExternalLogin row when it is absent, then writes address, port, user name,
         /// password and root as given and stamps UpdateDate in UTC. The UPDATE in the same batch
         /// replaces the seeded values at once.
         /// </summary>
         public int UpdateUserSettingsFtpInfo(UserSettingsFtp sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsExternalLogin WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsExternalLogin ([UserId],FtpAddress,FtpPort,FtpUsername,FtpPassword,FtpRoot)
                            VALUES(@UserId,'','','','','')
                        END
                        
                        UPDATE UserSettingsExternalLogin SET FtpAddress=@FtpAddress, FtpPort=@FtpPort, 
                            FtpUsername=@FtpUsername, FtpPassword=@FtpPassword,
                            FtpRoot=@FtpRoot,
                            UpdateDate=GETUTCDATE()
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@FtpAddress", sett.FtpAddress),
                         new SqlParameter("@FtpPort", sett.FtpPort),
                         new SqlParameter("@FtpUsername", sett.FtpUsername),
                         new SqlParameter("@FtpPassword", sett.FtpPassword),
                         new SqlParameter("@FtpRoot", sett.FtpRoot),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsExternalLogin User not found to update or insert UserId:'{0}'", sett.UserId), typeof(UserSettingsFtp));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsExternalLogin Ftp Info updated UserId:'{0}' ", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         #endregion
         #region UserSettingsSubscription

         /// <summary>
         /// Inserts a subscription row holding only UserId; a NULL type in that row then reads as
         /// Bronze.
         /// </summary>
         public int InsertDefaultSubscriptionSettings(int userId)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"INSERT INTO UserSettingsSubscription ([UserId])
                       VALUES(@UserId)",
                         CommandType.Text,
                         new SqlParameter("@UserId", userId));

                 LogManager.SystemLog.InfoFormat("UserSettingsSubscription tablosuna default settings kaydı oluşturuldu userId:'{0}' ", userId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("userId : " + userId.ToString(), ex);
             }
             return 0;
         }

         /// <summary>
         /// Follows the same getter pattern over UserSettingsSubscription, returning an empty
         /// object when no row matches.
         /// </summary>
         public UserSettingsSubscription GetUserSettingsSubscription(int userId)
         {
             UserSettingsSubscription _sett = new UserSettingsSubscription();
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT * FROM UserSettingsSubscription (nolock) WHERE UserId=@UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             if (_reader.Read())
                             {
                                 GetSettingsSubscriptionFromReader(_sett, _reader);
                             }
                         });
             return _sett;
         }

         void GetSettingsSubscriptionFromReader(UserSettingsSubscription _sett, SqlDataReader _reader)
         {
             _sett.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];
             // A NULL type reads as EUserSubscriptionType.Bronze cast to byte. A stored value is
             // unboxed as byte, which SqlClient returns for a tinyint column, so another integer
             // type would make the cast throw.
             _sett.AllInOneSubscriptionType = _reader["AllInOneSubscriptionType"] == DBNull.Value ? (byte)EUserSubscriptionType.Bronze : (byte)_reader["AllInOneSubscriptionType"];
             _sett.AllInOneSubscriptionStartDate = _reader["AllInOneSubscriptionStartDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["AllInOneSubscriptionStartDate"];
         }


         /// <summary>
         /// Writes the type and start date after creating the row when it is absent. The start date
         /// is sent as given, with no mapping of DateTime.MinValue to NULL.
         /// </summary>
         public int UpdateUserSettingsSubscription(UserSettingsSubscription sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsSubscription WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsSubscription ([UserId])
                            VALUES(@UserId)
                        END
                        
                        UPDATE UserSettingsSubscription SET AllInOneSubscriptionType=@AllInOneSubscriptionType, 
                            AllInOneSubscriptionStartDate=@AllInOneSubscriptionStartDate
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@AllInOneSubscriptionType", sett.AllInOneSubscriptionType),
                         new SqlParameter("@AllInOneSubscriptionStartDate", sett.AllInOneSubscriptionStartDate),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsSubscription User not found to update or insert UserId:'{0}'", sett.UserId), typeof(UserSettingsSubscription));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsSubscription subscription updated UserId:'{0}' ", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         #endregion
         #region UserSettingsTcellLocationSms HELPERS

         /// <summary>
         /// Seeds seven text columns with empty strings and stamps UpdateDate with GETDATE, the
         /// database server's local time, whereas the contact tables use GETUTCDATE.
         /// </summary>
         public int InsertDefaultTcellLocationSmsSettings(int userId)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"INSERT INTO UserSettingsTcellLocationSms ([UserId],LbsUser,LbsPassword,ServiceUser,ServicePassword,ProductId,ShortCode,VariantId,UpdateDate)
                      VALUES(@UserId,'','','','','','','',GETDATE() )",
                         CommandType.Text,
                         new SqlParameter("@UserId", userId));

                 LogManager.SystemLog.InfoFormat("UserSettingsTcellLocationSms tablosuna default settings kaydı oluşturuldu userId:'{0}' ", userId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("userId : " + userId.ToString(), ex);
             }
             return 0;
         }

         /// <summary>
         /// Maps the row inline in the callback; text reads as an empty string and UpdateDate as
         /// DateTime.MinValue when NULL.
         /// </summary>
         public UserSettingsTcellLocationSms GetUserSettingsTcellLocationSms(int userId)
         {
             UserSettingsTcellLocationSms _sett = new UserSettingsTcellLocationSms();
             MainSystem.Context.Databases.System.ExecuteReader
                 (@"SELECT * FROM UserSettingsTcellLocationSms (nolock) WHERE UserId=@UserId",
                         CommandType.Text,
                         CommandBehavior.Default,
                         new SqlParameter[] { new SqlParameter("@UserId", userId) },
                         (_reader) =>
                         {
                             if (_reader.Read())
                             {
                                 _sett.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];

                                 _sett.LbsUser = _reader["LbsUser"] == DBNull.Value ? "" : (string)_reader["LbsUser"];
                                 _sett.LbsPassword = _reader["LbsPassword"] == DBNull.Value ? "" : (string)_reader["LbsPassword"];
                                 _sett.ServiceUser = _reader["ServiceUser"] == DBNull.Value ? "" : (string)_reader["ServiceUser"];
                                 _sett.ServicePassword = _reader["ServicePassword"] == DBNull.Value ? "" : (string)_reader["ServicePassword"];
                                 _sett.ProductId = _reader["ProductId"] == DBNull.Value ? "" : (string)_reader["ProductId"];
                                 _sett.ShortCode = _reader["ShortCode"] == DBNull.Value ? "" : (string)_reader["ShortCode"];
                                 _sett.VariantId = _reader["VariantId"] == DBNull.Value ? "" : (string)_reader["VariantId"];


                                 _sett.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];
                             }
                         });
             return _sett;
         }

         /// <summary>
         /// Creates the row when it is absent, with the same seed as the default insert, then
         /// writes all seven fields and restamps UpdateDate with the server's local time.
         /// </summary>
         public int UpdateUserSettingsTcellLocationSms(UserSettingsTcellLocationSms sett)
         {
             try
             {
                 int result = MainSystem.Context.Databases.System.ExecuteNonQuery
                      (@"DECLARE @C int
                        SELECT @C = COUNT(0) from UserSettingsTcellLocationSms WHERE UserId=@UserId 
                        IF(@C = 0)
                        BEGIN
                            INSERT INTO UserSettingsTcellLocationSms ([UserId],LbsUser,LbsPassword,ServiceUser,ServicePassword,ProductId,ShortCode,VariantId,UpdateDate)
                            VALUES(@UserId,'','','','','','','',GETDATE())
                        END
                        
                        UPDATE UserSettingsTcellLocationSms SET LbsUser=@LbsUser, LbsPassword=@LbsPassword, 
                            ServiceUser=@ServiceUser, ServicePassword=@ServicePassword,
                            ProductId=@ProductId, ShortCode=@ShortCode, VariantId=@VariantId, UpdateDate=GETDATE()
                        WHERE UserId=@UserId
                      ",
                         CommandType.Text,
                         new SqlParameter("@LbsUser", sett.LbsUser),
                         new SqlParameter("@LbsPassword", sett.LbsPassword),
                         new SqlParameter("@ServiceUser", sett.ServiceUser),
                         new SqlParameter("@ServicePassword", sett.ServicePassword),
                         new SqlParameter("@ProductId", sett.ProductId),
                         new SqlParameter("@ShortCode", sett.ShortCode),
                         new SqlParameter("@VariantId", sett.VariantId),
                         new SqlParameter("@UserId", sett.UserId));
                 if (result < 1)
                 {
                     throw new ItemNotFoundException(string.Format("UserSettingsTcellLocationSms User not found to update or insert UserId:'{0}'", sett.UserId), typeof(UserSettingsContact));
                 }

                 LogManager.SystemLog.InfoFormat("UserSettingsTcellLocationSms updated UserId:'{0}' ", sett.UserId);

                 return result;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }
             return 0;
         }

         #endregion

         /// <summary>
         /// Reads through the stored procedure iys_cfg_get_param. Only the first row of its first
         /// result set is mapped, and an empty result gives an empty object. Exceptions, including
         /// a failed parse in the mapper, reach the caller.
         /// </summary>
         public UserSettingsIYSOrgBrands UserSettingsIYSOrg_Get(int userId)
         {
             UserSettingsIYSOrgBrands userSettingsIysOrg = new UserSettingsIYSOrgBrands();

             // The EXEC is sent as command text, so @UserId is a batch parameter passed on to the
             // procedure by position.
             MainSystem.Context.Databases.System.ExecuteReader(
                 @"exec [dbo].[iys_cfg_get_param] @UserId", CommandType.Text, CommandBehavior.Default,
                 new[] {new SqlParameter("@UserId", userId)},
                 _reader =>
                 {
                     if (_reader.Read())
                     {
                         _userSettingsIYSOrg_ReadFromReader(userSettingsIysOrg, _reader);
                     }
                 }
                 );

             return userSettingsIysOrg;
         }

         /// <summary>
         /// Calls iys_cfg_set_param with eight values by position, so the order in the EXEC text
         /// must match the procedure's parameter order; the SqlParameter names only fill the
         /// placeholders. The row count is ignored: the result is 1 whenever the call does not
         /// throw, and 0 after any exception is logged.
         /// </summary>
         public int UserSettingsIYSOrg_InsertOrUpdate(UserSettingsIYSOrgBrands userSettingsIYSOrg)
         {
             try
             {
                 MainSystem.Context.Databases.System.ExecuteNonQuery(
                 @"exec [dbo].[iys_cfg_set_param] @UserId, @IsActive, @BrandCode, @IYSCode, @SmsIsActive, @SmsBrandCode, @SmsIYSCode, @SmsPermissionStatus",
                 CommandType.Text,
                 new[] {
                     new SqlParameter("@UserId", userSettingsIYSOrg.UserId),
                        new SqlParameter("@IsActive", userSettingsIYSOrg.IsActive),
                           new SqlParameter("@BrandCode", userSettingsIYSOrg.BrandCode),
                              new SqlParameter("@IYSCode", userSettingsIYSOrg.IYSCode),
                                 new SqlParameter("@SmsIsActive", userSettingsIYSOrg.SmsIsActive),
                                    new SqlParameter("@SmsBrandCode", userSettingsIYSOrg.SmsBrandCode),
                                       new SqlParameter("@SmsIYSCode", userSettingsIYSOrg.SmsIYSCode),
                                          new SqlParameter("@SmsPermissionStatus", userSettingsIYSOrg.SmsPermissionStatus) });

                 LogManager.SystemLog.InfoFormat("UserSettingsIYSOrgBrands updated UserId:'{0}' ", userSettingsIYSOrg.UserId);
                 // This is a fixed 1, not a row count, since the EXEC's count is discarded.
                 return 1;
             }
             catch (Exception ex)
             {
                 LogManager.SystemLog.Warn("", ex);
             }

             return 0;
         }

         /// <summary>
         /// Id, UserId and the four codes read as 0, and both flags read as false, when NULL.
         /// </summary>
         void _userSettingsIYSOrg_ReadFromReader(UserSettingsIYSOrgBrands userSettingsIysOrg, SqlDataReader _reader)
         {
             userSettingsIysOrg.Id = _reader["Id"] == DBNull.Value ? 0 : (int)_reader["Id"];
             userSettingsIysOrg.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];
             userSettingsIysOrg.IsActive =_reader["IsActive"] != DBNull.Value && (bool) _reader["IsActive"];
             userSettingsIysOrg.BrandCode = _reader["BrandCode"] == DBNull.Value ? 0 : (int)_reader["BrandCode"];
             userSettingsIysOrg.IYSCode = _reader["IYSCode"] == DBNull.Value ? 0 : (int)_reader["IYSCode"];
             userSettingsIysOrg.SmsIsActive = _reader["SmsIsActive"] != DBNull.Value && (bool)_reader["SmsIsActive"];
             userSettingsIysOrg.SmsBrandCode = _reader["SmsBrandCode"] == DBNull.Value ? 0 : (int)_reader["SmsBrandCode"];
             userSettingsIysOrg.SmsIYSCode = _reader["SmsIYSCode"] == DBNull.Value ? 0 : (int)_reader["SmsIYSCode"];
             // The value goes through its text form, so any column type whose text is a whole
             // number from 0 to 255 works: 2 becomes "2" and then byte 2, and NULL becomes "0" and
             // then 0. Any other text makes byte.Parse throw, which ends UserSettingsIYSOrg_Get
             // with that exception.
             var temp = _reader["SmsPermissionStatus"] == DBNull.Value ? "0" : _reader["SmsPermissionStatus"].ToString();
             userSettingsIysOrg.SmsPermissionStatus = byte.Parse(temp);
         }
    }
}
