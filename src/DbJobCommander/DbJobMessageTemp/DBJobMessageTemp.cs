using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using SMSCenter.Gateway.Messages;
using SMSCenter.DatabaseBlock;
using SMSCenter.Gateway.MessageTypes;
using SMSCenter.SystemClasses.Address;

namespace SMSCenter.DbJobCommander.DbJobMessageTemp
{
    /// <summary>
    /// The staged message of a bulk job or schedule (table DBJobMessageTemp); its recipients are the
    /// DBJobRecipientTemp rows with its MessageId. Once the recipients are in and their settings
    /// applied, CreateGatewayMessage turns it into a draft message of the message store.
    /// </summary>
    public class DBJobMessageTemp
    {
        private readonly MessageHeader header = new MessageHeader();
        private string messageTypeKey;

        public DBJobMessageTemp(int userId, string messageTypeKey)
        {
            UserId = userId;
            this.messageTypeKey = messageTypeKey;
        }

        public int MessageId { get; set; }
        public int UserId { get; set; }
        public IMessageType MessageType { get { return MainSystem.Context.Gateway.MessageTypes.GetMessageTypeByKey(messageTypeKey); } }
        public string SenderHost { get; set; }
        public string UtilName { get; set; }
        public string FromName { get; set; }
        public string Text { get; set; }
        public string Subject { get; set; }
        public DateTime SendDate { get; set; }
        public DateTime ExpireDate { get; set; }
        public DateTime CreateDate { get; set; }
        public MessagePriority Priority { get; set; }
        public MessageCategory MessageCategory { get; set; }
        public bool IsPersonalized { get; set; }
        public MessageHeader Header { get { return header; } }

        private static Database Db { get { return MainSystem.Context.Databases.System; } }
        private static object ValueOrDBNull(object value) { return value ?? DBNull.Value; }
        private static object DateOrDBNull(DateTime date) { return date == DateTime.MinValue ? DBNull.Value : (object)date; }

        public int Create()
        {
            MessageId = Convert.ToInt32(Db.ExecuteScalar("DBJobMessageTemp_Create", CommandType.StoredProcedure,
                new SqlParameter("@UserId", UserId), new SqlParameter("@MessageTypeKey", messageTypeKey),
                new SqlParameter("@SenderHost", ValueOrDBNull(SenderHost)), new SqlParameter("@UtilName", ValueOrDBNull(UtilName)),
                new SqlParameter("@FromName", ValueOrDBNull(FromName)), new SqlParameter("@Text", ValueOrDBNull(Text)), new SqlParameter("@Subject", ValueOrDBNull(Subject)),
                new SqlParameter("@SendDate", DateOrDBNull(SendDate)), new SqlParameter("@ExpireDate", DateOrDBNull(ExpireDate)), new SqlParameter("@CreateDate", DateOrDBNull(CreateDate)),
                new SqlParameter("@Priority", (byte)Priority), new SqlParameter("@MessageCategory", (byte)MessageCategory),
                new SqlParameter("@IsPersonalized", IsPersonalized),
                new SqlParameter("@Header", JsonConvert.SerializeObject(header.AllKeys.ToDictionary(k => k, k => header[k])))));
            return MessageId;
        }

        public void Read()
        {
            Db.ExecuteReader("DBJobMessageTemp_Read", CommandType.StoredProcedure, CommandBehavior.Default,
                new[] { new SqlParameter("@MessageId", MessageId) }, r =>
                {
                    if (!r.Read()) return;
                    UserId = (int)r["UserId"];
                    messageTypeKey = (string)r["MessageTypeKey"];
                    SenderHost = r["SenderHost"] as string;
                    UtilName = r["UtilName"] as string;
                    FromName = r["FromName"] as string;
                    Text = r["Text"] as string;
                    Subject = r["Subject"] as string;
                    SendDate = r["SendDate"] as DateTime? ?? DateTime.MinValue;
                    ExpireDate = r["ExpireDate"] as DateTime? ?? DateTime.MinValue;
                    CreateDate = r["CreateDate"] as DateTime? ?? DateTime.MinValue;
                    Priority = (MessagePriority)(byte)r["Priority"];
                    MessageCategory = (MessageCategory)(byte)r["MessageCategory"];
                    IsPersonalized = (bool)r["IsPersonalized"];
                    var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(r["Header"] as string ?? "{}");
                    foreach (var pair in values) header[pair.Key] = pair.Value;
                });
        }

