/*
 * Moves KVKK permission-history records between this object and stored procedures in the
 * AddressBook database. AddParameters turns the fields into SqlParameter lists, and
 * ReadParametersFromReader fills the fields back from a data reader row. Create and Read use both
 * of these on one instance, and Create reads the new PermissionId back from the first parameter.
 * The static queries either build items with the same reader mapping or return raw DataTables for
 * paging, statistics and opt-out lists. Status and source are stored as bytes and exposed as
 * enums.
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
    /// One history entry. The public fields map one-to-one to procedure parameters and reader
    /// columns of the same names.
    /// </summary>
    [Serializable]
    public class RecipientKVKKPermissionHistory
    {
        public int PermissionId;
        public int IdenticalId;
        public int UserId;
        public string MobileNumber;

        /// <summary>
        /// Raw status byte. It is what gets sent to and read from the database; the enum property
        /// only converts it.
        /// </summary>
        byte kVKKPermissionStatus;
        public EKVKKPermissionStatus KVKKPermissionStatus
        {
            // Enum.Parse on the numeric text gives the enum member with that number, and a byte
            // with no named member still parses to an unnamed value. For example, byte 2 gives "2"
            // and then member 2.
            get { return (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), kVKKPermissionStatus.ToString()); }
            // Only the low byte is kept, so status values must fit in 0–255.
            set { kVKKPermissionStatus = (byte)(int)value; }
        }
        byte kVKKPermissionSource;
        public EKVKKPermissionSource KVKKPermissionSource
        {
            // Converts the stored source byte the same way the status getter does.
            get { return (EKVKKPermissionSource)Enum.Parse(typeof(EKVKKPermissionSource), kVKKPermissionSource.ToString()); }
            set { kVKKPermissionSource = (byte)(int)value; }
        }
        public string Description;
        public string ResponseText;
        public DateTime ProcessDate;
        public int ReferenceTableId;
        public string ReferenceTableName;

        /// <summary>
        /// OnlyKeys gives PermissionId as InputOutput plus every data field, which is the shape
        /// Create needs. AllKeys gives the same fields with PermissionId as plain Input. PK gives
        /// PermissionId alone. Any other value gives an empty list.
        /// </summary>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> _lstParams = new List<SqlParameter>();

            // PermissionId must stay the first entry, because Create reads the generated id back
            // from index 0.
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
                _lstParams.Add(new SqlParameter("@KVKKPermissionStatus", kVKKPermissionStatus) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@KVKKPermissionSource", KVKKPermissionSource) { Direction = ParameterDirection.Input });
                // Null or empty text goes in as SQL NULL. When read back, NULL turns into an empty
                // string, so a round trip keeps the column NULL.
                _lstParams.Add(new SqlParameter("@Description", string.IsNullOrEmpty(Description) ? (object)DBNull.Value : Description) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@ResponseText", string.IsNullOrEmpty(ResponseText) ? (object)DBNull.Value : ResponseText) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@ProcessDate", ProcessDate) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@ReferenceTableId", ReferenceTableId) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@ReferenceTableName", string.IsNullOrEmpty(ReferenceTableName) ? (object)DBNull.Value : ReferenceTableName) { Direction = ParameterDirection.Input });
            }
            return _lstParams;
        }

        /// <summary>
        /// Unboxes each column with a direct cast, so the column types must match exactly: int for
        /// the ids, tinyint for the two status bytes, datetime for ProcessDate. NULL becomes 0, an
        /// empty string or DateTime.MinValue.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, RecipientKVKKPermissionHistory instance)
        {
            instance.PermissionId = _reader["PermissionId"] == DBNull.Value ? 0 : (System.Int32)_reader["PermissionId"];
            instance.IdenticalId = _reader["IdenticalId"] == DBNull.Value ? 0 : (System.Int32)_reader["IdenticalId"];
            instance.UserId = _reader["UserId"] == DBNull.Value ? 0 : (System.Int32)_reader["UserId"];
            instance.MobileNumber = _reader["MobileNumber"] == DBNull.Value ? string.Empty : (System.String)_reader["MobileNumber"];
            instance.kVKKPermissionStatus = _reader["KVKKPermissionStatus"] == DBNull.Value ? (byte)0 : (byte)_reader["KVKKPermissionStatus"];
            instance.kVKKPermissionSource = _reader["KVKKPermissionSource"] == DBNull.Value ? (byte)0 : (byte)_reader["KVKKPermissionSource"];
            instance.Description = _reader["Description"] == DBNull.Value ? string.Empty : (System.String)_reader["Description"];
            instance.ResponseText = _reader["ResponseText"] == DBNull.Value ? string.Empty : (System.String)_reader["ResponseText"];
            instance.ProcessDate = _reader["ProcessDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["ProcessDate"];
            instance.ReferenceTableId = _reader["ReferenceTableId"] == DBNull.Value ? 0 : (System.Int32)_reader["ReferenceTableId"];
            instance.ReferenceTableName = _reader["ReferenceTableName"] == DBNull.Value ? string.Empty : (System.String)_reader["ReferenceTableName"];
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            ReadParametersFromReader(_reader, this);
        }
        public int Create()
        {
            List<SqlParameter> _parameters = AddParameters(DalAddParameters.OnlyKeys);

            int affected = MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("RecipientKVKKPermissionHistory_Create", CommandType.StoredProcedure, _parameters.ToArray());
            PermissionId = (int)_parameters[0].Value;
            return affected;
        }
        /// <summary>
        /// Sets the key first because Read builds its only parameter from the PermissionId field.
        /// </summary>
        public void Read(int permissionId)
        {
            PermissionId = permissionId;
            Read();
        }
        public void Read()
        {
            List<SqlParameter> _parameters = AddParameters(DalAddParameters.PK);

            // Only the first row is read. If no row comes back, all fields keep their earlier
            // values, and PermissionId still holds the requested id.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("RecipientKVKKPermissionHistory_Read", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _parameters.ToArray()
                , (_reader) => { if (_reader.Read()) { ReadParametersFromReader(_reader); } });
        }
        /// <summary>
        /// A fresh instance is filled for each row, so with several rows the fields end up holding
        /// the last row. With no rows the caller gets a default instance with PermissionId 0.
        /// </summary>
        public static RecipientKVKKPermissionHistory GetLastKVKKPermissionActivity(int listRecipientId)
        {
            RecipientKVKKPermissionHistory item = new RecipientKVKKPermissionHistory();
            List<SqlParameter> _parameters = new List<SqlParameter>();
            _parameters.Add(new SqlParameter("@ListRecipientId", listRecipientId));

            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressListRecipient_GetLastKVKKPermissionActivity", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _parameters.ToArray()
                           , (_reader) => { while (_reader.Read()) { ReadParametersFromReader(_reader, item); } });
            return item;
        }

        /// <summary>
        /// Returns one new item per row in the order the procedure gives them. When nothing
        /// matches, the list is empty.
        /// </summary>
        public static List<RecipientKVKKPermissionHistory> GetListByIdenticalId(int identicalId, int userId)
        {
            List<RecipientKVKKPermissionHistory> _lst = new List<RecipientKVKKPermissionHistory>();
            List<SqlParameter> _parameters = new List<SqlParameter>();
            _parameters.Add(new SqlParameter("@IdenticalId", identicalId));
            _parameters.Add(new SqlParameter("@UserId", userId));
            MainSystem.Context.Databases.AddressBook.ExecuteReader("RecipientKVKKPermissionHistory_GetListByIdenticalId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _parameters.ToArray()
                            , (_reader) =>
                            {
                                while (_reader.Read())
                                {
                                    RecipientKVKKPermissionHistory item = new RecipientKVKKPermissionHistory();
                                    ReadParametersFromReader(_reader, item);
                                    _lst.Add(item);
                                }
                            });

            return _lst;
        }
        public static DataTable GetListByUserId(int userId, int pageIndex, int pageSize, out int TotalCount)
        {
            int _totalCount = 0;
            SqlParameter _totalCountParam = new SqlParameter("@TotalCount", _totalCount);
            _totalCountParam.Direction = ParameterDirection.Output;
            DataTable _dt = MainSystem.Context.Databases.AddressBook.ExecuteDataTable("RecipientKVKKPermissionHistory_GetPermissionHistoryByUserId", CommandType.StoredProcedure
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
        /// The date bounds go to the procedure unchanged; whether they are inclusive depends on the
        /// procedure.
        /// </summary>
        public static DataTable GetStatisticsReport_ByUserId(int userId, DateTime from, DateTime to)
        {
            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable("RecipientKVKKPermissionHistory_GetStatisticsReport_ByUserId", CommandType.StoredProcedure
                 , new SqlParameter("@UserId", userId), new SqlParameter("@DateFrom", from), new SqlParameter("@DateTo", to));
        }
        /// <summary>
        /// Returns the procedure's result set as is, without mapping it to objects.
        /// </summary>
        public static DataTable GetLastOptOutActivityListByUserId(int userId)
        {
            List<RecipientKVKKPermissionHistory> _lst = new List<RecipientKVKKPermissionHistory>();

            SqlParameter[] _parameters = new SqlParameter[] {
                new SqlParameter("@UserId", userId)
            };
            return MainSystem.Context.Databases.AddressBook.ExecuteDataTable("RecipientKVKKPermissionHistory_GetLastOptOutActivityListByUserId", CommandType.StoredProcedure, _parameters.ToArray());

        }
    }
}
