/*
 * Represents one database job row and moves it to and from the system database through stored
 * procedures. JobType, JobStatus and Priority are stored as raw bytes, which AddParameters sends
 * and ReadParametersFromReader fills directly. Create inserts a row and takes the new JobId from
 * an input-output parameter, and Read loads a row by JobId. The three status methods write only
 * status columns and timestamps. The job detail is loaded lazily, on first access, using whatever
 * JobId is set at that moment.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;
using SMSCenter.DbJobCommander.DbJobEnums;
using System.Data;
using System.Linq;
using SMSCenter.Gateway.Messages;

namespace SMSCenter.DbJobCommander
{
    [Serializable]
    public class DBJob
    {
        public int JobId { get; set; }
        public int UserId { get; set; }

        private byte jobType;
        public EDbJobType JobType
        {
            get
            {
                // Parses the byte's decimal text, so 3 becomes "3" and then the member with value
                // 3. A number with no named member still parses and gives an unnamed enum value.
                // The setter narrows the enum to a byte.
                return (EDbJobType)Enum.Parse(typeof(EDbJobType), jobType.ToString());
            }
            set { jobType = (Byte)value; }
        }

        private byte jobStatus;
        public EDbJobStatus JobStatus
        {
            get
            {
                return (EDbJobStatus)Enum.Parse(typeof(EDbJobStatus), jobStatus.ToString());
            }
            set { jobStatus = (Byte)value; }
        }
        public string JobStatusDescription { get; set; }

        byte priority;
        public MessagePriority Priority
        {
            get
            {
                return (MessagePriority)Enum.Parse(typeof(MessagePriority), priority.ToString());
            }
            set { priority = (Byte)value; }
        }

        public String UserIp { get; set; }
        public String UtilName { get; set; }
        public DateTime JobStartDate { get; set; }
        public DateTime JobEndDate { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public DateTime ExpireDate { get; set; }

        private DBJobDetail _dbJobDetail;
        /// <summary>
        /// Built and read on first access using the JobId current at that moment, then cached.
        /// Changing JobId afterwards does not reload it, so set JobId first.
        /// </summary>
        public DBJobDetail DBJobDetail
        {
            get
            {
                if (_dbJobDetail == null)
                {
                    _dbJobDetail = new DBJobDetail();
                    _dbJobDetail.Read(JobId);
                }
                return _dbJobDetail;
            }
        }


        public DBJob()
        {
        }

        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> _list = new List<SqlParameter>();

            if (addParam == DalAddParameters.AddInputAndReturnParameters)
                _list.Add(new SqlParameter("@JobId", JobId) { Direction = ParameterDirection.InputOutput });
            else if (addParam == DalAddParameters.AddReadUsingParameters ||
                     addParam == DalAddParameters.AddDeleteParameters)
                _list.Add(new SqlParameter("@JobId", JobId) { Direction = ParameterDirection.Input });


            if (addParam == DalAddParameters.AddInputParameters ||
                addParam == DalAddParameters.AddInputAndReturnParameters)
            {
                _list.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@JobType", jobType) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@JobStatus", jobStatus) { Direction = ParameterDirection.Input });
                // Both null and empty descriptions go as NULL. UtilName below maps only null to
                // NULL, so an empty UtilName is written as an empty string.
                _list.Add(new SqlParameter("@JobStatusDescription", !string.IsNullOrEmpty(JobStatusDescription) ? JobStatusDescription : (object)DBNull.Value) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@Priority", priority) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@UserIp", UserIp) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@UtilName", UtilName != null ? UtilName : (object)DBNull.Value) { Direction = ParameterDirection.Input });
                // DateTime.MinValue marks an unset date and is sent as NULL, and
                // ReadParametersFromReader maps NULL back to MinValue. CreateDate and ExpireDate
                // are sent as they are.
                _list.Add(new SqlParameter("@JobStartDate", JobStartDate == DateTime.MinValue ? (object)DBNull.Value : JobStartDate) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@JobEndDate", JobEndDate == DateTime.MinValue ? (object)DBNull.Value : JobEndDate) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@CreateDate", CreateDate) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@UpdateDate", UpdateDate == DateTime.MinValue ? (object)DBNull.Value : UpdateDate) { Direction = ParameterDirection.Input });
                _list.Add(new SqlParameter("@ExpireDate", ExpireDate) { Direction = ParameterDirection.Input });
            }
            return _list;
        }

        /// <summary>
        /// Fills the instance from the reader's current row, so the caller must have advanced the
        /// reader first. The byte columns go straight into the backing fields. Nullable text
        /// becomes an empty string and nullable dates become MinValue. The other columns are cast
        /// directly, so a NULL in any of them throws InvalidCastException.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, DBJob instance)
        {
            instance.JobId = (int)_reader["JobId"];
            instance.UserId = (int)_reader["UserId"];
            instance.jobType = (byte)_reader["JobType"];
            instance.jobStatus = (byte)_reader["JobStatus"];
            instance.JobStatusDescription = _reader["JobStatusDescription"] == DBNull.Value ? "" : (string)_reader["JobStatusDescription"];
            instance.priority = (byte)_reader["Priority"];
            instance.UserIp = (string)_reader["UserIp"];
            instance.UtilName = _reader["UtilName"] == DBNull.Value ? "" : (string)_reader["UtilName"];
            instance.JobStartDate = _reader["JobStartDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["JobStartDate"];
            instance.JobEndDate = _reader["JobEndDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["JobEndDate"];
            instance.CreateDate = (DateTime)_reader["CreateDate"];
            instance.UpdateDate = _reader["UpdateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["UpdateDate"];
            instance.ExpireDate = (DateTime)_reader["ExpireDate"];
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }

        public int Create()
        {
            // Overwrites any CreateDate and ExpireDate the caller set, giving an expiry one hour
            // after creation, and does so before the parameters are built so both values are sent.
            CreateDate = DateTime.Now;
            ExpireDate = CreateDate.AddHours(1);
            var _params = AddParameters(DalAddParameters.AddInputAndReturnParameters);
            int result = MainSystem.Context.Databases.System.ExecuteNonQuery("DBJob_Create", CommandType.StoredProcedure, _params.ToArray());
            // Reads the procedure's output from @JobId, the first parameter. The method returns
            // the result of ExecuteNonQuery, not the id.
            this.JobId = (int)_params[0].Value;

            return result;
        }

        public int Update()
        {
            UpdateDate = DateTime.Now;
            // An unset ExpireDate becomes eight hours after CreateDate, or eight hours after now
            // when CreateDate is also unset; for example, a job created at 10:00 expires at 18:00.
            // An ExpireDate that is already set is kept.
            if (ExpireDate == DateTime.MinValue)
                ExpireDate = CreateDate == DateTime.MinValue ? DateTime.Now.AddHours(8) : CreateDate.AddHours(8);
            var _params = AddParameters(DalAddParameters.AddReadUsingParameters);
            _params.AddRange(AddParameters(DalAddParameters.AddInputParameters));
            return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJob_Update", CommandType.StoredProcedure, _params.ToArray());
        }

        public int UpdateStatus(int jobId, EDbJobStatus status, string statusDecription)
        {
            JobId = jobId;
            JobStatus = status;
            JobStatusDescription = statusDecription;

            return UpdateStatus();
        }

        /// <summary>
        /// On any exception this calls itself again at once, with no delay. Starting from 0, that
        /// makes six attempts in all, tries 0 through 5, after which it logs the error and returns
        /// -1 instead of throwing.
        /// </summary>
        public int UpdateStatus(int trycount = 0)
        {
            try
            {
                // Unlike AddParameters, the description is passed here without the NULL mapping.
                List<SqlParameter> list = new List<SqlParameter>()
                {
                    new SqlParameter("@JobId", JobId) {  Direction = ParameterDirection.Input },
                    new SqlParameter("@JobStatus", jobStatus) {  Direction = ParameterDirection.Input },
                    new SqlParameter("@JobStatusDescription", JobStatusDescription) {  Direction = ParameterDirection.Input },
                    new SqlParameter("@UpdateDate", DateTime.Now) {  Direction = ParameterDirection.Input }
                };

                return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJob_UpdateStatus", CommandType.StoredProcedure, list.ToArray());
            }
            catch (Exception ex)
            {
                if (trycount < 5)
                {
                    trycount++;
                    return UpdateStatus(trycount);
                }

                MainSystem.Context.LogSystemError("DBJob_UpdateStatus ERROR after 5 times try. JobId:" + JobId, ex);
                return -1;
            }
        }

        public int UpdateJobStartStatus(int jobId, string statusDecription)
        {
            this.JobId = jobId;
            JobStatusDescription = statusDecription;

            return UpdateJobStartStatus();
        }

        public int UpdateJobStartStatus()
        {
            JobStatus = EDbJobStatus.Processing;

            // The notification runs before the database write, and NotifyAdminAboutJob catches its
            // own errors, so it cannot block the Processing update.
            if (JobType != EDbJobType.ImportAddressList) // Kişi eklemede bilgilendirme yapmıyoruz
                NotifyAdminAboutJob();

            List<SqlParameter> list = new List<SqlParameter>()
            {
                new SqlParameter("@JobId", JobId) {  Direction = ParameterDirection.Input },
                new SqlParameter("@JobStatus", jobStatus) {  Direction = ParameterDirection.Input },
                new SqlParameter("@JobStatusDescription", JobStatusDescription) {  Direction = ParameterDirection.Input },
                new SqlParameter("@UpdateDate", DateTime.Now) {  Direction = ParameterDirection.Input },
                new SqlParameter("@JobStartDate", DateTime.Now) {  Direction = ParameterDirection.Input },
            };

            return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJob_UpdateJobStartStatus", CommandType.StoredProcedure, list.ToArray());
        }

        /// <summary>
        /// Sends an admin message only when UserId, as text, is in NotifyUserAllMessageArr. Reading
        /// DBJobDetail here may trigger its lazy database load. Any failure, including that load,
        /// is logged along with whatever message text was built so far, and then dropped.
        /// </summary>
        private void NotifyAdminAboutJob()
        {
            string message = "";
            try
            {
                if (MainSystem.Context.Variables.NotifyUserAllMessageArr.Contains(UserId.ToString()))
                {
                    message = "MÜŞTERİ JOB KURDU, TAKİP EDİLMELİ\r\n                    JobId : " + JobId + "\r\n                    UserId : " + UserId + "\r\n                    Sender : " + DBJobDetail.FromName + "\r\n                    Sunucu : " + MainSystem.Context.Variables.ServiceName;
                    MainSystem.Context.Gateway.Messages.SendAdminNotifyBulkMessage(message);
                }
            }
            catch (Exception ex)
            {
                MainSystem.Context.LogSystemError("NotifyAdmins error " + message, ex);
            }
        }

        public int UpdateJobCompletedStatus(int jobId, string statusDecription)
        {
            this.JobId = jobId;
            JobStatusDescription = statusDecription;
            return UpdateJobCompletedStatus();

        }
        /// <summary>
        /// Writes Completed, with the end date and update date set to now. There is no retry here,
        /// so unlike UpdateStatus, errors reach the caller.
        /// </summary>
        public int UpdateJobCompletedStatus()
        {
            JobStatus = EDbJobStatus.Completed;

            List<SqlParameter> list = new List<SqlParameter>()
            {
                new SqlParameter("@JobId", JobId) {  Direction = ParameterDirection.Input },
                new SqlParameter("@JobStatus", jobStatus) {  Direction = ParameterDirection.Input },
                new SqlParameter("@JobStatusDescription", JobStatusDescription) {  Direction = ParameterDirection.Input },
                new SqlParameter("@UpdateDate", DateTime.Now) {  Direction = ParameterDirection.Input },
                new SqlParameter("@JobEndDate", DateTime.Now) {  Direction = ParameterDirection.Input },
            };

            return MainSystem.Context.Databases.System.ExecuteNonQuery("DBJob_UpdateJobCompletedStatus", CommandType.StoredProcedure, list.ToArray());
        }

        public void Read(int jobId)
        {
            JobId = jobId;
            this.Read();
        }

        public void Read()
        {
            var _params = AddParameters(DalAddParameters.AddReadUsingParameters);

            MainSystem.Context.Databases.System.ExecuteReader("DBJob_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection,
                _params.ToArray(), (_reader) =>
                {
                    if (_reader.Read())
                        ReadParametersFromReader(_reader);
                }
            );
        }

        /// <summary>
        /// Maps a known status code to a fixed Turkish progress text. Any other code, including
        /// null, falls to default and gives an empty string.
        /// </summary>
        public static string GetStatusDescriptionCodeDetails(string code)
        {
            switch (code)
            {
                case "10001":
                    return @"Alıcılar sisteme kaydediliyor.";
                case "10002":
                    return @"Alıcı adresleri ayarlanıyor.";
                case "10003":
                    return @"Mesaj gönderime hazırlanıyor.";
                case "20001":
                    return @"Kimlik numaraları sisteme kaydediliyor.";
                case "20002":
                    return @"Sorgulama yapılıyor.";
                default:
                    return "";
            }

        }

    }
}
