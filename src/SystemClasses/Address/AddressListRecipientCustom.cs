/*
 * Holds one list recipient row together with its contact fields and permission state. It makes no
 * database calls of its own: the static ReadParametersFromReader fills it from any reader that
 * supplies the expected columns.
 */
using CMFNET.CommonLibrary;
using System;
using System.Data.SqlClient;

namespace SMSCenter.SystemClasses.Address
{
    [Serializable]
    public class AddressListRecipientCustom
    {
        public int UserId { get; set; }
        public int ListRecipientId { get; set; }
        public int ListId { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public EPermissionStatus PermissionStatus { get; set; }
        public EPermissionSource PermissionSource { get; set; }
        public EKVKKPermissionStatus? KVKKPermissionStatus { get; set; }
        public EKVKKPermissionSource? KVKKPermissionSource { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public bool IsActiveSms { get; set; }
        public bool IsActiveMail { get; set; }
        public string CustomerId { get; set; }


        /// <summary>
        /// UpdateDate is taken from the ProcessDate column. Permission values are parsed from the
        /// column's string form, which accepts either names or numbers. A NULL status becomes
        /// Unknown and a NULL source becomes MANUAL.
        /// </summary>
        public static void ReadParametersFromReader(SqlDataReader _reader, AddressListRecipientCustom instance)
        {
            instance.UserId = (_reader["UserId"] == DBNull.Value) ? 0 : (int)_reader["UserId"];
            instance.ListRecipientId = (_reader["ListRecipientId"] == DBNull.Value) ? 0 : (int)_reader["ListRecipientId"];
            instance.ListId = (_reader["ListId"] == DBNull.Value) ? 0 : (int)_reader["ListId"];
            instance.MobilePhone = (_reader["MobilePhone"] == DBNull.Value) ? "" : (string)_reader["MobilePhone"];
            instance.Email = (_reader["Email"] == DBNull.Value) ? "" : (string)_reader["Email"];
            instance.CreateDate = (_reader["CreateDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["CreateDate"];
            instance.UpdateDate = (_reader["ProcessDate"] == DBNull.Value) ? DateTime.MinValue : (DateTime)_reader["ProcessDate"];
            instance.IsActiveSms = (_reader["IsActiveSms"] != DBNull.Value && (bool)_reader["IsActiveSms"]);
            instance.IsActiveMail = (_reader["IsActiveMail"] != DBNull.Value && (bool)_reader["IsActiveMail"]);
            instance.PermissionStatus = (_reader["PermissionStatus"] == DBNull.Value) ? EPermissionStatus.Unknown : (EPermissionStatus)(Enum.Parse(typeof(EPermissionStatus), _reader["PermissionStatus"].ToString()));
            instance.PermissionSource = (_reader["PermissionSource"] == DBNull.Value) ? EPermissionSource.MANUAL : (EPermissionSource)(Enum.Parse(typeof(EPermissionSource), _reader["PermissionSource"].ToString()));

            // The KVKK fields are never read from the row; they are reset to null here and left
            // for callers to set.
            instance.KVKKPermissionStatus = null;
            instance.KVKKPermissionSource = null;

            instance.CustomerId = (_reader["CustomerId"] == DBNull.Value) ? "" : (string)_reader["CustomerId"];
        }
    }
}
