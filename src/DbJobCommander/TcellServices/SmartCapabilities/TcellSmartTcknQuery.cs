/*
 * Holds one query header row: who ran it, which service type and category, and its success, fail
 * and total counts. It is stored through the TcellSmartTcknQuery_* stored procedures.
 * AddParameters builds the parameter list for each mode; Create reads the new QueryId back from an
 * InputOutput parameter, Read loads one row by QueryId, and Update rewrites all fields by key.
 * GetList returns one page of rows as a DataTable and reports the overall total through an output
 * parameter.
 */
using CMFNET.CommonLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace SMSCenter.DbJobCommander.TcellServices.SmartCapabilities
{
    [Serializable]
    public class TcellSmartTcknQuery : MarshalByRefObject
    {
        public int QueryId { get; set; }
        public int UserId { get; set; }
        public ETcellSmartTcknServiceType ServiceType { get; set; }
        public DateTime QueryDate { get; set; }
        public ETcellSmartTcknQueryCategory QueryCategory { get; set; }
        public int SuccessCount { get; set; }
        public int FailCount { get; set; }
        public int TotalCount { get; set; }

        public TcellSmartTcknQuery()
        {
        }

        /// <summary>
        /// Modes: All puts QueryId first as InputOutput, followed by every field; OnlyPrimaryKeys
        /// gives QueryId alone as Input; IgnoreSelectValues gives QueryId as Input plus every
        /// field. Any other mode yields an empty list. Create depends on QueryId sitting at index
        /// 0.
        /// </summary>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();

            if (addParam == DalAddParameters.All)
            {
                parameters.Add(new SqlParameter("@QueryId", QueryId) { Direction = ParameterDirection.InputOutput });
            }
            else if (addParam == DalAddParameters.OnlyPrimaryKeys || addParam == DalAddParameters.IgnoreSelectValues)
            {
                parameters.Add(new SqlParameter("@QueryId", QueryId) { Direction = ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.IgnoreSelectValues || addParam == DalAddParameters.All)
            {
                parameters.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
                // Both enums are sent as bytes, so their values must fit in 0–255.
                parameters.Add(new SqlParameter("@ServiceType", (Byte)ServiceType) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@QueryDate", QueryDate) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@QueryCategory", (Byte)QueryCategory) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@SuccessCount", SuccessCount) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@FailCount", FailCount) { Direction = ParameterDirection.Input });
                parameters.Add(new SqlParameter("@TotalCount", TotalCount) { Direction = ParameterDirection.Input });
            }
            return parameters;
        }

        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            this.QueryId = (Int32)_reader["QueryId"];
            this.UserId = (Int32)_reader["UserId"];

            // Unboxing casts: each column's boxed value must already be the exact target type, and
            // none of these columns is checked for DBNull, so a NULL throws InvalidCastException.
            this.ServiceType = (ETcellSmartTcknServiceType)_reader["ServiceType"];
            this.QueryDate = (DateTime)_reader["QueryDate"];
            this.QueryCategory = (ETcellSmartTcknQueryCategory)_reader["QueryCategory"];
            this.SuccessCount = (Int32)_reader["SuccessCount"];
            this.FailCount = (Int32)_reader["FailCount"];
            this.TotalCount = (Int32)_reader["TotalCount"];
        }

        public int Create()
        {
            List<SqlParameter> parameters = this.AddParameters(DalAddParameters.All);

            int affectedRows = MainSystem.Context.Databases.System.ExecuteNonQuery("TcellSmartTcknQuery_Create", CommandType.StoredProcedure, parameters.ToArray());

            // The procedure writes the new id into the InputOutput parameter, which is only
            // readable once ExecuteNonQuery has returned.
            this.QueryId = (int)(parameters[0].Value);

            return affectedRows;
        }


        public void Read(int queryId)
        {
            this.QueryId = queryId;

            // If no row matches, the reader yields nothing, and every property keeps its prior
            // value apart from QueryId, which was just set.
            this.Read();
        }

        public void Read()
        {
            List<SqlParameter> parameters = this.AddParameters(DalAddParameters.OnlyPrimaryKeys);

            MainSystem.Context.Databases.System.ExecuteReader("TcellSmartTcknQuery_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, parameters.ToArray(),
                 new Action<SqlDataReader>((_reader) =>
                 {
                     if (_reader.Read())
                     {
                         this.ReadParametersFromReader(_reader);
                     }
                 })
                 );

        }

        public DataTable GetList(int userId, int serviceType, int pageIndex, int pageSize, DateTime fromDate, DateTime toDate, out int totalCount)
        {
            totalCount = 0;
            SqlParameter[] parameters =
            {
              new SqlParameter("@UserId", userId), 
              new SqlParameter("@PageIndex", pageIndex),
              new SqlParameter("@PageSize", pageSize),
              new SqlParameter("@DateFrom", fromDate),
              new SqlParameter("@DateTo", toDate),
              new SqlParameter("@ServiceType", serviceType),
              new SqlParameter("@TotalCount", totalCount) {Direction = ParameterDirection.Output}
            };
            DataTable dataSet;

            dataSet = MainSystem.Context.Databases.System.ExecuteDataTable("TcellSmartTcknQuery_GetList",
                                                                                       CommandType.StoredProcedure, parameters);

            // Output parameters are filled only after execution; a NULL total is reported as 0.
            totalCount = parameters[parameters.Length - 1].Value == DBNull.Value ? 0 : (int)parameters[parameters.Length - 1].Value;

            return dataSet;
            
        }

        public int Update()
        {
            // Sends QueryId as the key together with every field, so every column of that row is
            // overwritten with the object's current values.
            List<SqlParameter> parameters = this.AddParameters(DalAddParameters.IgnoreSelectValues);

            int affectedRows = MainSystem.Context.Databases.System.ExecuteNonQuery("TcellSmartTcknQuery_Update", CommandType.StoredProcedure, parameters.ToArray());

            return affectedRows;
        }
    }
}
