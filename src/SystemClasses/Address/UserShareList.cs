/*
 * Stores and removes list-sharing links between an owner user and a shared user in the AddressBook
 * database. AddParameters builds parameters for the owner–shared key pair, plus date and level
 * when all fields are needed. Create stamps the current time before inserting, Delete removes one
 * pair, and DeleteUserAllSharing removes every link for an owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using CMFNET.CommonLibrary.Data;

namespace SMSCenter.SystemClasses.Address
{
    [Serializable]
    public class UserShareList
    {
        public int OwnerUserId { get; set; }
        public int SharedUserId { get; set; }
        public DateTime ShareDate { get; set; }
        public ESharingLevel SharingLevel { get; set; }

        /// <summary>
        /// AllKeys gives both ids, the date and the level. PK gives only the two ids. OnlyKeys and
        /// any other value give an empty list.
        /// </summary>
        public List<SqlParameter> AddParameters(DalAddParameters addParam)
        {
            List<SqlParameter> _lstParams = new List<SqlParameter>();

            if (addParam == DalAddParameters.AllKeys || addParam == DalAddParameters.PK)
            {
                _lstParams.Add(new SqlParameter("@OwnerUserId", OwnerUserId) { Direction = ParameterDirection.Input });
                _lstParams.Add(new SqlParameter("@SharedUserId", SharedUserId) { Direction = ParameterDirection.Input });
            }
            if (addParam == DalAddParameters.AllKeys)
            {
                // DateTime.MinValue means no date and is sent as SQL NULL.
                _lstParams.Add(new SqlParameter("@ShareDate", ShareDate == DateTime.MinValue ? DBNull.Value : (object)ShareDate) { Direction = ParameterDirection.Input });
                // The level is sent as a byte, so its values must fit in 0–255.
                _lstParams.Add(new SqlParameter("@SharingLevel", (byte)SharingLevel) { Direction = ParameterDirection.Input });
            }
            return _lstParams;
        }

        public int Create()
        {
            // Stamped before building the parameters, so Create always sends the local current
            // time and never NULL.
            ShareDate = DateTime.Now;
            List<SqlParameter> _parameters = AddParameters(DalAddParameters.AllKeys);
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("UserShareList_Create", CommandType.StoredProcedure, _parameters.ToArray());
        }
        /// <summary>
        /// Deletes the one link identified by the OwnerUserId and SharedUserId pair.
        /// </summary>
        public int Delete()
        {
            List<SqlParameter> _parameters = AddParameters(DalAddParameters.PK);
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("UserShareList_Delete", CommandType.StoredProcedure, _parameters.ToArray());
        }
        /// <summary>
        /// Removes all links owned by ownerUserId and returns the count from ExecuteNonQuery.
        /// </summary>
        public static int DeleteUserAllSharing(int ownerUserId)
        {
            List<SqlParameter> _parameters = new List<SqlParameter>();
            _parameters.Add(new SqlParameter("@OwnerUserId", ownerUserId) { Direction = ParameterDirection.Input });
            return MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("UserShareList_DeleteUserAllSharing", CommandType.StoredProcedure, _parameters.ToArray());
        }
    }
}