        /// <summary>Drops the staged message and its staged recipients.</summary>
        public void Delete(int jobId, int messageId)
        {
            Db.ExecuteNonQuery("DBJobMessageTemp_Delete", CommandType.StoredProcedure,
                new SqlParameter("@JobId", jobId), new SqlParameter("@MessageId", messageId));
        }

        /// <summary>The text split by the message type, padded with "" to at least nine parts.</summary>
        public static string[] GetMessageTextParts(DBJobMessageTemp messageTemp)
        {
            string[] parts = messageTemp.MessageType.GetMessageParts(messageTemp.Text ?? "") ?? new string[0];
            string[] result = Enumerable.Repeat("", Math.Max(9, parts.Length)).ToArray();
            parts.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Marks which staged recipients are sent: an address once, not empty or "0", and, for a
        /// recipient taken from an address list, one whose consent matches the job's permission filter.
        /// </summary>
        public static void UpdateRecipientSettings(int jobId, int userId, int messageId, string messageTypeKey, byte messageTypeId, MessagePriority priority,
            EPermissionStatus permissionStatus, EKVKKPermissionStatus kvkkPermissionStatus, bool discardBulkAnnoySettings, byte bulkAnnoyPeriod)
        {
            Db.ExecuteNonQueryTimeoutless("DBJobMessageTemp_UpdateRecipientSettings", CommandType.StoredProcedure, new[] {
                new SqlParameter("@JobId", jobId), new SqlParameter("@UserId", userId), new SqlParameter("@MessageId", messageId),
                new SqlParameter("@MessageTypeKey", messageTypeKey), new SqlParameter("@MessageTypeId", messageTypeId),
                new SqlParameter("@Priority", (byte)priority), new SqlParameter("@PermissionStatus", (byte)permissionStatus),
                new SqlParameter("@KVKKPermissionStatus", (byte)kvkkPermissionStatus),
                new SqlParameter("@DiscardBulkAnnoySettings", discardBulkAnnoySettings), new SqlParameter("@BulkAnnoyPeriod", bulkAnnoyPeriod) }, 0);
        }

        public static void UpdateRecipientSettings_ForEmail(int jobId, int userId, int messageId, string messageTypeKey, byte messageTypeId, MessagePriority priority,
            EPermissionStatus permissionStatus, EKVKKPermissionStatus kvkkPermissionStatus, bool discardBulkAnnoySettings, byte bulkAnnoyPeriod)
        {
            UpdateRecipientSettings(jobId, userId, messageId, messageTypeKey, messageTypeId, priority, permissionStatus, kvkkPermissionStatus, discardBulkAnnoySettings, bulkAnnoyPeriod);
        }

        /// <summary>
        /// Saves the staged message with its ready recipients as a draft of the message store (each
        /// recipient's text split by the message type there) and returns its MessageId.
        /// </summary>
        public static int CreateGatewayMessage(int messageId, int jobId)
        {
            return createGatewayMessage(messageId, null);
        }

        /// <summary>The same for an e-mail job: the draft is an "email" message.</summary>
        public static int CreateGatewayMessageEmail(int messageId, int jobId)
        {
            return createGatewayMessage(messageId, "email");
        }

        private static int createGatewayMessage(int messageId, string messageTypeKey)
        {
            DBJobMessageTemp temp = new DBJobMessageTemp(0, null) { MessageId = messageId };
            temp.Read();
            Message message = new Message(temp.UserId, messageTypeKey ?? temp.messageTypeKey)
            {
                FromName = temp.FromName, Text = temp.Text, Subject = temp.Subject, SendDate = temp.SendDate, ExpireDate = temp.ExpireDate,
                Priority = temp.Priority, MessageCategory = MessageCategory.Draft, UtilName = temp.UtilName, IsPersonalized = temp.IsPersonalized
            };
            if (temp.CreateDate != DateTime.MinValue) message.CreateDate = temp.CreateDate;
            foreach (string key in temp.Header.AllKeys) message.Header[key] = temp.Header[key];
            foreach (DataRow row in Db.ExecuteDataTable("DBJobRecipientTemp_GetReady", CommandType.StoredProcedure, new SqlParameter("@MessageId", messageId)).Rows)
            {
                string text = row["Text"] as string;
                message.AddRecipient((string)row["Address"], row["FriendlyName"] as string, text == temp.Text ? null : text, Convert.ToInt32(row["PackId"]), null);
            }
            return MainSystem.Context.Gateway.Messages.SaveMessage(message);
        }
    }
}
