/*
 * Loads pending call-center channel changes for list recipients from the AddressBook database and
 * marks them as pushed. GetPushQueue runs a stored procedure with no parameters and builds one
 * instance per returned row through the private static reader. SetPushed sets ChangeIsPushed on
 * the call-center queue rows of one recipient. The permission source and KVKK status are kept as
 * bytes and converted to their enums on each get.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using CMFNET.CommonLibrary.Data;
using MainSystem;

namespace SMSCenter.SystemClasses.Address
{
    // <summary>
    //   DataBase : AddressBook
    // </summary>
    [System.SerializableAttribute]
    public class RecipientCallcenterChannelChanges
    {
        /// <summary>
        /// Raw byte behind PermissionSource; the reader writes it directly, bypassing the enum
        /// setter.
        /// </summary>
        private byte permissionSource;

        public int ListId { get; set; }

        public int ListRecipientId { get; set; }

        public int UserId { get; set; }

        public string MobilePhone { get; set; }

        public string FixedMobilePhone { get; set; }

        public string Email { get; set; }

        private byte kVKKPermissionStatus { get; set; }

        public EKVKKPermissionStatus KVKKPermissionStatus
        {
            // Parses the byte's decimal text, so byte 0 gives the member with value 0. Enum.Parse
            // does not check that the value is declared.
            get { return (EKVKKPermissionStatus)Enum.Parse(typeof(EKVKKPermissionStatus), kVKKPermissionStatus.ToString()); }
            set { kVKKPermissionStatus = (byte)value; }
        }

        public bool IsActiveSms { get; set; }

        public bool IsActiveMail { get; set; }

        public bool IsActiveCallCenter { get; set; }

        public EPermissionSource PermissionSource
        {
            get 
            {
                // The same text round trip as above, so any stored byte produces an
                // EPermissionSource value.
                return (EPermissionSource)Enum.Parse(typeof(EPermissionSource), permissionSource.ToString()); 
            }
            set 
            {
                permissionSource = (byte)value;
            }
        }

        public DateTime ProcessDate { get; set; }

        /// <summary>
        /// Every row becomes an instance in reader order. An empty queue returns an empty list,
        /// never null.
        /// </summary>
        public static List<RecipientCallcenterChannelChanges> GetPushQueue()
        {
            List<RecipientCallcenterChannelChanges> _recipient = new List<RecipientCallcenterChannelChanges>();
            MainSystem.Context.Databases.AddressBook.ExecuteReader("RecipientCallcenterChannelChange_GetPushQueue", CommandType.StoredProcedure, CommandBehavior.CloseConnection, null, delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    RecipientCallcenterChannelChanges _recipientChannel = new RecipientCallcenterChannelChanges();
                    ReadParametersFromReader(_reader, _recipientChannel);
                    _recipient.Add(_recipientChannel);
                }
            });

            return _recipient;
        }

        /// <summary>
        /// Only the seven listed columns are read. The other properties keep their defaults, for
        /// example IsActiveSms false, FixedMobilePhone and Email null, and the KVKK byte 0.
        /// </summary>
        private static void ReadParametersFromReader(SqlDataReader _reader, RecipientCallcenterChannelChanges instance)
        {
            instance.ListRecipientId = (_reader["ListRecipientId"] == DBNull.Value ? 0 : (int)_reader["ListRecipientId"]);
            instance.UserId = (_reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"]);
            instance.MobilePhone = (_reader["MobilePhone"] == DBNull.Value ? "" : (string)_reader["MobilePhone"]);
            // The direct bool cast requires a bit column; null becomes false.
            instance.IsActiveCallCenter = (_reader["IsActiveCallCenter"] == DBNull.Value ? false : (bool)_reader["IsActiveCallCenter"]);
            instance.ListId = (_reader["ListId"] == DBNull.Value ? 0 : (int)_reader["ListId"]);
            // The direct byte cast requires a tinyint column; null becomes 0.
            instance.permissionSource = (_reader["PermissionSource"] == DBNull.Value ? (byte)0 : (byte)_reader["PermissionSource"]);
            instance.ProcessDate = (_reader["ProcessDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["ProcessDate"]);
        }
        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            RecipientCallcenterChannelChanges.ReadParametersFromReader(_reader, this);
        }

        /// <summary>
        /// The rows are picked by the listRecipientId argument, not by this instance's
        /// ListRecipientId, while the date bound comes from this instance. When ProcessDate is
        /// still DateTime.MinValue it is sent as null, the IS NULL branch holds, and every queued
        /// row of that recipient is marked.
        /// </summary>
        public void SetPushed(int listRecipientId)
        {
            // Marks the queued rows for the recipient as pushed, up to the process date of this
            // entry when it has one; rows queued later stay pending.
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("UPDATE AddressListRecipient_CallCenterChannelChangesForPush SET ChangeIsPushed = 1 WHERE ListRecipientId = @ListRecipientId AND (@ProcessDate IS NULL OR ProcessDate <= @ProcessDate)",
                CommandType.Text, new SqlParameter("@ListRecipientId", listRecipientId), new SqlParameter("@ProcessDate", ProcessDate == DateTime.MinValue ? DBNull.Value : (object)ProcessDate));
        }
    }//end of class
}
