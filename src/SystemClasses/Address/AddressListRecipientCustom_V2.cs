/*
 * Carries one list recipient with user, list, contact, permission and channel data, filled column
 * by column from an SqlDataReader row that the caller has already advanced with Read. Nulls become
 * 0, empty strings, DateTime.MinValue or a fixed enum member, so consumers can read every property
 * without null checks.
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
    public class AddressListRecipientCustom_V2
    {

        public int UserId { get; set; }

        public int ListRecipientId { get; set; }

        public int ListId { get; set; }

        public string MobilePhone { get; set; }

        public string Email { get; set; }

        public EPermissionStatus PermissionStatus { get; set; }

        public EPermissionSource PermissionSource { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime UpdateDate { get; set; }

        public SEActiveStatus IsActiveSms { get; set; }

        public SEActiveStatus IsActiveMail { get; set; }

        public SEActiveStatus IsActiveCallCenter { get; set; }

        public string CustomerId { get; set; }

        public static void ReadParametersFromReader(SqlDataReader _reader, AddressListRecipientCustom_V2 instance)
        {
            // A missing column makes the indexer throw. A column of another SQL type makes the
            // direct int, string or DateTime cast throw instead of using the default.
            instance.UserId = (_reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"]);
            instance.ListRecipientId = (_reader["ListRecipientId"] == DBNull.Value ? 0 : (int)_reader["ListRecipientId"]);
            instance.ListId = (_reader["ListId"] == DBNull.Value ? 0 : (int)_reader["ListId"]);
            instance.MobilePhone = (_reader["MobilePhone"] == DBNull.Value ? "" : (string)_reader["MobilePhone"]);
            instance.Email = (_reader["Email"] == DBNull.Value ? "" : (string)_reader["Email"]);
            instance.CreateDate = (_reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["CreateDate"]);
            // UpdateDate is filled from the ProcessDate column; no column named UpdateDate is
            // read.
            instance.UpdateDate = (_reader["ProcessDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["ProcessDate"]);
            instance.IsActiveSms = (SEActiveStatus)(_reader["IsActiveSms"] == DBNull.Value ? 0 : Convert.ToInt32(_reader["IsActiveSms"]));
            instance.IsActiveMail = (SEActiveStatus)(_reader["IsActiveMail"] == DBNull.Value ? 0 : Convert.ToInt32(_reader["IsActiveMail"]));
            instance.IsActiveCallCenter = (SEActiveStatus)(_reader["IsActiveCallCenter"] == DBNull.Value ? 0 : Convert.ToInt32(_reader["IsActiveCallCenter"]));
            // A null status becomes Unknown. Otherwise the stored value's text is parsed, so a
            // numeric 1 yields the member whose value is 1, whether or not that member is
            // declared.
            instance.PermissionStatus = (_reader["PermissionStatus"] == DBNull.Value ? EPermissionStatus.Unknown : (EPermissionStatus)Enum.Parse(typeof(EPermissionStatus), _reader["PermissionStatus"].ToString()));
            // A null source defaults to MANUAL, unlike the status, which defaults to Unknown.
            instance.PermissionSource = (_reader["PermissionSource"] == DBNull.Value ? EPermissionSource.MANUAL : (EPermissionSource)Enum.Parse(typeof(EPermissionSource), _reader["PermissionSource"].ToString()));
            // CustomerId is cast straight to string, so the column must be a character type.
            instance.CustomerId = (_reader["CustomerId"] == DBNull.Value ? "" : (string)_reader["CustomerId"]);
        }

    }//end of class

}
