/*
 * Represents one sharing of an address list from an owner user to another user at a given sharing
 * level, and persists it through stored procedures on the AddressBook database. AddParameters
 * builds the input parameters for create and delete from the current properties, while the reader
 * methods map result rows back onto instances. Create stamps ShareDate before building its
 * parameters. Delete sends only ListId, OwnerUserId and SharedUserId, so those three must be set.
 * The read methods open their reader with CloseConnection, so closing the reader also closes its
 * connection.
 */
using System;
using System.Collections.Generic;
using CMFNET.CommonLibrary.Data;
using MainSystem;
using System.Data.SqlClient;
using System.Data;
namespace SMSCenter.SystemClasses.Address
{
    // <summary>
    //   DataBase : AddressBook
    // </summary>
    [System.SerializableAttribute]
    public class AddressShareList
    {

        public int ListId { get; set; }

        public int OwnerUserId { get; set; }

        public int SharedUserId { get; set; }

        public DateTime ShareDate { get; set; }

        public ESharingLevel SharingLevel { get; set; }

        /// <summary>
        /// Both CREATE and DELETE get the three key parameters. CREATE then adds ShareDate and
        /// SharingLevel, giving five, while DELETE stops at three. Any other value returns an empty
        /// list.
        /// </summary>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> _sqlParameters = new List<SqlParameter>();
            if (addParam == DalAddParameters.CREATE || addParam == DalAddParameters.DELETE)
            {
                _sqlParameters.Add(new SqlParameter("@ListId", ListId) { Direction = ParameterDirection.Input });
                _sqlParameters.Add(new SqlParameter("@OwnerUserId", OwnerUserId) { Direction = ParameterDirection.Input });
                _sqlParameters.Add(new SqlParameter("@SharedUserId", SharedUserId) { Direction = ParameterDirection.Input });
            }
            if (addParam == DalAddParameters.CREATE)
            {
                // An unset ShareDate (DateTime.MinValue) is sent as a database null; Create never
                // sends that, because it sets the date first.
                _sqlParameters.Add(new SqlParameter("@ShareDate", ShareDate == DateTime.MinValue ? DBNull.Value : (object)ShareDate) { Direction = ParameterDirection.Input });
                // The sharing level travels as its numeric value cast to byte.
                _sqlParameters.Add(new SqlParameter("@SharingLevel", (byte)SharingLevel) { Direction = ParameterDirection.Input });
            }
            return _sqlParameters;
        }

        public static void ReadParametersFromReader(SqlDataReader _reader, AddressShareList instance)
        {
            instance.ListId = (_reader["ListId"] == DBNull.Value ? 0 : (int)_reader["ListId"]);
            instance.OwnerUserId = (_reader["OwnerUserId"] == DBNull.Value ? 0 : (int)_reader["OwnerUserId"]);
            instance.SharedUserId = (_reader["SharedUserId"] == DBNull.Value ? 0 : (int)_reader["SharedUserId"]);
            instance.ShareDate = (_reader["ShareDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["ShareDate"]);
            // The ?? operator binds tighter than ?:, so a null gives 0, and any other value is
            // unboxed as a nullable byte, which throws unless the column is tinyint. The number is
            // then turned into text and parsed, so 2 becomes the member with value 2.
            instance.SharingLevel = (ESharingLevel)Enum.Parse(typeof(ESharingLevel), ((_reader["SharingLevel"] == DBNull.Value ? 0 : (byte?)_reader["SharingLevel"] ?? 0)).ToString());
        }

        public void ReadParametersFromReader(SqlDataReader _reader)
        {
            AddressShareList.ReadParametersFromReader(_reader, this);
        }

        /// <summary>
        /// Fills this instance from the first returned row only. When no row matches, every
        /// property keeps its previous value, so a caller has to check a field to tell a miss from
        /// a hit.
        /// </summary>
        public void ReadBySharedUserId(int listId, int sharedUserId)
        {
            List<SqlParameter> _sqlParameters = new List<SqlParameter>();
            _sqlParameters.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            _sqlParameters.Add(new SqlParameter("@SharedUserId", sharedUserId) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressShareList_ReadBySharedUserId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _sqlParameters.ToArray(), delegate (SqlDataReader _reader) { if (_reader.Read()) this.ReadParametersFromReader(_reader); });
        }

        public static List<AddressShareList> ReadByOwnerUserId(int listId, int sharedUserId)
        {
            List<AddressShareList> _addressShareLists = new List<AddressShareList>();
            List<SqlParameter> _sqlParameters = new List<SqlParameter>();
            _sqlParameters.Add(new SqlParameter("@ListId", listId) { Direction = ParameterDirection.Input });
            _sqlParameters.Add(new SqlParameter("@OwnerUserID", sharedUserId) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteReader("AddressShareList_ReadByOwnerUserId", CommandType.StoredProcedure, CommandBehavior.CloseConnection, _sqlParameters.ToArray(), delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    AddressShareList _addressShareList = new AddressShareList();
                    AddressShareList.ReadParametersFromReader(_reader, _addressShareList);
                    _addressShareLists.Add(_addressShareList);
                }
            });
            return _addressShareLists;
        }

        public int Create()
        {
            // Setting the time here means the @ShareDate parameter is never null on create.
            this.ShareDate = DateTime.Now;
            List<SqlParameter> _sqlParameters = AddParameters(DalAddParameters.CREATE);
            // Returns whatever ExecuteNonQuery reports for the stored procedure.
            return (MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressShareList_Create", CommandType.StoredProcedure, _sqlParameters.ToArray()));
        }

        public int Delete()
        {
            List<SqlParameter> _sqlParameters = AddParameters(DalAddParameters.DELETE);
            return (MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressShareList_Delete", CommandType.StoredProcedure, _sqlParameters.ToArray()));
        }

        /// <summary>
        /// Removes sharing by owner id alone, independent of any instance's properties.
        /// </summary>
        public static int DeleteUserAllSharing(int ownerUserId)
        {
            List<SqlParameter> _sqlParameters = new List<SqlParameter>();
            _sqlParameters.Add(new SqlParameter("@OwnerUserId", ownerUserId) { Direction = ParameterDirection.Input });
            return (MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("AddressShareList_DeleteUserAllSharing", CommandType.StoredProcedure, _sqlParameters.ToArray()));
        }
    }//end of class

}
