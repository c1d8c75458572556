/*
 * Remotable entry point for emergency-message data, derived from MarshalByRefObject so callers
 * across an application-domain boundary work through a proxy. InsertIncomingMessage records an
 * incoming message through a stored procedure and hands back five in-out results, logging success
 * or failure. The remaining methods forward to EmergencyMessageLocations, either to its static
 * lookups or to instance methods on a new or caller-supplied object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.Users.EmergencyDb
{
    public class EmergencyDbProvider:MarshalByRefObject
    {

        public int InsertIncomingMessage(Gateway.Incoming.IncomingMessage incoming, string keyword, int userId, out int messageId, out string code, out bool autoReply, out string message, out int orgMessageId)
        {
            // The out values are set first so that every exit, including the catch path, leaves
            // them defined.
            messageId = 0;
            code = "";
            autoReply = false;
            message = "";
            orgMessageId = 0;
            try
            {
                // The five in-out parameters must come first and in this order, because the reads
                // after the call use indexes 0 to 4. SenderAddress is sent without its first
                // character, so "+123" goes as "123". A null or empty address throws while this
                // array is built, which ends in the catch.
                SqlParameter[] parameters = {
                new SqlParameter("@MessageId", SqlDbType.Int) {Direction = ParameterDirection.InputOutput},
                new SqlParameter("@Code", SqlDbType.VarChar,8) {Direction = ParameterDirection.InputOutput},
                new SqlParameter("@AutoReply", SqlDbType.Bit) {Direction = ParameterDirection.InputOutput},
                new SqlParameter("@Message", SqlDbType.VarChar,1000) {Direction = ParameterDirection.InputOutput},      
                new SqlParameter("@OrgMessageId", SqlDbType.Int) {Direction = ParameterDirection.InputOutput},                

                new SqlParameter("@ActUserId", userId) {Direction = ParameterDirection.Input},       
                new SqlParameter("@Keyword", keyword) {Direction = ParameterDirection.Input},
                new SqlParameter("@Channel", incoming.Channel) {Direction = ParameterDirection.Input},
                new SqlParameter("@RemoteMsgId", incoming.RemoteMsgId) {Direction = ParameterDirection.Input},
                new SqlParameter("@ReciveDate", incoming.ReciveDate) {Direction = ParameterDirection.Input},
                new SqlParameter("@SendDate", incoming.SendDate) {Direction = ParameterDirection.Input},
                new SqlParameter("@SenderAddress", incoming.SenderAddress.Substring(1)) {Direction = ParameterDirection.Input},
                new SqlParameter("@RecipientAddress", incoming.RecipientAddress) {Direction = ParameterDirection.Input},
                new SqlParameter("@Subject", incoming.Subject) {Direction = ParameterDirection.Input},
                new SqlParameter("@Content", incoming.Content) {Direction = ParameterDirection.Input},                        
            };

                // These starting values for the in-out parameters match the defaults already given
                // to the out arguments.
                parameters[0].Value = 0;
                parameters[1].Value = "";
                parameters[2].Value = 0;
                parameters[3].Value = "";
                parameters[4].Value = 0;

                int ret = MainSystem.Context.Databases.System.ExecuteNonQuery("EmergencyProvider_InsertIncomingMessage", CommandType.StoredProcedure, parameters);

                // Each cast needs the procedure to return a non-NULL value of that type. If one
                // cast fails, the outs before it keep their new values, the rest keep their
                // defaults, and the catch logs a warning.
                messageId = (int)parameters[0].Value;
                code = (string)parameters[1].Value;
                autoReply = (bool)parameters[2].Value;
                message = (string)parameters[3].Value;
                orgMessageId = (int)parameters[4].Value;
                SystemClasses.LogManager.SystemLog.InfoFormat("EmergencyDbProvider: InsertIncomingMessage keyword {0} ", keyword);
                return ret;
            }
            catch (Exception ex)
            {
                SystemClasses.LogManager.SystemLog.Warn("EmergencyDbProvider: InsertIncomingMessage keyword: " + keyword, ex);
            }

            // This line is reached only after the catch, so a failed insert returns 0 along with
            // whatever out values were already set.
            return 0;
        }

        /// <summary>
        /// Create sets instance.Id to the new key, so the caller receives the same object with its
        /// Id filled in.
        /// </summary>
        public EmergencyMessageLocations EmergencyMessageLocations_Create(EmergencyMessageLocations instance)
        {
            instance.Create();
            return instance;
        }

        public EmergencyMessageLocations EmergencyMessageLocations_Read(int id)
        {
            // When no row matches, every property of the returned instance is null.
            EmergencyMessageLocations instance = new EmergencyMessageLocations();
            instance.Read(id);
            return instance;
        }

        public List<EmergencyMessageLocations> EmergencyMessageLocations_GetByRecipientId(int jobId, int recipientId)
        {
            return EmergencyMessageLocations.EmergencyMessageLocations_GetByRecipientId(jobId, recipientId);
        }

        public int EmergencyMessageLocations_GetJobId(int messageId)
        {
            return EmergencyMessageLocations.EmergencyMessageLocations_GetJobId(messageId);
        }

        public int EmergencyMessageLocations_GetBackupJobId(int messageId)
        {
            return EmergencyMessageLocations.EmergencyMessageLocations_GetBackupJobId(messageId);
        }

        public List<EmergencyMessageLocations> EmergencyMessageLocations_GetByJobId(int jobId)
        {
            return EmergencyMessageLocations.EmergencyMessageLocations_GetByJobId(jobId);
        }

        public EmergencyMessageLocations EmergencyMessageLocations_Update(EmergencyMessageLocations instance)
        {
            instance.Update();
            return instance;
        }

        /// <summary>
        /// Delete is an instance method, so a blank instance is created here only to call it.
        /// </summary>
        public void EmergencyMessageLocations_Delete(int messageId, int recipientId)
        {
            EmergencyMessageLocations instance = new EmergencyMessageLocations();
            instance.Delete(messageId, recipientId);
        }
        
    }
}
