/*
 * Maps one posted-reply row to and from SQL Server stored procedures. AddParameters builds the
 * parameter list, the CRUD methods pass it to the shared System database, and
 * ReadParametersFromReader copies a result row back into an instance. Empty strings and
 * DateTime.MinValue are sent as DBNull, and DBNull is read back as empty strings, 0 and MinValue,
 * so values round-trip. The related info, page and page-item records are loaded on first access
 * through their own Read methods and then cached. Several lookup methods set PageItemId or Msisdn
 * on the calling instance before querying.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using CMFNET.CommonLibrary.Data;
using System.Data;

namespace SMSCenter.DbJobCommander.TcellServices.MobileInfo
{
    [Serializable]
    public class TcellMobileInfoPostItem
    {
        public int PostItemId { get; set; }
        public int PostId { get; set; }
        public int UserId { get; set; }
        public int InfoId { get; set; }
        public int PageId { get; set; }
        public int PageItemId { get; set; }
        public string Msisdn { get; set; }
        public string PostText { get; set; }
        public byte PostValue { get; set; }
        public DateTime PostDate { get; set; }

        /// <summary>
        /// The getter turns PostValue into decimal text and parses it with Enum.Parse, which
        /// accepts a number that has no named member, so PostValue 7 yields (EPostItemResultValue)7
        /// rather than an error. The setter casts the enum to a byte, so only values 0–255 are kept
        /// intact.
        /// </summary>
        public EPostItemResultValue EResultValue
        {
            get { return (TcellServices.MobileInfo.EPostItemResultValue)Enum.Parse(typeof(TcellServices.MobileInfo.EPostItemResultValue), this.PostValue.ToString()); }
            set { this.PostValue =(byte)value; }
        }

        /// <summary>
        /// Loaded from InfoId on first access and cached in _mobileInfo. Changing InfoId afterwards
        /// does not reload it.
        /// </summary>
        public TcellMobileInfo TurkcellMobileInfo
        {
            get {
                if (_mobileInfo == null)
                {
                    _mobileInfo = new TcellMobileInfo();
                    _mobileInfo.Read(this.InfoId);
                }
                return _mobileInfo;
            }

        }

        /// <summary>
        /// Uses the same load-once pattern as TurkcellMobileInfo, keyed by PageId.
        /// </summary>
        public TcellMobileInfoPage Page
        {
            get
            {
                if (_page == null)
                {
                    _page = new TcellMobileInfoPage();
                    _page.Read(this.PageId);
                }
                return _page;
            }
        }

        /// <summary>
        /// Uses the same load-once pattern as TurkcellMobileInfo, keyed by PageItemId.
        /// </summary>
        public TcellMobileInfoPageItem PageItem
        {
            get
            {
                if (_pageItem == null)
                {
                    _pageItem = new TcellMobileInfoPageItem();
                    _pageItem.Read(this.PageItemId);
                }
                return _pageItem;
            }
        }
        /// <summary>
        /// Null means the related record has not been loaded yet. Once set, the object stays cached
        /// even if its Read found no row.
        /// </summary>
        private TcellMobileInfo _mobileInfo;
        private TcellMobileInfoPage _page;
        private TcellMobileInfoPageItem _pageItem;

        #region CONSTARUCTOR

        public TcellMobileInfoPostItem()
        {
        }

        #endregion CONSTARUCTOR

        #region SQL PARAMETERS REGION

        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            bool _isNull = false;
            List<SqlParameter> _lstSqlParameter = new List<SqlParameter>();
            if (addParam == DalAddParameters.ADD_PK_OUTPUT)
            {
                _lstSqlParameter.Add(new SqlParameter("@PostItemId", this.PostItemId) { Direction = ParameterDirection.InputOutput });
            }
            else if (addParam == DalAddParameters.ADD_PKINPUT_ONLY || addParam == DalAddParameters.UPDATE)
            {
                _lstSqlParameter.Add(new SqlParameter("@PostItemId", this.PostItemId) { Direction = ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.UPDATE || addParam == DalAddParameters.ADD_PK_OUTPUT)
            {
                _lstSqlParameter.Add(new SqlParameter("@PostId", this.PostId) { Direction = ParameterDirection.Input });
                _lstSqlParameter.Add(new SqlParameter("@UserId", this.UserId) { Direction = ParameterDirection.Input });
                _lstSqlParameter.Add(new SqlParameter("@InfoId", this.InfoId) { Direction = ParameterDirection.Input });
                _lstSqlParameter.Add(new SqlParameter("@PageId", this.PageId) { Direction = ParameterDirection.Input });
                _lstSqlParameter.Add(new SqlParameter("@PageItemId", this.PageItemId) { Direction = ParameterDirection.Input });
                // A null or empty Msisdn or PostText is sent as NULL, not as an empty string.
                _lstSqlParameter.Add(new SqlParameter("@MSISDN", !String.IsNullOrEmpty(this.Msisdn) ? this.Msisdn : (object)DBNull.Value) { Direction = ParameterDirection.Input });
                _lstSqlParameter.Add(new SqlParameter("@PostText", !String.IsNullOrEmpty(this.PostText) ? this.PostText : (object)DBNull.Value) { Direction = ParameterDirection.Input });
                _lstSqlParameter.Add(new SqlParameter("@PostValue", this.PostValue) { Direction = ParameterDirection.Input });
                // DateTime.MinValue is sent as NULL, and ReadParametersFromReader maps NULL back
                // to MinValue.
                _lstSqlParameter.Add(new SqlParameter("@PostDate", _isNull | this.PostDate == DateTime.MinValue ? DBNull.Value : (object)this.PostDate) { Direction = ParameterDirection.Input });
            }
            return _lstSqlParameter;
        }

        /// <summary>
        /// Static so that list queries can fill fresh instances. NULL columns become 0, "" or
        /// DateTime.MinValue, so a loaded object cannot tell NULL apart from those values.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, TcellMobileInfoPostItem instance)
        {
            instance.PostItemId = (_reader["PostItemId"] == DBNull.Value ? (int)0 : (int)_reader["PostItemId"]);
            instance.PostId = (_reader["PostId"] == DBNull.Value ? (int)0 : (int)_reader["PostId"]);
            instance.UserId = (_reader["UserId"] == DBNull.Value ? (int)0 : (int)_reader["UserId"]);
            instance.InfoId = (_reader["InfoId"] == DBNull.Value ? (int)0 : (int)_reader["InfoId"]);
            instance.PageId = (_reader["PageId"] == DBNull.Value ? (int)0 : (int)_reader["PageId"]);
            instance.PageItemId = (_reader["PageItemId"] == DBNull.Value ? (int)0 : (int)_reader["PageItemId"]);
            instance.Msisdn = (_reader["MSISDN"] == DBNull.Value ? (string)"" : (string)_reader["MSISDN"]);
            instance.PostText = (_reader["PostText"] == DBNull.Value ? (string)"" : (string)_reader["PostText"]);
            // PostValue goes through ToString and byte.Parse, so any numeric column type works as
            // long as the value is within 0–255. A larger value makes byte.Parse throw
            // OverflowException.
            instance.PostValue = (_reader["PostValue"] == DBNull.Value ? (byte)0 : byte.Parse(_reader["PostValue"].ToString()));
            instance.PostDate = (_reader["PostDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["PostDate"]);
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }

        #endregion SQL PARAMETERS REGION

        #region CRUD STATEMENTS REGION

        public int Create()
        {
            List<SqlParameter> _lstSqlParameter = this.AddParameters(DalAddParameters.ADD_PK_OUTPUT);
            int recordAffected = MainSystem.Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPostItem_Create", CommandType.StoredProcedure, _lstSqlParameter.ToArray());
            this.PostItemId = (Int32)_lstSqlParameter[0].Value;
            return recordAffected;
        }

        public void Read(int postItemId)
        {
            this.PostItemId = postItemId;
            this.Read();
        }

        public void Read()
        {
            List<SqlParameter> _lstSqlParameter = this.AddParameters(DalAddParameters.ADD_PKINPUT_ONLY);
            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfoPostItem_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _lstSqlParameter.ToArray(), delegate(SqlDataReader _reader)
            {
                // Only the first row is used. If no row comes back, the instance keeps its current
                // values and no error is raised.
                if (_reader.Read())
                {
                    this.ReadParametersFromReader(_reader);
                }
            });
        }

        public int Update()
        {
            List<SqlParameter> _lstSqlParameter = this.AddParameters(DalAddParameters.UPDATE);
            return MainSystem.Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPostItem_Update", CommandType.StoredProcedure, _lstSqlParameter.ToArray());
        }

        public int Upsert()
        {
            List<SqlParameter> _lstSqlParameter = this.AddParameters(DalAddParameters.ADD_PK_OUTPUT);
            int recordAffected = MainSystem.Context.Databases.System.ExecuteNonQuery("TcellMobileInfoPostItem_Upsert", CommandType.StoredProcedure, _lstSqlParameter.ToArray());
            // Unlike Create, a NULL output value keeps the current PostItemId instead of throwing.
            this.PostItemId = _lstSqlParameter[0].Value == DBNull.Value ?  this.PostItemId : (Int32)_lstSqlParameter[0].Value;
            return recordAffected;
        }

        /// <summary>
        /// Overwrites this instance's PageItemId before querying.
        /// </summary>
        public List<TcellMobileInfoPostItem> GetListByPageItemId(int pageItemId)
        {
            PageItemId = pageItemId;
            return GetListByPageItemId();
        }
         public List<TcellMobileInfoPostItem> GetListByPageItemId()
        {
            // Each row becomes a new instance. An empty result gives an empty list, never null.
            List<TcellMobileInfoPostItem> _lst = new List<TcellMobileInfoPostItem>();
            List<SqlParameter> _lstSqlParameter = new List<SqlParameter>();
            _lstSqlParameter.Add(new SqlParameter("@PageItemId", PageItemId));
            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfoPostItem_GetList_ByPageItemId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _lstSqlParameter.ToArray(), delegate(SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    TcellMobileInfoPostItem _mobileInfopostItem = new TcellMobileInfoPostItem();
                    ReadParametersFromReader(_reader, _mobileInfopostItem);
                    _lst.Add(_mobileInfopostItem);

                }
            });
            return _lst;
        }

        /// <summary>
        /// Despite its name, this returns a single item. It also overwrites PageItemId and Msisdn
        /// on this instance.
        /// </summary>
        public TcellMobileInfoPostItem GetListByPageItemId(int pageItemId , string Msisdn)
        {
            PageItemId = pageItemId;
            this.Msisdn = Msisdn;
            return GetListByPageItemIdAndMsisdn();
        }
         public TcellMobileInfoPostItem GetListByPageItemIdAndMsisdn()
        {
            // Returned even when no row matches, so callers get an item with PostItemId 0 rather
            // than null. If several rows match, each overwrites this same object and the last one
            // wins.
            TcellMobileInfoPostItem _mobileInfopostItem = new TcellMobileInfoPostItem();
            List<SqlParameter> _lstSqlParameter = new List<SqlParameter>();
            _lstSqlParameter.Add(new SqlParameter("@PageItemId", PageItemId));
            // Unlike AddParameters, Msisdn is passed as-is here, without turning an empty string
            // into NULL.
            _lstSqlParameter.Add(new SqlParameter("@MSISDN", this.Msisdn));
            MainSystem.Context.Databases.System.ExecuteReader("TcellMobileInfoPostItem_GetList_ByPageItemIdAndMsisdn", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _lstSqlParameter.ToArray(), delegate(SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    ReadParametersFromReader(_reader, _mobileInfopostItem);
                }
            });
            return _mobileInfopostItem;
        }

        #endregion CRUD STATEMENTS REGION
    }
}
