/*
 * Stores an incoming message through a stored procedure, returns what the procedure decided
 * (message id, user id, type byte, code), and fetches or saves per-user permission settings and
 * tariff or pack records. Each of the two insert methods seeds four in/out parameters, runs its
 * procedure and copies the returned values into out arguments. It then counts the sender's
 * messages from the last 10 days and, at 50 or more, sends an admin notification on a background
 * task. Everything runs through the shared MainSystem.Context user database. The read and update
 * methods pass straight through to the record classes' own Read, GetList and Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SMSCenter.SystemClasses;
using SMSCenter.Gateway.Incoming;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace SMSCenter.Users.PermissionDb
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets callers reach this provider by reference across
    /// application-domain boundaries. The class holds no state of its own, so every call works only
    /// through MainSystem.Context.
    /// </summary>
    public class PermissionDbProvider : MarshalByRefObject
    {
        /// <summary>
        /// Returns 0 when anything in the try block throws. Returns -1 when the procedure call
        /// yields 0. Otherwise it returns the procedure call's result. The out values come from the
        /// procedure's InputOutput parameters.
        /// </summary>
        public int InsertPermissionDbIncomingMessage(IncomingMessageIYS incoming, string keyword, out int messageId, out int userId, out byte iysType, out string code)
        {
            // The out arguments are assigned before the try so they have defined values on the
            // exception path. An exception thrown after the read-back, such as in the sender
            // count, leaves the procedure's values in place.
            messageId = 0;
            userId = 0;
            iysType = 0;
            code = "";
            try
            {
                // The four InputOutput parameters must stay at indexes 0 to 3, because the
                // read-back below addresses them by position.
                SqlParameter[] spList = new SqlParameter[]{
               new SqlParameter("@MessageId", SqlDbType.Int){Direction = ParameterDirection.InputOutput},
               new SqlParameter("@UserId", SqlDbType.Int){Direction = ParameterDirection.InputOutput},
               new SqlParameter("@IYSType", SqlDbType.TinyInt){Direction = ParameterDirection.InputOutput},
               new SqlParameter("@Code", SqlDbType.VarChar,8){Direction = ParameterDirection.InputOutput},
               new SqlParameter("@Keyword", keyword){Direction = ParameterDirection.Input},
               new SqlParameter("@Channel", incoming.Channel){Direction = ParameterDirection.Input},
               new SqlParameter("@RemoteMsgId", incoming.RemoteMsgId){Direction = ParameterDirection.Input},
               new SqlParameter("@ReciveDate", incoming.ReciveDate){Direction = ParameterDirection.Input},
               new SqlParameter("@SendDate", incoming.SendDate){Direction = ParameterDirection.Input},
               new SqlParameter("@SenderAddress", incoming.SenderAddress){Direction = ParameterDirection.Input},
               new SqlParameter("@RecipientAddress", incoming.RecipientAddress){Direction = ParameterDirection.Input},
               new SqlParameter("@Subject", incoming.Subject){Direction = ParameterDirection.Input},
               new SqlParameter("@Content", incoming.Content){Direction = ParameterDirection.Input}
               };
                // InputOutput parameters also send a value, so they are seeded with 0, a byte 0
                // and "" rather than left null. A null Value would mean the parameter is not
                // supplied.
                spList[0].Value = 0;
                spList[1].Value = 0;
                spList[2].Value = (byte)0;
                spList[3].Value = "";
                int ret = MainSystem.Context.Databases.User.ExecuteNonQuery("UserPermissionSettings_InsertIncomingMessage", CommandType.StoredProcedure, spList);
                // These are direct casts. If the procedure leaves a parameter NULL, the value is
                // DBNull and the cast throws, which lands in the catch and makes the method return
                // 0.
                messageId = (int)spList[0].Value;
                userId = (int)spList[1].Value;
                iysType = (byte)spList[2].Value;
                code = (string)spList[3].Value;

                LogManager.SystemLog.InfoFormat("UserPermissionSettings tablosuna InsertPermissionDbIncomingMessage keyword {0} ", keyword);

                // Senders listed in NotifyAdminMobileNos are exempt from the volume check. This
                // likely keeps admin numbers from triggering notifications about themselves.
                if (!MainSystem.Context.Gateway.Variables.NotifyAdminMobileNos.Contains(incoming.SenderAddress))
                {
                    // Counts rows in IncomingMessages from this sender with createdate later than
                    // 10 days before the current UTC time. The count runs after the insert and
                    // inside the same try, so a failure here returns 0 even though the insert
                    // already ran.
                    int _cntSender = (int)MainSystem.Context.Databases.User.ExecuteScalar("SELECT COUNT(0) FROM IncomingMessages WHERE SenderAddress=@SenderAddress and createdate > DATEADD(day,-10,getutcdate())", CommandType.Text,
                     new SqlParameter("@SenderAddress", incoming.SenderAddress) { Direction = ParameterDirection.Input });
                    LogManager.SystemLog.InfoFormat("Check sender{0} count{1} ", incoming.SenderAddress, _cntSender);
                    // The threshold is inclusive: a count of 49 sends nothing, while 50 and every
                    // count above it send a notification on each new message.
                    if (_cntSender >= 50)
                    {
                        // The notification runs on a separate task that is not awaited, so the
                        // return value never waits for it or reflects its outcome. The lambda
                        // captures incoming and the count taken above.
                        Task.Factory.StartNew(() =>
                        {
                            MainSystem.Context.Gateway.Messages.SendAdminNotify5650Response(incoming,_cntSender);
                        });
                    }


                }



                // The procedure result 0 is turned into -1 so callers can tell it apart from the
                // exception path, which returns 0. For example, 1 stays 1, 0 becomes -1, and a
                // thrown error gives 0.
                if (ret == 0)
                {
                    ret = -1;
                }
                return ret;
            }

            catch (Exception exc)
            {
                LogManager.SystemLog.Warn("UserPermissionSettings tablosuna InsertPermissionDbIncomingMessage keyword : " + keyword, exc);
            }
            // Only reached after an exception, which has already been logged as a warning together
            // with the keyword.
            return 0;
        }

        /// <summary>
        /// Follows the same steps and return rules as InsertPermissionDbIncomingMessage, but calls
        /// UserPermissionSettings_InsertIncomingMessage_2313_shell. It counts the sender in
        /// IncomingMessages2313 and notifies through SendAdminNotify2313Response.
        /// </summary>
        public int InsertPermissionDbIncomingMessage2113(IncomingMessageIYS incoming, string keyword, out int messageId, out int userId, out byte iysType, out string code)
        {
            messageId = 0;
            userId = 0;
            iysType = 0;
            code = "";
            try
            {
                SqlParameter[] spList = new SqlParameter[]{
               new SqlParameter("@MessageId", SqlDbType.Int){Direction = ParameterDirection.InputOutput},
               new SqlParameter("@UserId", SqlDbType.Int){Direction = ParameterDirection.InputOutput},
               new SqlParameter("@IYSType", SqlDbType.TinyInt){Direction = ParameterDirection.InputOutput},
               new SqlParameter("@Code", SqlDbType.VarChar,8){Direction = ParameterDirection.InputOutput},
               new SqlParameter("@Keyword", keyword){Direction = ParameterDirection.Input},
               new SqlParameter("@Channel", incoming.Channel){Direction = ParameterDirection.Input},
               new SqlParameter("@RemoteMsgId", incoming.RemoteMsgId){Direction = ParameterDirection.Input},
               new SqlParameter("@ReciveDate", incoming.ReciveDate){Direction = ParameterDirection.Input},
               new SqlParameter("@SendDate", incoming.SendDate){Direction = ParameterDirection.Input},
               new SqlParameter("@SenderAddress", incoming.SenderAddress){Direction = ParameterDirection.Input},
               new SqlParameter("@RecipientAddress", incoming.RecipientAddress){Direction = ParameterDirection.Input},
               new SqlParameter("@Subject", incoming.Subject){Direction = ParameterDirection.Input},
               new SqlParameter("@Content", incoming.Content){Direction = ParameterDirection.Input}
               };
                spList[0].Value = 0;
                spList[1].Value = 0;
                spList[2].Value = (byte)0;
                spList[3].Value = "";
                // The four in/out parameters at indexes 0 to 3 are seeded and read back exactly as
                // in the first insert method.
                int ret = MainSystem.Context.Databases.User.ExecuteNonQuery("UserPermissionSettings_InsertIncomingMessage_2313_shell", CommandType.StoredProcedure, spList);
                messageId = (int)spList[0].Value;
                userId = (int)spList[1].Value;
                iysType = (byte)spList[2].Value;
                code = (string)spList[3].Value;
                LogManager.SystemLog.InfoFormat("UserPermissionSettings2313 tablosuna InsertIncomingMessage_2313_shell keyword {0} ", keyword);

                if (!MainSystem.Context.Gateway.Variables.NotifyAdminMobileNos.Contains(incoming.SenderAddress))
                {
                    // Uses the same 10-day UTC window and the same inclusive 50 threshold as the
                    // other insert. Only the table changes.
                    int _cntSender = (int)MainSystem.Context.Databases.User.ExecuteScalar("SELECT COUNT(0) FROM IncomingMessages2313 WHERE SenderAddress=@SenderAddress and createdate > DATEADD(day,-10,getutcdate())", CommandType.Text,
                     new SqlParameter("@SenderAddress", incoming.SenderAddress) { Direction = ParameterDirection.Input });
                    LogManager.SystemLog.InfoFormat("Check sender{0} count{1} ", incoming.SenderAddress, _cntSender);
                    if (_cntSender >= 50)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            MainSystem.Context.Gateway.Messages.SendAdminNotify2313Response(incoming, _cntSender);
                        });
                    }
                }

                if (ret == 0)
                {
                    ret = -1;
                }
                return ret;
            }

            catch (Exception exc)
            {
                LogManager.SystemLog.Warn("UserPermissionSettings2313 tablosuna InsertPermissionDbIncomingMessage keyword : " + keyword, exc);
            }
            return 0;
        }

        

        /// <summary>
        /// Each read wrapper builds a fresh object and calls its Read. When no row matches, the
        /// object comes back with default field values and only the key it was asked for set.
        /// </summary>
        public PermissionAddPacks PermissionAddPacks_Read(Int32 id)
        {
            PermissionAddPacks x = new PermissionAddPacks();
            x.Read(id);
            return x;
        }
        public List<PermissionAddPacks> PermissionAddPacks_GetList()
        {
            return PermissionAddPacks.GetList();
        }

        public PermissionDbTariff PermissionDbTariff_Read(Int32 id)
        {
            PermissionDbTariff x = new PermissionDbTariff();
            x.Read(id);
            return x;
        }
        public List<PermissionDbTariff> PermissionDbTariff_GetList()
        {
            return PermissionDbTariff.GetList();
        }

        public UserPermissionSettings UserPermissionSettings_Read(int userId)
        {
            UserPermissionSettings x = new UserPermissionSettings();
            x.Read(userId);
            return x;
        }
        public UserPermissionSettings2313 UserPermissionSettings_Read_2313(int userId)
        {
            UserPermissionSettings2313 x = new UserPermissionSettings2313();
            x.Read(userId);
            return x;
        }
        /// <summary>
        /// No key is set before the lookup. An unknown keyword therefore returns an object with
        /// UserId 0 and every other field at its default.
        /// </summary>
        public UserPermissionSettings UserPermissionSettings_ReadByShortNumberKeyword(string keyword)
        {
            UserPermissionSettings x = new UserPermissionSettings();
            x.ReadByShortNumberKeyword( keyword);
            return x;
        }
        /// <summary>
        /// The settings object's Update returns an int, and this wrapper discards it, so callers
        /// get no result from the update.
        /// </summary>
        public void UserPermissionSettings_Update(UserPermissionSettings _sett)
        {
            _sett.Update();
        }

      

    }
}
