/*
 * Email counterpart of the channel push queue. GetPushQueue loads queued email permission changes
 * through a parameterless stored procedure, one new instance per row. SetPushed sets
 * ChangeIsPushed on the email queue rows of one recipient. Instances carry only list, recipient,
 * user, address, the mail flag, the source and the process date.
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
    public class RecipientEmailChannelChanges
    {
        /// <summary>
        /// Backing byte for PermissionSource, set straight from the column by the reader.
        /// </summary>
        private byte permissionSource;
        public int ListId { get; set; }

        public int ListRecipientId { get; set; }

        public int UserId { get; set; }

        public string Email { get; set; }

        public bool IsActiveMail { get; set; }

        public EPermissionSource PermissionSource
        {
            get 
            {
                // Converts by parsing the byte's text, so any byte value yields an enum value,
                // whether or not a member is declared for it.
                return (EPermissionSource)Enum.Parse(typeof(EPermissionSource), permissionSource.ToString()); 
            }
            set 
            {
                permissionSource = (byte)value;
            }
        }

        public DateTime ProcessDate { get; set; }

        /// <summary>
        /// Returns a new list, which is empty when nothing is queued.
        /// </summary>
        public static List<RecipientEmailChannelChanges> GetPushQueue()
        {
            List<RecipientEmailChannelChanges> _recipient = new List<RecipientEmailChannelChanges>();
            MainSystem.Context.Databases.AddressBook.ExecuteReader("RecipientEmailChannelChange_GetPushQueue", CommandType.StoredProcedure, CommandBehavior.CloseConnection, null, delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    RecipientEmailChannelChanges _recipientChannel = new RecipientEmailChannelChanges();
                    ReadParametersFromReader(_reader, _recipientChannel);
                    _recipient.Add(_recipientChannel);
                }
            });

            return _recipient;
        }

        private static void ReadParametersFromReader(SqlDataReader _reader, RecipientEmailChannelChanges instance)
        {
            // Each column must be present and of the type its cast expects, or reading the row
            // throws.
            instance.ListRecipientId = (_reader["ListRecipientId"] == DBNull.Value ? 0 : (int)_reader["ListRecipientId"]);
            instance.UserId = (_reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"]);
            instance.Email = (_reader["Email"] == DBNull.Value ? "" : (string)_reader["Email"]);
            // A null flag reads as false; a non-null value must be a SQL bit to unbox as bool.
            instance.IsActiveMail = (_reader["IsActiveMail"] == DBNull.Value ? false : (bool)_reader["IsActiveMail"]);
            instance.ListId = (_reader["ListId"] == DBNull.Value ? 0 : (int)_reader["ListId"]);
            // A null source gives byte 0; a non-null value must be tinyint for the cast.
            instance.permissionSource = (_reader["PermissionSource"] == DBNull.Value ? (byte)0 : (byte)_reader["PermissionSource"]);
            instance.ProcessDate = (_reader["ProcessDate"] == DBNull.Value ? DateTime.MinValue : (System.DateTime)_reader["ProcessDate"]);
        }
        private void ReadParametersFromReader(SqlDataReader _reader)
        {
            RecipientEmailChannelChanges.ReadParametersFromReader(_reader, this);
        }

        /// <summary>
        /// The update matches on recipient and, when this change has a process date, on rows
        /// processed no later than it, so changes queued after it stay pending.
        /// </summary>
        public void SetPushed(int listRecipientId)
        {
            // A ProcessDate still at DateTime.MinValue is sent as a database null, which makes the
            // date condition true and marks all of that recipient's rows. Rows are chosen by the
            // argument, not by this instance's ListRecipientId.
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("UPDATE AddressListRecipient_EmailChannelChangesForPush SET ChangeIsPushed = 1 WHERE ListRecipientId = @ListRecipientId AND (@ProcessDate IS NULL OR ProcessDate <= @ProcessDate)",
                CommandType.Text, new SqlParameter("@ListRecipientId", listRecipientId), new SqlParameter("@ProcessDate", ProcessDate == DateTime.MinValue ? DBNull.Value : (object)ProcessDate));
        }
    }//end of class

}
