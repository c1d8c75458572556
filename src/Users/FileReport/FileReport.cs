/*
 * Saves a file-report request (user, report type, condition expression) through the
 * FileReports_create stored procedure. FileReport builds its parameters in AddParameters and
 * Create sends them, while FileReportProvider exposes that save through a MarshalByRefObject.
 * IYSReportRequestFields is a separate serializable set of date-range and text filter values, with
 * a public parameterless constructor and no behavior.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.Users.FileReport
{
    [Serializable]
    public class FileReport
    {
        public int UserId { get; set; }
        public int ReportType { get; set; }
        public string ConditionExpression { get; set; }

        public int Create()
        {
            List<SqlParameter> parameters = this.AddParameters(DalAddParameters.All);
            int result = MainSystem.Context.Databases.System.ExecuteNonQuery("FileReports_create", CommandType.StoredProcedure, parameters.ToArray());
            // Indexes 0 to 2 follow the order in which AddParameters adds @UserId, @ReportType and
            // @ConditionExpression, so reordering that method changes which value lands in which
            // property.
            UserId = (int)parameters[0].Value;
            ReportType = (int)parameters[1].Value;
            ConditionExpression = (string)parameters[2].Value;
            return result;
        }

        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            parameters.Add(new SqlParameter("@UserId", this.UserId) { Direction = ParameterDirection.Input });
            parameters.Add(new SqlParameter("@ReportType", this.ReportType) { Direction = ParameterDirection.Input });
            parameters.Add(new SqlParameter("@ConditionExpression", this.ConditionExpression) { Direction = ParameterDirection.Input });
            return parameters;
        }

        /// <summary>
        /// The ReportType column is unboxed as a byte and widened to int, so it must arrive as a
        /// tinyint. A NULL UserId or ReportType makes its cast throw, while a NULL expression
        /// becomes an empty string.
        /// </summary>
        private void ReadParametersFromReader(SqlDataReader _reader, FileReport instance)
        {
            instance.UserId = (int)_reader["UserId"];
            instance.ReportType = (byte)_reader["ReportType"];
            instance.ConditionExpression = _reader["ConditionExpression"] == DBNull.Value ? "" : (string)_reader["ConditionExpression"];
        }
    }

    [Serializable]
    public class FileReportProvider : MarshalByRefObject
    {
        public int Create(FileReport fileReport)
        {
            return fileReport.Create();
        }
    }

    [Serializable]
    public class IYSReportRequestFields
    {
        public DateTime DateForm { get; set; }
        public DateTime DateTo { get; set; }
        public String PermissionStatus { get; set; }
        public String PermissionSource { get; set; }
        public String ConsentType { get; set; }
        public String ConsentRequest { get; set; }
        public String KVKKPermissionStatus { get; set; }

        public IYSReportRequestFields() { }
    }
}
