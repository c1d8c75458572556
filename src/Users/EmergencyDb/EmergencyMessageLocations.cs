/*
 * Maps emergency-message location rows (job, recipient, title, sender, coordinates, receive time)
 * to and from the database through stored procedures. The instance methods Create, Read, Update
 * and Delete each handle one row. The static lookups return a list or a single job id, and every
 * read path shares _readParametersFromReader. Properties are nullable so missing values work in
 * both directions: writes turn null into DBNull.Value and reads turn DBNull into null. The static
 * lookups catch every exception and return what they have gathered so far, so a database failure
 * looks like an empty or partial result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace SMSCenter.Users.EmergencyDb
{
    [Serializable]
    public class EmergencyMessageLocations
    {
        public int? Id { get; set; }
        public int? JobId { get; set; }
        public int? RecipientId { get; set; }
        public string Title { get; set; }        
        public string SenderAddress { get; set; }
        public string SenderName { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public DateTime? RecivedDate { get; set; }

        internal int Create()
        {
            // @Id must stay first, because the new key is read back from parameters[0].
            // SenderAddress and SenderName are not among the values sent; they are filled only
            // when a row is read.
            SqlParameter[] parameters = {
                new SqlParameter("@Id", SqlDbType.Int) {Direction = ParameterDirection.Output},
                new SqlParameter("@JobId", (object) JobId ?? DBNull.Value) {Direction = ParameterDirection.Input},
                new SqlParameter("@RecipientId", (object) RecipientId ?? DBNull.Value) {Direction = ParameterDirection.Input},       
                new SqlParameter("@Title", (object) Title ?? DBNull.Value) {Direction = ParameterDirection.Input},       
                new SqlParameter("@Latitude", (object) Latitude ?? DBNull.Value) {Direction = ParameterDirection.Input},
                new SqlParameter("@Longitude", (object) Longitude ?? DBNull.Value) {Direction = ParameterDirection.Input},
                new SqlParameter("@RecivedDate", (object) RecivedDate ?? DBNull.Value) {Direction = ParameterDirection.Input},
            };

            int ret = MainSystem.Context.Databases.System.ExecuteNonQuery("usp_EmergencyMessageLocations_Create", CommandType.StoredProcedure, parameters);
            // The cast needs the procedure to set @Id to an int. The result is stored as a value
            // in the nullable Id.
            this.Id = (int)parameters[0].Value;
            return ret;
        }

        internal void Read(int id)
        {
            // Only the first returned row is used. When there is none, this instance is left as it
            // was.
            MainSystem.Context.Databases.System.ExecuteReader("usp_EmergencyMessageLocations_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, new[] { new SqlParameter("@Id", id) },
                reader =>
                {
                    if (reader.Read())
                        _readParametersFromReader(reader, this);
                });
        }

        internal int Update()
        {
            // @Id is in-out but is not read back, so this.Id is the same after the call. The other
            // values turn null into DBNull.Value, so clearing a property writes NULL to its
            // column.
            return MainSystem.Context.Databases.System.ExecuteNonQuery("usp_EmergencyMessageLocations_Update", CommandType.StoredProcedure,
                                                                              new SqlParameter("@Id", this.Id) {Direction = ParameterDirection.InputOutput},
                                                                              new SqlParameter("@JobId", (object) this.JobId ?? DBNull.Value),
                                                                              new SqlParameter("@RecipientId", (object) this.RecipientId ?? DBNull.Value),

                                                                          new SqlParameter("@Title", this.Title ?? (object) DBNull.Value),
                                                                              new SqlParameter("@Latitude", (object) this.Latitude ?? DBNull.Value),
                                                                              new SqlParameter("@Longitude", (object) this.Longitude ?? DBNull.Value),
                                                                              new SqlParameter("@RecivedDate", (object) this.RecivedDate ?? DBNull.Value)
                                );

        }

        internal int Delete(int messageId, int recipientId)
        {
            return MainSystem.Context.Databases.System.ExecuteNonQuery("usp_EmergencyMessageLocations_Delete", CommandType.StoredProcedure, new SqlParameter("@Id", messageId));
        }

        /// <summary>
        /// Every procedure that feeds this method must return all nine columns, because the
        /// reader's indexer throws on a missing name. A NULL Id becomes 0 rather than null, unlike
        /// the other columns. The other numbers and the date go through ToString and then Parse, so
        /// a JobId of 42 becomes "42" and then 42 again. Both steps use the current culture, and a
        /// bad value throws.
        /// </summary>
        private static void _readParametersFromReader(SqlDataReader reader, EmergencyMessageLocations instance)
        {
            instance.Id = (reader["Id"] == DBNull.Value ? 0 : (int?)reader["Id"]);
            instance.JobId = (reader["JobId"] == DBNull.Value ? (int?)null : int.Parse(reader["JobId"].ToString()));
            instance.RecipientId = (reader["RecipientId"] == DBNull.Value ? (int?)null : int.Parse(reader["RecipientId"].ToString()));
            instance.Title = (reader["Title"] == DBNull.Value ? null : reader["Title"].ToString());
            instance.SenderAddress = (reader["SenderAddress"] == DBNull.Value ? null : reader["SenderAddress"].ToString());
            instance.SenderName = (reader["SenderName"] == DBNull.Value ? null : reader["SenderName"].ToString());
            instance.Latitude = (reader["Latitude"] == DBNull.Value ? (decimal?)null : decimal.Parse(reader["Latitude"].ToString()));
            instance.Longitude = (reader["Longitude"] == DBNull.Value ? (decimal?)null : decimal.Parse(reader["Longitude"].ToString()));
            instance.RecivedDate = (reader["RecivedDate"] == DBNull.Value ? (DateTime?)null : DateTime.Parse(reader["RecivedDate"].ToString()));
        }


        /// <summary>
        /// One object is added per row. If a row fails to parse or the call throws, the rows added
        /// before the failure are returned, so a failure on the third row gives a list of two.
        /// </summary>
        public static List<EmergencyMessageLocations> EmergencyMessageLocations_GetByRecipientId(int jobId, int recipientId)
        {
            List<EmergencyMessageLocations> result = new List<EmergencyMessageLocations>();
            try
            {
                MainSystem.Context.Databases.System.ExecuteReader("usp_EmergencyMessageLocations_GetByRecipientId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new[]
                    { 
                        new SqlParameter("@JobId", jobId),
                        new SqlParameter("@RecipientId", recipientId)        
                      }, reader =>
                      {
                          while (reader.Read())
                          {
                              EmergencyMessageLocations readValue = new EmergencyMessageLocations();
                              _readParametersFromReader(reader, readValue);
                              result.Add(readValue);
                          }
                      });
            }
            catch (Exception)
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern as the recipient lookup, filtered by jobId alone and returning
        /// the same partial list on failure.
        /// </summary>
        public static List<EmergencyMessageLocations> EmergencyMessageLocations_GetByJobId(int jobId)
        {
            List<EmergencyMessageLocations> result = new List<EmergencyMessageLocations>();
            try
            {
                MainSystem.Context.Databases.System.ExecuteReader("usp_EmergencyMessageLocations_GetByJobId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new[]
                    { 
                        new SqlParameter("@JobId", jobId)                                
                      }, reader =>
                      {
                          while (reader.Read())
                          {
                              EmergencyMessageLocations readValue = new EmergencyMessageLocations();
                              _readParametersFromReader(reader, readValue);
                              result.Add(readValue);
                          }
                      });
            }
            catch (Exception)
            {
                return result;
            }
            return result;
        }

        /// <summary>
        /// Keeps the JobId of the last row read, and no row or a NULL JobId gives 0. On an
        /// exception it returns the value reached so far, so a caller cannot tell a failure apart
        /// from a missing job.
        /// </summary>
        public static int EmergencyMessageLocations_GetJobId(int messageId)
        {

            int jobId = 0;
            try
            {
                MainSystem.Context.Databases.System.ExecuteReader("usp_EmergencyMessageLocations_GetJobId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new[]
                    { 
                        new SqlParameter("@MessageId", messageId)                                
                      }, reader =>
                      {
                          while (reader.Read())
                          {
                              jobId = (reader["JobId"] == DBNull.Value ? 0 : int.Parse(reader["JobId"].ToString()));
                          }
                      });
            }
            catch (Exception)
            {
                return jobId;
            }
            return jobId;
        }

        /// <summary>
        /// Follows the same rules as EmergencyMessageLocations_GetJobId, but uses a separate
        /// procedure whose rows must also have a JobId column.
        /// </summary>
        public static int EmergencyMessageLocations_GetBackupJobId(int messageId)
        {

            int jobId = 0;
            try
            {
                MainSystem.Context.Databases.System.ExecuteReader("usp_EmergencyMessageLocations_GetBackupJobId", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                new[]
                    { 
                        new SqlParameter("@MessageId", messageId)                                
                      }, reader =>
                      {
                          while (reader.Read())
                          {
                              jobId = (reader["JobId"] == DBNull.Value ? 0 : int.Parse(reader["JobId"].ToString()));
                          }
                      });
            }
            catch (Exception)
            {
                return jobId;
            }
            return jobId;
        }

    }
}
