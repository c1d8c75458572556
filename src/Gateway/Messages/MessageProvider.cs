using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Newtonsoft.Json;
using SMSCenter.DatabaseBlock;
using SMSCenter.Gateway.Incoming;
using SMSCenter.Gateway.Gateways.Internals.SmppClient;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.MessageTypes;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Gateway.Messages
{
    /// <summary>
    /// The store of messages, their recipients and statuses (stored procedures in db/30_messages.sql).
    /// A recipient is stored as one row per text part (OrderId runs over the whole message); the parts of one
    /// address share a PackId. Dates are UTC; DateTime.MinValue is stored as NULL. Status rows go to the
    /// database as JSON, in which absent (default) fields keep the stored value.
    /// </summary>
    public class MessageProvider : Service
    {
        private static readonly JsonSerializerSettings json = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore, DateFormatString = "yyyy-MM-dd HH:mm:ss"
        };

        public MessageProvider() : base("Messages", "") { }

        private static Database Db { get { return MainSystem.Context.Databases.System; } }
        private static SqlParameter Parameter(string name, object value) { return new SqlParameter("@" + name, value ?? DBNull.Value); }
        private static object DateOrNull(DateTime date) { return date == DateTime.MinValue ? null : (object)date; }
        private static DateTime Date(object value) { return value is DateTime ? (DateTime)value : DateTime.MinValue; }
        private static int ToInt(object value) { return Convert.ToInt32(value); }
        private static void Exec(string proc, params SqlParameter[] ps) { Db.ExecuteNonQuery(proc, CommandType.StoredProcedure, ps); }
        private static DataTable Table(string proc, params SqlParameter[] ps) { return Db.ExecuteDataTable(proc, CommandType.StoredProcedure, ps); }

        /// <summary>Recipients left in WaitSending by a crash go back to Wait (and 201 back to 200).</summary>
        protected override void start()
        {
            base.start();
            try { Exec("Recipient_RollbackOnStart"); }
            catch (Exception ex) { Log.Error("EX messages: could not roll back recipients being sent.", ex); }
        }

        /// <summary>
        /// Inserts the message and one Wait row per part of each recipient (own text, else the message text,
        /// split by the message type). An Active message is live at once; a Draft waits for PublishDraftMessage*.
        /// </summary>
        public int SaveMessage(Message message)
        {
            IMessageType type = message.MessageType;
            if (type == null) throw new ArgumentException("Unknown message type '" + message.MessageTypeKey + "'.");
            // A message without an expiry gets the default one: its send date plus MessageDefaultExpireMinute.
            if (message.ExpireDate == DateTime.MinValue)
                message.ExpireDate = message.SendDate.AddMinutes(MainSystem.Context.Gateway.Variables.MessageDefaultExpireMinute);
            var rows = new List<object>();
            for (int i = 0; i < message.Recipients.Count; i++)
            {
                Recipient r = message.Recipients[i];
                string[] parts = type.GetMessageParts(r.Text ?? message.Text ?? "");
                if (parts == null || parts.Length == 0) parts = new[] { "" };
                for (int p = 0; p < parts.Length; p++)
                    rows.Add(new { OrderId = rows.Count + 1, PackId = i + 1, PartId = p + 1, PartCount = parts.Length, r.Address, r.FixedAddress, r.FriendlyName, r.Text, PartText = parts[p] });
            }
            message.MessageId = ToInt(Db.ExecuteScalar("Message_Save", CommandType.StoredProcedure,
                Parameter("UserId", message.UserId), Parameter("MessageTypeId", type.Id), Parameter("MessageTypeKey", type.Key), Parameter("FromName", message.FromName),
                Parameter("Subject", message.Subject), Parameter("Text", message.Text), Parameter("SendDate", DateOrNull(message.SendDate)), Parameter("ExpireDate", DateOrNull(message.ExpireDate)),
                Parameter("CreateDate", DateOrNull(message.CreateDate)), Parameter("Header", HeaderJson(message.Header)), Parameter("IsPersonalized", message.IsPersonalized),
                Parameter("IsNotification", message.IsNotification), Parameter("IsCommercial", message.IsCommercial), Parameter("BrandCode", message.BrandCode),
                Parameter("RecipientType", message.RecipientType), Parameter("IsPriceless", message.IsPriceless), Parameter("IsAutomated", message.IsAutomated),
                Parameter("MessageCategory", (byte)message.MessageCategory), Parameter("Priority", (byte)message.Priority), Parameter("UtilName", message.UtilName),
                Parameter("Recipients", JsonConvert.SerializeObject(rows, json))));
            return message.MessageId;
        }

        private static string HeaderJson(MessageHeader header)
        {
            return JsonConvert.SerializeObject(header.AllKeys.ToDictionary(k => k, k => header[k]));
        }

        public void PublishDraftMessage(Message message, DbJobCommander.DBJob job)
        {
            UpdateMessageCategory(message.MessageId, MessageCategory.Active);
            message.MessageCategory = MessageCategory.Active;
        }

        public void PublishDraftMessageUser(int messageId, DbJobCommander.DBJob job) { UpdateMessageCategory(messageId, MessageCategory.Active); }
        public void PublishDraftMessageUserEmail(int messageId, DbJobCommander.DBJob job) { UpdateMessageCategory(messageId, MessageCategory.Active); }

        /// <summary>
        /// For the driver: up to count Active messages whose SendDate has come, most urgent first, each with its
        /// gateway, Sendings (recipients in Wait) and Expired (1 once ExpireDate has passed). A message without a
        /// gateway is routed here by its first recipient; with no valid gateway its recipients get NoGateway, it is
        /// archived and left out. A message being sent is returned again while it has recipients in Wait.
        /// </summary>
        public List<ActiveJob> GetActiveJobs(int count)
        {
            var jobs = new List<ActiveJob>();
            foreach (DataRow row in Table("Message_GetActiveJobs", Parameter("Count", count)).Rows)
            {
                var job = new ActiveJob
                {
                    MessageId = ToInt(row["MessageId"]), GatewayName = row["GatewayName"] as string, Priority = (MessagePriority)Convert.ToByte(row["Priority"]),
                    Sendings = ToInt(row["Sendings"]), Expired = ToInt(row["Expired"])
                };
                if (string.IsNullOrEmpty(job.GatewayName))
                {
                    try { job.GatewayName = FindGateway(ToInt(row["UserId"]), (string)row["MessageTypeKey"], row["Address"] as string, job.Priority); }
                    catch (Exception ex)
                    {
                        Log.Warn(string.Format("EX messages: routing of message {0} failed.", job.MessageId), ex);
                        continue;
                    }
                    Exec("Message_SetGateway", Parameter("MessageId", job.MessageId), Parameter("GatewayName", job.GatewayName), Parameter("PackId", null));
                    if (job.GatewayName == null) continue;
                }
                jobs.Add(job);
            }
            return jobs;
        }

        private static string FindGateway(int userId, string typeKey, string address, MessagePriority priority)
        {
            var gateway = MainSystem.Context.Gateway;
            string group = typeKey == "email" ? "" : MainSystem.Context.Users.GetUser(userId).Settings.ConfigRouteGatewayGroup ?? "";
            string path = gateway.Router.FindRoutePath(address ?? "", gateway.MessageTypes.GetMessageTypeByKey(typeKey));
            IList<string> valid = gateway.Router.FindValidGateways(path, group, typeKey, priority);
            return valid.Count > 0 ? valid[0] : null;
        }

        public Message GetMessage(int messageId)
        {
            DataTable table = Table("Message_Get", Parameter("MessageId", messageId));
            if (table.Rows.Count == 0) throw new SystemClasses.ItemNotFoundException(typeof(Message), messageId.ToString());
            DataRow r = table.Rows[0];
            var message = new Message(ToInt(r["UserId"]), (string)r["MessageTypeKey"])
            {
                MessageId = messageId, FromName = r["FromName"] as string, Subject = r["Subject"] as string, Text = r["Text"] as string,
                SendDate = Date(r["SendDate"]), ExpireDate = Date(r["ExpireDate"]), CreateDate = Date(r["CreateDate"]),
                IsPersonalized = Convert.ToBoolean(r["IsPersonalized"]), IsNotification = r["IsNotification"] as string,
                IsCommercial = r["IsCommercial"] as string, BrandCode = r["BrandCode"] as string, RecipientType = r["RecipientType"] as string,
                IsPriceless = Convert.ToBoolean(r["IsPriceless"]), IsAutomated = Convert.ToBoolean(r["IsAutomated"]),
                MessageCategory = (MessageCategory)Convert.ToByte(r["MessageCategory"]), Priority = (MessagePriority)Convert.ToByte(r["Priority"]),
                UtilName = r["UtilName"] as string
            };
            string header = r["Header"] as string;
            if (!string.IsNullOrEmpty(header))
                foreach (var item in JsonConvert.DeserializeObject<Dictionary<string, string>>(header)) message.Header[item.Key] = item.Value;
            return message;
        }

        public int GetMessageUserId(int messageId) { return ToInt(Table("Message_Get", Parameter("MessageId", messageId)).Rows[0]["UserId"]); }

        /// <summary>
        /// Takes up to messagePerJob recipients of the message in fromStatus (rounded up to whole addresses),
        /// moves them to toStatus and the job's gateway, and returns them in packets of messagePerPacket.
        /// </summary>
        public ICollection<ICollection<Recipient>> GetRecipients(ActiveJob job, Message message, int fromStatus, int toStatus, int messagePerPacket, int messagePerJob)
        {
            return Packets(Table("Recipient_Take", Parameter("MessageId", message.MessageId), Parameter("GatewayName", job == null ? null : job.GatewayName),
                Parameter("FromStatus", fromStatus), Parameter("ToStatus", toStatus), Parameter("Count", messagePerJob)), message, messagePerPacket);
        }

        /// <summary>
        /// Takes up to reportPerJob recipients of the gateway in one of fromStatuses whose report is due (of the
        /// given message types, with a remote id), moves them to toStatus; the next due time is 10 minutes on.
        /// </summary>
        public ICollection<ICollection<Recipient>> GetRecipientsForReporting(string gatewayName, int[] fromStatuses, int toStatus, int reportPerPacket, int reportPerJob, List<int> messageTypeIds)
        {
            return Packets(TakeForReport(gatewayName, string.Join(",", fromStatuses), toStatus, string.Join(",", messageTypeIds), reportPerJob, false), null, reportPerPacket);
        }

        private static DataTable TakeForReport(string gatewayName, string statuses, int toStatus, string messageTypeIds, int count, bool grouped)
        {
            return Table("Recipient_TakeForReport", Parameter("GatewayName", gatewayName), Parameter("Statuses", statuses), Parameter("ToStatus", toStatus),
                Parameter("MessageTypeIds", messageTypeIds), Parameter("Count", count), Parameter("Grouped", grouped));
        }

        /// <summary>A new packet starts once one is full, never inside the parts of one address.</summary>
        private static ICollection<ICollection<Recipient>> Packets(DataTable table, Message parent, int perPacket)
        {
            var packets = new List<ICollection<Recipient>>();
            List<Recipient> packet = null;
            foreach (DataRow r in table.Rows)
            {
                var recipient = new Recipient
                {
                    MessageId = ToInt(r["MessageId"]), OrderId = ToInt(r["OrderId"]), PackId = ToInt(r["PackId"]), PartId = ToInt(r["PartId"]), PartCount = ToInt(r["PartCount"]),
                    Text = r["WholeText"] as string, PartText = r["PartText"] as string, Address = r["Address"] as string,
                    FixedAddress = r["FixedAddress"] as string, FriendlyName = r["FriendlyName"] as string, Status = (RecipientStatus)ToInt(r["StatusId"]),
                    RemoteMsgId = r["RemoteMsgId"] as string, ReportStep = Convert.ToByte(r["ReportStep"]), OutDate = Date(r["OutDate"]),
                    OutRequestDate = Date(r["OutRequestDate"]), Parent = parent
                };
                Recipient last = packet == null ? null : packet[packet.Count - 1];
                if (last == null || (packet.Count >= perPacket && (last.MessageId != recipient.MessageId || last.PackId != recipient.PackId)))
                    packets.Add(packet = new List<Recipient>());
                packet.Add(recipient);
            }
            return packets;
        }

        public void UpdateMessageAsExpired(int messageId) { Exec("Message_Expire", Parameter("MessageId", messageId)); }

        public void UpdateMessageCategory(int messageId, MessageCategory category)
        {
            Exec("Message_Update", Parameter("MessageId", messageId), Parameter("MessageCategory", (byte)category));
        }

        public void UpdateSendDate(int messageId, DateTime sendDate) { Exec("Message_Update", Parameter("MessageId", messageId), Parameter("SendDate", DateOrNull(sendDate))); }
        public void UpdateMessageHeader(Message message) { Exec("Message_Update", Parameter("MessageId", message.MessageId), Parameter("Header", HeaderJson(message.Header))); }

        /// <summary>
        /// Writes status rows (MessageStatus objects or DataTable rows); see Recipient_SetStatuses for the
        /// matching by UpdateType. fromStatus: only recipients in that status change.
        /// </summary>
        private static void SetStatuses(object rows, string gatewayName, int? fromStatus = null, string remoteMsgId = null, int? updateType = null)
        {
            Exec("Recipient_SetStatuses", Parameter("Rows", JsonConvert.SerializeObject(rows, json)), Parameter("GatewayName", gatewayName),
                Parameter("FromStatus", fromStatus), Parameter("RemoteMsgId", remoteMsgId), Parameter("UpdateType", updateType));
        }

        /// <summary>Recipients being sent (WaitSending) get the status; Wait revives an archived message.</summary>
        private static void SetSending(IEnumerable<Recipient> recipients, RecipientStatus status)
        {
            SetStatuses(recipients.Select(r => new { r.MessageId, r.OrderId, Status = (int)status }), null, (int)RecipientStatus.WaitSending);
        }

        public void RequeuProcessingMessages(int messageId, string gatewayName, ICollection<Recipient> packet) { SetSending(packet, RecipientStatus.Wait); }
        public void RequeuProcessingMessage(ActiveSSJobItem item, string gatewayName) { SetSending(item.RecpList, RecipientStatus.Wait); }
        public void SetErrorProcessingMessage(ActiveSSJobItem item, string gatewayName) { SetSending(item.RecpList, RecipientStatus.Error); }

        public void RegisterMessageStatuses(ICollection<MessageStatus> statuses) { SetStatuses(statuses, null); }
        public void InsertSingleRecipientStatus(MessageStatus status) { SetStatuses(new[] { status }, null); }
        public void InsertBulkRecipientStatus(IEnumerable<MessageStatus> statuses, string gatewayName) { SetStatuses(statuses, gatewayName); }
        public void UpdateBulkRecipientStatus(MessageStatus status) { SetStatuses(new[] { status }, null); }

        /// <summary>Recipients taken for a report (OnRemoteQuerying) go back to waiting for one (OnRemote).</summary>
        public void UpdateRecipientsAsWaitReport(IEnumerable<Recipient> recipients)
        {
            SetStatuses(recipients.Select(r => new { r.MessageId, r.OrderId, Status = (int)RecipientStatus.OnRemote }), null, (int)RecipientStatus.OnRemoteQuerying);
        }

        public void UpdateBackTelvirixMMSRecipientsToWaitReport(string gatewayName, string remoteMsgId)
        {
            SetStatuses(new[] { new { Status = (int)RecipientStatus.OnRemote } }, gatewayName, (int)RecipientStatus.OnRemoteQuerying, remoteMsgId, (int)EMessageStatusUpdateType.RemoteMessageId);
        }

        /// <summary>Rows: MessageId, OrderId, StatusId, RemoteMsgId, RemoteStatus, RequestReportDate (and others, unused).</summary>
        public void UpdateRecipientStatusWithDt(DataTable statuses, string gatewayName) { SetStatuses(statuses, gatewayName); }
        public void UpdateVodafoneRecipientStatusWithDt(DataTable statuses, string gatewayName) { SetStatuses(statuses, gatewayName); }

        /// <summary>
        /// Report rows (FixedAddress, StatusId, RemoteStatus, StatusDate) of the remote job remoteMsgId; its
        /// recipients the report leaves out go back to waiting for a report.
        /// </summary>
        public void UpdateRecipientMMSReportStatusWithDt(DataTable statuses, string remoteMsgId)
        {
            SetStatuses(statuses, null, null, remoteMsgId, (int)EMessageStatusUpdateType.RemoteMessageId_FixedAddress);
            UpdateBackTelvirixMMSRecipientsToWaitReport(null, remoteMsgId);
        }

        public void UpdateVodafoneBulkSmsReportStatusWithDt(DataTable statuses, string remoteMsgId) { UpdateRecipientMMSReportStatusWithDt(statuses, remoteMsgId); }

        /// <summary>One row per remote job due to report: MessageId, UserId, MessageType, RemoteMsgId, StatusDate, RequestReportDate.</summary>
        public DataTable GetTelvirixMMSJobIdForReporting(string gatewayName, int status1, int status2, int messageTypeId)
        {
            return TakeForReport(gatewayName, status1.ToString(), status2, messageTypeId.ToString(), int.MaxValue, true);
        }

        public DataTable GetVodafoneSmsJobIdForReporting(string gatewayName, int status1, int status2, int smsTypeId, int tcknTypeId)
        {
            return TakeForReport(gatewayName, status1.ToString(), status2, smsTypeId + "," + tcknTypeId, int.MaxValue, true);
        }

        /// <summary>The pack goes back to Wait and the rest of the message to the default gateway.</summary>
        public void UpdateMessageGatewayToDefaultAndRequeu(int messageId, string defaultGatewayName, int packId)
        {
            Exec("Message_SetGateway", Parameter("MessageId", messageId), Parameter("GatewayName", string.IsNullOrEmpty(defaultGatewayName) ? null : defaultGatewayName), Parameter("PackId", packId));
        }

        /// <summary>Parts still waiting for their submit answer on the dropped connection get UnknownAsynchOnRemote.</summary>
        public void UpdatePendingRecipientsOnTcpDisconnection(string gatewayName, int connectionId)
        {
            Exec("Recipient_TcpDisconnected", Parameter("GatewayName", gatewayName), Parameter("ConnectionId", connectionId));
        }

        public int OpenSmppConnectionLog(string gatewayName, SMPPClientInitializeType type)
        {
            return ToInt(Db.ExecuteScalar("SmppConnectionLog_Open", CommandType.StoredProcedure, Parameter("GatewayName", gatewayName), Parameter("BindType", (byte)type)));
        }

        public void CloseSmppConnectionLog(int connectionId, string reason) { Exec("SmppConnectionLog_Close", Parameter("ConnectionId", connectionId), Parameter("Reason", reason)); }

        /// <summary>submit_sm_resp: the parts sent as OnAsychRemote with that sequence on that connection.</summary>
        public void InsertRecipientAsynchSequenceReport(DateTime date, string remoteMsgId, string sequence, string statusDetail, RecipientStatus status, string gatewayName, int connectionId)
        {
            Exec("Recipient_SequenceReport", Parameter("Date", date), Parameter("RemoteMsgId", remoteMsgId), Parameter("SequenceId", sequence), Parameter("RemoteStatus", statusDetail),
                Parameter("StatusId", (int)status), Parameter("GatewayName", gatewayName), Parameter("ConnectionId", connectionId));
        }

        /// <summary>Delivery report by remote id; one that comes before its submit answer is applied when that arrives.</summary>
        public void InsertRecipientReport(int status, DateTime date, string remoteMsgId, string detail, string gatewayName, string sourceAddress)
        {
            Exec("Recipient_Report", Parameter("StatusId", status), Parameter("Date", date), Parameter("RemoteMsgId", remoteMsgId), Parameter("RemoteStatus", detail),
                Parameter("GatewayName", gatewayName), Parameter("SourceAddress", sourceAddress));
        }

        /// <summary>An sms from the system admin user to each NotifyAdminMobileNos number (';' or ',' separated).</summary>
        public void SendAdminNotifyBulkMessage(string text)
        {
            GatewayVariables variables = MainSystem.Context.Gateway.Variables;
            var message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "sms")
            {
                FromName = variables.NotifyAdminMobileOrginator, Text = text, IsPriceless = true, IsAutomated = true,
                MessageCategory = MessageCategory.Active, Priority = MessagePriority.VeryHigh, UtilName = "AdminNotify"
            };
            foreach (string number in (variables.NotifyAdminMobileNos ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                message.AddRecipient(number.Trim());
            if (message.Recipients.Count > 0) SaveMessage(message);
        }

        public void SendAdminNotify5650Response(IncomingMessageIYS message, int count) { NotifyIncoming("5650", message, count); }
        public void SendAdminNotify2313Response(IncomingMessageIYS message, int count) { NotifyIncoming("2313", message, count); }

        private void NotifyIncoming(string channel, IncomingMessageIYS message, int count)
        {
            SendAdminNotifyBulkMessage(string.Format("{0}: {1} numarasindan son 10 gunde {2} mesaj geldi. Son mesaj: {3}", channel, message.SenderAddress, count, message.Content));
        }
    }
}
