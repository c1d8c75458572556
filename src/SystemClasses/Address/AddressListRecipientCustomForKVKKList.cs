/*
 * Holds one recipient row with contact fields, three channel flags and a KVKK permission record,
 * and fills it from an SqlDataReader already positioned on a row. Each column is read by name, and
 * a database null is replaced by a fixed default, so strings are never null and missing dates
 * become DateTime.MinValue. The caller owns the reader and must call Read before handing it in;
 * this code neither advances nor closes it.
 */
using System;
using CMFNET.CommonLibrary.Data;
using System.Data.SqlClient;
namespace SMSCenter.SystemClasses.Address
{
    // <summary>
    //   DataBase : AddressBook
    // </summary>
    [System.SerializableAttribute]
    public class AddressListRecipientCustomForKVKKList
    {

        public int ListRecipientId { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public string FixedMobilePhone { get; set; }

        public string Email { get; set; }

        public SEActiveStatus IsActiveSms { get; set; }

        public SEActiveStatus IsActiveMail { get; set; }

        public SEActiveStatus IsActiveCallCenter { get; set; }

        public EKVKKPermissionStatus KVKKPermissionStatus { get; set; }

        public EKVKKPermissionSource KVKKPermissionSource { get; set; }

        public string KVKKPermissionDescription { get; set; }

        public DateTime KVKKProcessDate { get; set; }

        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Every column named here must exist in the result set, or the indexer throws. A column
        /// whose SQL type differs from the cast throws InvalidCastException instead of falling back
        /// to the default.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, AddressListRecipientCustomForKVKKList instance)
        {
            instance.ListRecipientId = (_reader["ListRecipientId"] == DBNull.Value ? 0 : (int)_reader["ListRecipientId"]);
            instance.FixedMobilePhone = (_reader["FixedMobilePhone"] == DBNull.Value ? "" : (string)_reader["FixedMobilePhone"]);
            instance.Name = (_reader["Name"] == DBNull.Value ? "" : (string)_reader["Name"]);
            instance.Surname = (_reader["Surname"] == DBNull.Value ? "" : (string)_reader["Surname"]);
            instance.Email = (_reader["Email"] == DBNull.Value ? "" : (string)_reader["Email"]);
            instance.CreateDate = (_reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["CreateDate"]);
            // Channel flags go through Convert.ToInt32, so either a bit or a small integer column
            // works: a bit true becomes 1 and is cast to the SEActiveStatus value 1, while null
            // gives 0.
            instance.IsActiveSms = (SEActiveStatus)(_reader["IsActiveSms"] == DBNull.Value ? 0 : Convert.ToInt32(_reader["IsActiveSms"]));
            instance.IsActiveMail = (SEActiveStatus)(_reader["IsActiveMail"] == DBNull.Value ? 0 : Convert.ToInt32(_reader["IsActiveMail"]));
            instance.IsActiveCallCenter = (SEActiveStatus)(_reader["IsActiveCallCenter"] == DBNull.Value ? 0 : Convert.ToInt32(_reader["IsActiveCallCenter"]));
            // Enum.Parse on the column's text accepts numeric strings, so a stored 3 becomes enum
            // value 3 even when no member has that value. Only null maps to Unknown.
            instance.KVKKPermissionStatus = (_reader["KVKKPermissionStatus"] == DBNull.Value ? EKVKKPermissionStatus.Unknown : (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), _reader["KVKKPermissionStatus"].ToString()));
            instance.KVKKPermissionSource = (_reader["KVKKPermissionSource"] == DBNull.Value ? EKVKKPermissionSource.NONE : (EKVKKPermissionSource)Enum.Parse(typeof(EKVKKPermissionSource), _reader["KVKKPermissionSource"].ToString()));
            // The description and process date come from the plain Description and ProcessDate
            // columns, not from KVKK-prefixed names.
            instance.KVKKPermissionDescription = (_reader["Description"] == DBNull.Value ? "" : (string)_reader["Description"]);
            instance.KVKKProcessDate = (_reader["ProcessDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["ProcessDate"]);
        }

    }//end of class

}
