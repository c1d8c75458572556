/*
 * Represents one mobile info record and moves it to and from the database through stored
 * procedures on MainSystem.Context.Databases.System. AddParameters builds the parameter set for
 * each kind of call, and ReadParametersFromReader maps a result row back onto an instance. Create,
 * Read, Update and the list methods combine these two. An empty message text and unset end and
 * delete dates are sent as DBNull and read back as an empty string or DateTime.MinValue. The page
 * and post lists are loaded lazily on first access and then cached on the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using CMFNET.CommonLibrary.Data;


namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    [Serializable]
    public class TcellMobileInfo
    {
        /// <summary>
        /// Backing caches for PageList and PostList. Null means the list has not been loaded yet.
        /// </summary>
        private IEnumerable<TcellMobileInfoPage> _pageList; 
        private IEnumerable<TcellMobileInfoPost> _postList; 

        public int InfoId
        {
            get;
            set;
        }
        public int UserId
        {
            get;
            set;
        }

        public int MessageId
        {
            get;
            set;
        }

        public string InfoTitle
        {
            get;
            set;
        }

        public string MessageText
        {
            get;
            set;
        }

        public bool IsEditable
        {
            get;
            set;
        }

        public bool SendSmsAfterSurvey { get; set; }

        public string SendSmsAfterSurveyText { get; set; }

        public DateTime ValidStartDate
        {
            get;
            set;
        }

        public DateTime ValidEndDate
        {
            get;
            set;
        }

        public DateTime CreateDate
        {
            get;
            set;
        }

        public DateTime DeleteDate
        {
            get;
            set;
        }

        public bool IsVideo
        {
            get;
            set;
        }


        #region Property: Association

        /// <summary>
        /// Loads once per instance, on the first get. The InfoId at that moment decides which pages
        /// are loaded, and later changes to InfoId do not refresh the cached list.
        /// </summary>
        public IEnumerable<TcellMobileInfoPage> PageList
        {
            get
            {
                if (_pageList == null)
                {
                    var mobileInfoPage = new TcellMobileInfoPage();
                    _pageList = MainSystem.Context.DbJobCommander.MobileInfo.MobileInfoPage_GetListByInfoId(this.InfoId);
                }
                return _pageList;
            }
        }

        /// <summary>
        /// Same lazy caching as PageList, but the posts are loaded directly through a
        /// TcellMobileInfoPost rather than through MainSystem.Context.DbJobCommander.
        /// </summary>
        public IEnumerable<TcellMobileInfoPost> PostList
        {
            get
            {
                if (this._postList == null)
                {
                    var mobileInfoPost = new TcellMobileInfoPost();
                    this._postList = mobileInfoPost.GetListByInfoId(this.InfoId);
                }
                return this._postList;
            }
        }
        #endregion


        /// <summary>
        /// The flags are set false explicitly. Other fields keep their defaults, so dates start as
        /// DateTime.MinValue, which AddParameters treats as unset.
        /// </summary>
        public TcellMobileInfo()
        {
            IsEditable = false;
            IsVideo = false;
            SendSmsAfterSurvey = false;
        }
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> _params = new List<SqlParameter>();

            if (addParam == DalAddParameters.None)
            {
                _params.Add(new SqlParameter("@InfoId", InfoId) { Direction = ParameterDirection.InputOutput });
            }
            else if (addParam == DalAddParameters.OutPut || addParam == DalAddParameters.Where)
            {
                _params.Add(new SqlParameter("@InfoId", InfoId) { Direction = ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.OutPut || addParam == DalAddParameters.None)
            {

                _params.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
                _params.Add(new SqlParameter("@InfoTitle", InfoTitle) { Direction = ParameterDirection.Input });
                // A null or empty MessageText is sent as DBNull. ReadParametersFromReader turns a
                // NULL back into an empty string.
                _params.Add(new SqlParameter("@MessageText", !string.IsNullOrEmpty(MessageText) ? (object)MessageText : DBNull.Value) { Direction = ParameterDirection.Input });
                _params.Add(new SqlParameter("@IsEditable", IsEditable) { Direction = ParameterDirection.Input });
                // An unset ValidStartDate (DateTime.MinValue) is replaced with the current local
                // time plus five years; for example, a save at 14:00 on day D sends day D five
                // years later at 14:00. An unset ValidEndDate or DeleteDate is sent as DBNull
                // instead.
                _params.Add(new SqlParameter("@ValidStartDate", (ValidStartDate == DateTime.MinValue) ? (object)(DateTime.Now.AddYears(5)) : (object)(ValidStartDate)) { Direction = ParameterDirection.Input });
                _params.Add(new SqlParameter("@ValidEndDate", (ValidEndDate == DateTime.MinValue) ? (object)DBNull.Value : (object)(ValidEndDate)) { Direction = ParameterDirection.Input });
                _params.Add(new SqlParameter("@CreateDate", CreateDate) { Direction = ParameterDirection.Input });
                _params.Add(new SqlParameter("@DeleteDate", (DeleteDate == DateTime.MinValue) ? (object)DBNull.Value : (object)(DeleteDate)) { Direction = ParameterDirection.Input });
                _params.Add(new SqlParameter("@IsVideo", IsVideo) { Direction = ParameterDirection.Input });
            }

            return _params;
        }

        /// <summary>
        /// Maps one row onto instance, turning each NULL column into 0, false, an empty string or
        /// DateTime.MinValue. MessageId is read from the ReportMessageId column. The direct casts
        /// require the columns to be exactly int, string, bool and datetime.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, TcellMobileInfo instance)
        {

            instance.InfoId = (_reader["InfoId"] == DBNull.Value) ? 0 : (int)_reader["InfoId"];
            instance.UserId = (_reader["UserId"] == DBNull.Value) ? 0 : (int)_reader["UserId"];
            instance.MessageId = (_reader["ReportMessageId"] == DBNull.Value) ? 0 : (int)_reader["ReportMessageId"];
            instance.InfoTitle = (_reader["InfoTitle"] == DBNull.Value) ? "" : (string)_reader["InfoTitle"];
            instance.MessageText = (_reader["MessageText"] == DBNull.Value) ? "" : (string)_reader["MessageText"];
            instance.IsEditable = (_reader["IsEditable"] == DBNull.Value) ? false : (bool)_reader["IsEditable"];
            instance.ValidStartDate = (_reader["ValidStartDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["ValidStartDate"];
            instance.ValidEndDate = (_reader["ValidEndDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["ValidEndDate"];
            instance.CreateDate = (_reader["CreateDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["CreateDate"];
            instance.DeleteDate = (_reader["DeleteDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["DeleteDate"];
            instance.IsVideo = (_reader["IsVideo"] == DBNull.Value) ? false : (bool)_reader["IsVideo"];

        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);

        }

        public int Create()
        {
            // CreateDate is stamped as the current time converted to UTC before the parameters are
            // built, so the stored creation time is UTC.
            CreateDate = System.TimeZone.CurrentTimeZone.ToUniversalTime(DateTime.Now);
            List<SqlParameter> _params = AddParameters(DalAddParameters.None);
            int rows = MainSystem.Context.Databases.System.ExecuteNonQuery("TcellMobileInfo_Create", CommandType.StoredProcedure, _params.ToArray());
            // _params[0] is @InfoId because AddParameters(None) adds it first as InputOutput.
            // After the procedure runs, it holds the id of the new record.
            InfoId = (int)_params[0].Value;
            
            return rows;
        }

        /// <summary>
        /// Sets InfoId and then loads. When no row matches, the other fields keep their previous
        /// values and the same instance is still returned.
        /// </summary>
        public TcellMobileInfo Read(int infoId)
        {
            this.InfoId = infoId;
            return Read();
        }

        public TcellMobileInfo Read()
        {

            List<SqlParameter> _params = AddParameters(DalAddParameters.Where);

            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfo_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _params.ToArray(),
                _reader =>
                {
                    if (_reader.Read())
                        this.ReadParametersFromReader(_reader);
                });

            return this;
        }

        public int Update()
        {
            List<SqlParameter> _params = AddParameters(DalAddParameters.OutPut);
            return MainSystem.Context.Databases.System.ExecuteNonQuery("TcellMobileInfo_Update", CommandType.StoredProcedure, _params.ToArray());

        }

        public List<TcellMobileInfo> GetListByUser(int UserId)
        {
            this.UserId = UserId;
            return GetListByUser();
        }

        /// <summary>
        /// Lists the records for this.UserId. The overload above sets that property first, so the
        /// instance it is called on is changed as a side effect.
        /// </summary>
        public List<TcellMobileInfo> GetListByUser()
        {

            List<TcellMobileInfo> _lst = new List<TcellMobileInfo>();
            List<SqlParameter> _params = new List<SqlParameter>();

            _params.Add(new SqlParameter("@UserId", this.UserId));

            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfo_GetList_ByUser", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _params.ToArray(),
                _reader =>
                {
                    TcellMobileInfo _instance;
                    while (_reader.Read())
                    {
                        _instance = new TcellMobileInfo();
                        TcellMobileInfo.ReadParametersFromReader(_reader, _instance);
                        _lst.Add(_instance);
                    }
                });

            return _lst;
        }

        /// <summary>
        /// Calls TcellMobileInfo_GetList_Template with an empty parameter array, and each row
        /// becomes a new TcellMobileInfo.
        /// </summary>
        public List<TcellMobileInfo> GetTemplateList()
        {
            List<TcellMobileInfo> _lst = new List<TcellMobileInfo>();
            var _params = new List<SqlParameter>();

            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfo_GetList_Template", CommandType.StoredProcedure,
                CommandBehavior.CloseConnection, _params.ToArray(),
                _reader =>
                {
                    TcellMobileInfo _instance;
                    while (_reader.Read())
                    {
                        _instance = new TcellMobileInfo();
                        TcellMobileInfo.ReadParametersFromReader(_reader, _instance);
                        _lst.Add(_instance);
                    }
                });

            return _lst;
        }

        /// <summary>
        /// Returns one page of the user's records as a DataTable and, through TotalCount, the
        /// number of matching records across all pages.
        /// </summary>
        public DataTable GetListByUser_Pageable(int UserId, DateTime _startDate, DateTime _endDate, int PageIndex, int PageSize, out int TotalCount)
        {
            this.UserId = UserId;
            TotalCount = 0;
            List<TcellMobileInfo> _lst = new List<TcellMobileInfo>();
            List<SqlParameter> _params = new List<SqlParameter>();

            _params.Add(new SqlParameter("@UserId", this.UserId));
            _params.Add(new SqlParameter("@StartDate", _startDate));
            _params.Add(new SqlParameter("@EndDate", _endDate));
            _params.Add(new SqlParameter("@PageIndex", PageIndex));
            _params.Add(new SqlParameter("@PageSize", PageSize));
            _params.Add(new SqlParameter("@TotalCount", TotalCount) { Direction = ParameterDirection.Output });

            // Counts the user's records that are not deleted, were created between @StartDate and
            // @EndDate inclusive, and have at least one TcellMobileInfoPost row for the same user.
            // This count, not the procedure's @TotalCount output, fills TotalCount.
            var countquery = @"Select Count(0) FROM TcellMobileInfo 
                WHERE UserId = @UserId and DeleteDate IS NULL and CreateDate between @StartDate and @EndDate and InfoId in (
		            select InfoId from TcellMobileInfoPost where UserId = @UserId
	            )";

            // New SqlParameter objects are built for the count query because a SqlParameter can
            // belong to only one command's parameter collection. _params is kept for the paged
            // procedure.
            TotalCount = (int)MainSystem.Context.Databases.System.ExecuteScalar(countquery, CommandType.Text,
                new SqlParameter("@UserId", this.UserId),
                new SqlParameter("@StartDate", _startDate),
                new SqlParameter("@EndDate", _endDate)
                );

            return MainSystem.Context.Databases.System.ExecuteDataTable("TcellMobileInfo_GetList_ByUser_Pageable", CommandType.StoredProcedure, _params.ToArray());
        }
    }
}
