/*
 * Loads pending SMS channel changes of list recipients from the AddressBook push queue and flags
 * them as pushed. GetPushQueue calls a parameterless stored procedure and maps each row into a
 * fresh instance through the private static reader. SetPushed then updates the SMS queue table for
 * one recipient, bounded by this instance's ProcessDate. Enum properties are stored as bytes and
 * parsed on each get.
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
    public class RecipientSmsChannelChanges
    {
        /// <summary>
        /// Byte kept for PermissionSource; the reader fills it directly.
        /// </summary>
        private byte permissionSource;
        public int ListId { get; set; }

        public int ListRecipientId { get; set; }

        public int UserId { get; set; }

        public string MobilePhone { get; set; }

        public string FixedMobilePhone { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Backing byte for KVKKPermissionStatus. The reader does not set it, so on queue rows it
        /// stays 0 unless a caller assigns the enum.
        /// </summary>
        private byte kVKKPermissionStatus { get; set; }

        public EKVKKPermissionStatus KVKKPermissionStatus
        {
            // Parses the stored byte as text, so byte 0 becomes the member with value 0.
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
                // Any byte, declared as a member or not, converts to an EPermissionSource value
                // this way.
                return (EPermissionSource)Enum.Parse(typeof(EPermissionSource), permissionSource.ToString()); 
            }
            set 
            {
                permissionSource = (byte)value;
            }
        }

        public DateTime ProcessDate { get; set; }

        public static List<RecipientSmsChannelChanges> GetPushQueue()
        {
            List<RecipientSmsChannelChanges> _recipient = new List<RecipientSmsChannelChanges>();
            // CloseConnection ties the connection to the reader's lifetime. The list stays empty
            // when no row is queued.
            MainSystem.Context.Databases.AddressBook.ExecuteReader("RecipientSmsChannelChange_GetPushQueue", CommandType.StoredProcedure, CommandBehavior.CloseConnection, null, delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    RecipientSmsChannelChanges _recipientChannel = new RecipientSmsChannelChanges();
                    ReadParametersFromReader(_reader, _recipientChannel);
                    _recipient.Add(_recipientChannel);
                }
            });

            return _recipient;
        }

        /// <summary>
        /// Reads seven columns. Email, FixedMobilePhone and the mail and call-center flags are not
        /// read and keep their defaults.
        /// </summary>
        private static void ReadParametersFromReader(SqlDataReader _reader, RecipientSmsChannelChanges instance)
        {
            instance.ListRecipientId = (_reader["ListRecipientId"] == DBNull.Value ? 0 : (int)_reader["ListRecipientId"]);
            instance.UserId = (_reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"]);
            instance.MobilePhone = (_reader["MobilePhone"] == DBNull.Value ? "" : (string)_reader["MobilePhone"]);
            // The SMS flag expects a bit column; null gives false.
            instance.IsActiveSms = (_reader["IsActiveSms"] == DBNull.Value ? false : (bool)_reader["IsActiveSms"]);
            instance.ListId = (_reader["ListId"] == DBNull.Value ? 0 : (int)_reader["ListId"]);
            // A null source leaves the byte at 0; otherwise the column must be tinyint.
            instance.permissionSource = (_reader["PermissionSource"] == DBNull.Value ? (byte)0 : (byte)_reader["PermissionSource"]);
            instance.ProcessDate = (_reader["ProcessDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["ProcessDate"]);
        }
        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            RecipientSmsChannelChanges.ReadParametersFromReader(_reader, this);
        }

        /// <summary>
        /// Rows are selected by the argument, and this instance supplies only the date bound. A
        /// ProcessDate of DateTime.MinValue is sent as null, so with no process date every row of
        /// that recipient gets ChangeIsPushed = 1.
        /// </summary>
        public void SetPushed(int listRecipientId)
        {
            // Marks the queued rows for the recipient as pushed, up to the process date of this
            // entry when it has one; rows queued later stay pending.
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("UPDATE AddressListRecipient_SMSChannelChangesForPush SET ChangeIsPushed = 1 WHERE ListRecipientId = @ListRecipientId AND (@ProcessDate IS NULL OR ProcessDate <= @ProcessDate)",
                CommandType.Text, new SqlParameter("@ListRecipientId", listRecipientId), new SqlParameter("@ProcessDate", ProcessDate == DateTime.MinValue ? DBNull.Value : (object)ProcessDate));
        }

    }//end of class

}
