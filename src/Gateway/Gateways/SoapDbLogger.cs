/*
 * Writes one SOAP exchange record to the system database through the SoapLog_Insert stored
 * procedure.
 */
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.Gateway.Gateways
{
    public class SoapDbLogger
    {
        /// <summary>
        /// Returns whatever ExecuteNonQuery reports; ProcessDate is stamped with local server time,
        /// not UTC.
        /// </summary>
        public int InsertSoapLog(string sessionId, string operation, string gateway, string request, string response, string messageIds)
        {
            var sqlParams = new SqlParameter[]
                {
                    new SqlParameter("@SessionId", sessionId), new SqlParameter("@Operation", operation),
                    new SqlParameter("@Gateway", gateway), new SqlParameter("@Request", request),
                    new SqlParameter("@Response", response), new SqlParameter("@MessageIds", messageIds),
                    new SqlParameter("@ProcessDate", System.DateTime.Now)
                };

            return MainSystem.Context.Databases.System.ExecuteNonQuery("SoapLog_Insert", CommandType.StoredProcedure, sqlParams);
        }
    }
}
