/*
 * Reads per-info counters (posted, replied, waiting, error, delivered) into this object from one
 * of two stored procedures. Both Read overloads set InfoId from their argument, fill the counters
 * from the first returned row through ReadParametersFromReader, and report whether a row was
 * found.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Data;


namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    [Serializable]
    public class TcellMobileInfoResult
    {
        public int InfoId { get; set; }
        public int PostedCount{ get; set; }
        public int RepliedCount { get; set; }
        public int WaitCount{ get; set; }
        public int ErrorCount { get; set; }
        public int DeliveredCount { get; set; }

        #region SQL PARAMETERS REGION

        /// <summary>
        /// InfoId is not read from the row; it comes from the Read argument. NULL counts become 0,
        /// so a row of NULLs looks the same as a row of zeros.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader , TcellMobileInfoResult instance)
        {
            instance.PostedCount = (_reader["PostedCount"] == DBNull.Value ? (int)0 : (int)_reader["PostedCount"]);
            instance.RepliedCount = (_reader["RepliedCount"] == DBNull.Value ? (int)0 : (int)_reader["RepliedCount"]);
            instance.WaitCount = (_reader["WaitCount"] == DBNull.Value ? (int)0 : (int)_reader["WaitCount"]);
            instance.ErrorCount = (_reader["ErrorCount"] == DBNull.Value ? (int)0 : (int)_reader["ErrorCount"]);
            instance.DeliveredCount = (_reader["DeliveredCount"] == DBNull.Value ? (int)0 : (int)_reader["DeliveredCount"]);
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader,this);
        }

        #endregion SQL PARAMETERS REGION

        #region CRUD STATEMENTS REGION

        public bool Read(int InfoId)
        {
            this.InfoId = InfoId;
            // Set to true inside the reader callback only when a row arrives. If none arrives, the
            // counters keep their previous values and false is returned.
            bool _read = false;
            List<SqlParameter> _lstSqlParameter = new List<SqlParameter>();
            _lstSqlParameter.Add(new SqlParameter("@InfoId", InfoId));
            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfoResult_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _lstSqlParameter.ToArray(), delegate(SqlDataReader _reader)
            {
                if (_reader.Read())
                {
                    this.ReadParametersFromReader(_reader);
                    _read = true;
                }
            });
            return _read;
        }
        public bool Read(int InfoId, int MessageId)
        {
            this.InfoId = InfoId;
            bool _read = false;
            List<SqlParameter> _lstSqlParameter = new List<SqlParameter>();
            _lstSqlParameter.Add(new SqlParameter("@InfoId", InfoId));
            _lstSqlParameter.Add(new SqlParameter("@MessageId", MessageId));
            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfoResult_ReadByMessageId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _lstSqlParameter.ToArray(), delegate(SqlDataReader _reader)
            {
                if (_reader.Read())
                {
                    this.ReadParametersFromReader(_reader);
                    _read = true;
                }
            });
            return _read;
        }
        #endregion

    }
}
