/*
 * Moves general permission-history records, including email and an update flag, between this
 * object and stored procedures in the AddressBook database. AddParameters builds SqlParameter
 * lists from the fields, and ReadParametersFromReader fills fields from a reader row. Create,
 * Create_v2 and Read work on one instance and use both of these. The static queries either map
 * rows with the same reader routine or return DataTables for paging, statistics and opt-out lists.
 * Status and source are stored as bytes and exposed through enum properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.SystemClasses.Address
{
    /// <summary>
    /// One permission-history entry. Field names match the procedure parameters and result columns.
    /// </summary>
    [Serializable]
    public class RecipientPermissionHistory
    {
        public int PermissionId;
        public int IdenticalId;
        public int UserId;
        public string MobileNumber;

        /// <summary>
        /// Raw status byte that goes to and from the database. PermissionStatus only converts it.
        /// </summary>
        byte permissionStatus;
        public EPermissionStatus PermissionStatus
        {
            // Parses the byte's decimal text into the enum. A number with no named member still
            // gives an unnamed enum value, not an exception.
            get { return (EPermissionStatus)Enum.Parse(typeof(EPermissionStatus), permissionStatus.ToString()); }
            // Keeps the low byte only, so enum values must lie within 0–255.
            set { permissionStatus = (byte)(int)value; }
        }
        byte permissionSource;
        public EPermissionSource PermissionSource
        {
            // Converts the stored source byte into the enum, the same way the status getter does.
            get { return (EPermissionSource)Enum.Parse(typeof(EPermissionSource), permissionSource.ToString()); }
            set { permissionSource = (byte)(int)value; }
        }
        public string Description;
        public string ResponseText;
        public DateTime ProcessDate;
        public int ReferenceTableId;
        public string ReferenceTableName;
        public string Email;
        public bool IsUpdate;

        /// <summary>
        /// OnlyKeys gives PermissionId as InputOutput plus all data fields, as used by both Create
        /// methods. AllKeys gives the same fields with PermissionId as Input. PK gives PermissionId
        /// alone. Any other value gives an empty list.
        /// </summary>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> _lstParams = new List<SqlParameter>();

            // PermissionId has to stay at index 0, because the Create methods read the generated
            // id from _parameters[0].
            if (addParam == DalAddParameters.OnlyKeys)
            {
                _lstParams.Add(new SqlParameter("@PermissionId", PermissionId) { Direction = ParameterDirection.InputOutput });
            }
            else if (addParam == DalAddParameters.AllKeys || addParam == DalAddParameters.PK)
            {
                _lstParams.Add(new SqlParameter("@PermissionId", PermissionId) { Direction = ParameterDirection.Input });
            }

            if (addParam == DalAddParameters.AllKeys || addParam == DalAddParameters.OnlyKeys)
            {
                _lstParams.Add(new SqlParameter("@IdenticalId", IdenticalId) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@MobileNumber", MobileNumber) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@PermissionStatus", permissionStatus) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@PermissionSource", permissionSource) { Direction = ParameterDirection.Input });
                // Null or empty text is sent as SQL NULL. Reading turns NULL into an empty string,
                // so saving it again sends NULL once more.
                _lstParams.Add(new SqlParameter("@Description", string.IsNullOrEmpty(Description) ? DBNull.Value : (object)Description) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@ResponseText", string.IsNullOrEmpty(ResponseText) ? DBNull.Value : (object)ResponseText) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@ProcessDate", ProcessDate) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@IsUpdate", IsUpdate) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@ReferenceTableId", ReferenceTableId) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@ReferenceTableName", string.IsNullOrEmpty(ReferenceTableName) ? DBNull.Value : (object)ReferenceTableName) { Direction = ParameterDirection.Input });
                // Email works differently from the other text fields. When it is null or empty,
                // the @Email parameter is left out completely instead of being sent as NULL.
                if (!string.IsNullOrEmpty(Email))
                {
                    _lstParams.Add(new SqlParameter("@Email", Email) { Direction = ParameterDirection.Input });
                }
                                
            }
            return _lstParams;
        }

        /// <summary>
        /// Each column is unboxed with a direct cast, so the types must match: int ids, tinyint
        /// status and source, bit IsUpdate, datetime ProcessDate. NULLs become 0, empty string,
        /// DateTime.MinValue or false. The result set must include an Email column.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, RecipientPermissionHistory instance)
        {
            instance.PermissionId = _reader["PermissionId"] == DBNull.Value ? 0 : (System.Int32)_reader["PermissionId"];
            instance.IdenticalId = _reader["IdenticalId"] == DBNull.Value ? 0 : (System.Int32)_reader["IdenticalId"];
            instance.UserId = _reader["UserId"] == DBNull.Value ? 0 : (System.Int32)_reader["UserId"];
            instance.MobileNumber = _reader["MobileNumber"] == DBNull.Value ? string.Empty : (System.String)_reader["MobileNumber"];
            instance.permissionStatus = _reader["PermissionStatus"] == DBNull.Value ? (byte)0 : (byte)_reader["PermissionStatus"];
            instance.permissionSource = _reader["PermissionSource"] == DBNull.Value ? (byte)0 : (byte)_reader["PermissionSource"];
            instance.Description = _reader["Description"] == DBNull.Value ? string.Empty : (System.String)_reader["Description"];
            instance.ResponseText = _reader["ResponseText"] == DBNull.Value ? string.Empty : (System.String)_reader["ResponseText"];
            instance.ProcessDate = _reader["ProcessDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["ProcessDate"];
            instance.IsUpdate = _reader["IsUpdate"] != DBNull.Value && (bool)_reader["IsUpdate"];
            instance.ReferenceTableId = _reader["ReferenceTableId"] == DBNull.Value ? 0 : (System.Int32)_reader["ReferenceTableId"];
            instance.ReferenceTableName = _reader["ReferenceTableName"] == DBNull.Value ? string.Empty : (System.String)_reader["ReferenceTableName"];
            instance.Email = _reader["Email"] == DBNull.Value ? string.Empty : (System.String)_reader["Email"];
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }
        public int Create()
        {
            List<SqlParameter> _parameters = AddParameters(DalAddParameters.OnlyKeys);

            int affected = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("RecipientPermissionHistory_Create", CommandType.StoredProcedure, _parameters.ToArray());
            PermissionId = (int)_parameters[0].Value;
            return affected;
        }
        /// <summary>
        /// Sends the same parameter list as Create but calls RecipientPermissionHistory_Create_v2.
        /// Any difference in behaviour lies in that procedure.
        /// </summary>
        public int Create_v2()
        {
            List<SqlParameter> _parameters = AddParameters(DalAddParameters.OnlyKeys);

            int affected = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("RecipientPermissionHistory_Create_v2", CommandType.StoredProcedure, _parameters.ToArray());
            PermissionId = (int)_parameters[0].Value;
            return affected;
        }
        /// <summary>
        /// Sets PermissionId first, because Read's PK parameter list is built from that field.
        /// </summary>
        public void Read(int permissionId)
        {
            PermissionId = permissionId;
            Read();
        }
        public void Read()
        {
            List<SqlParameter> _parameters = AddParameters(DalAddParameters.PK);

            // Maps only the first row. With no row, the instance keeps its earlier values,
            // including the requested PermissionId.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("RecipientPermissionHistory_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _parameters.ToArray()
                , (_reader) => { if (_reader.Read()) { ReadParametersFromReader(_reader); } });
        }
        /// <summary>
        /// Builds a new item for each row. An empty result gives an empty list, never null.
        /// </summary>
        public static List<RecipientPermissionHistory> GetListByIdenticalId(int identicalId, int userId)
        {
            List<RecipientPermissionHistory> _lst = new List<RecipientPermissionHistory>();
            List<SqlParameter> _parameters = new List<SqlParameter>();
            _parameters.Add(new SqlParameter("@IdenticalId", identicalId));
            _parameters.Add(new SqlParameter("@UserId", userId));
            MainSystem.Context.Databases.AddressBook.ExecuteReader("RecipientPermissionHistory_GetListByIdenticalId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _parameters.ToArray()
                            , (_reader) =>
                            {
                                while (_reader.Read())
                                {
                                    RecipientPermissionHistory item = new RecipientPermissionHistory();
                                    ReadParametersFromReader(_reader, item);
                                    _lst.Add(item);
                                }
                            });

            return _lst;
        }
        /// <summary>
        /// Each row overwrites the same instance, so the last row wins. No rows leaves a default
        /// instance with PermissionId 0 and enum values from byte 0.
        /// </summary>
        public static RecipientPermissionHistory GetLastPermissionActivity(int listRecipientId)
        {
            RecipientPermissionHistory item = new RecipientPermissionHistory();
            List<SqlParameter> _parameters = new List<SqlParameter>();
            _parameters.Add(new SqlParameter("@ListRecipientId", listRecipientId));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetLastPermissionActivity", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _parameters.ToArray()
                            , (_reader) => { while (_reader.Read()) { ReadParametersFromReader(_reader, item); } });
            return item;
        }
        public static DataTable GetListByUserId(int userId, int pageIndex, int pageSize, out int TotalCount)
        {
            int _totalCount = 0;
            SqlParameter _totalCountParam = new SqlParameter("@TotalCount", _totalCount);
            _totalCountParam.Direction = ParameterDirection.Output;
            DataTable _dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTable("RecipientPermissionHistory_GetPermissionHistoryByUserId", CommandType.StoredProcedure
            , new SqlParameter("@UserId", userId),
              new SqlParameter("@PageIndex", pageIndex),
              new SqlParameter("@PageSize", pageSize),
              _totalCountParam
            );

            _totalCount = _totalCountParam.Value == DBNull.Value ? 0 : (int)_totalCountParam.Value;

            TotalCount = _totalCount;
            return _dt;
        }
        /// <summary>
        /// Passes userId and the date bounds straight to the procedure and returns its report
        /// table.
        /// </summary>
        public static DataTable GetStatisticsReport_ByUserId(int userId, DateTime from, DateTime to)
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable("RecipientPermissionHistory_GetStatisticsReport_ByUserId", CommandType.StoredProcedure
                 , new SqlParameter("@UserId", userId), new SqlParameter("@DateFrom", from), new SqlParameter("@DateTo", to));
        }
        /// <summary>
        /// Returns the procedure's rows as a DataTable without mapping them to objects.
        /// </summary>
        public static DataTable GetLastOptOutActivityListByUserId(int userId)
        {
            List<RecipientPermissionHistory> _lst = new List<RecipientPermissionHistory>();

            SqlParameter[] _parameters = new SqlParameter[] {
                new SqlParameter("@UserId", userId)
            };
            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable("RecipientPermissionHistory_GetLastOptOutActivityListByUserId",CommandType.StoredProcedure,_parameters.ToArray());
        }


    }
}
