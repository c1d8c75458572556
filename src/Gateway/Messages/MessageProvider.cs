using System;
using System.Collections.Generic;
using System.Data;
using SMSCenter.Gateway.Incoming;
using SMSCenter.Gateway.Gateways.Internals.SmppClient;
using SMSCenter.Gateway.Jobs;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Gateway.Messages
{
    /// <summary>
    /// The store of messages, their recipients and statuses.
    /// </summary>
    public class MessageProvider : Service
    {
        public int SaveMessage(Message message) { throw new NotImplementedException(); }
        public void PublishDraftMessage(Message message, DbJobCommander.DBJob job) { throw new NotImplementedException(); }
        public void PublishDraftMessageUser(int messageId, DbJobCommander.DBJob job) { throw new NotImplementedException(); }
        public void PublishDraftMessageUserEmail(int messageId, DbJobCommander.DBJob job) { throw new NotImplementedException(); }
        public Message GetMessage(int messageId) { throw new NotImplementedException(); }
        public int GetMessageUserId(int messageId) { throw new NotImplementedException(); }
        public ICollection<ICollection<Recipient>> GetRecipients(ActiveJob job, Message message, int fromStatus, int toStatus, int messagePerPacket, int messagePerJob) { throw new NotImplementedException(); }
        public ICollection<ICollection<Recipient>> GetRecipientsForReporting(string gatewayName, int[] fromStatuses, int toStatus, int reportPerPacket, int reportPerJob, List<int> messageTypeIds) { throw new NotImplementedException(); }
        public void UpdateMessageAsExpired(int messageId) { throw new NotImplementedException(); }
        public void UpdateMessageCategory(int messageId, MessageCategory category) { throw new NotImplementedException(); }
        public void UpdateSendDate(int messageId, DateTime sendDate) { throw new NotImplementedException(); }
        public void UpdateMessageHeader(Message message) { throw new NotImplementedException(); }
        public void RequeuProcessingMessages(int messageId, string gatewayName, ICollection<Recipient> packet) { throw new NotImplementedException(); }
        public void RequeuProcessingMessage(ActiveSSJobItem item, string gatewayName) { throw new NotImplementedException(); }
        public void SetErrorProcessingMessage(ActiveSSJobItem item, string gatewayName) { throw new NotImplementedException(); }
        public void RegisterMessageStatuses(ICollection<MessageStatus> statuses) { throw new NotImplementedException(); }
        public void InsertSingleRecipientStatus(MessageStatus status) { throw new NotImplementedException(); }
        public void InsertBulkRecipientStatus(IEnumerable<MessageStatus> statuses, string gatewayName) { throw new NotImplementedException(); }
        public void UpdateBulkRecipientStatus(MessageStatus status) { throw new NotImplementedException(); }
        public void UpdateRecipientsAsWaitReport(IEnumerable<Recipient> recipients) { throw new NotImplementedException(); }
        public void UpdateRecipientStatusWithDt(DataTable statuses, string gatewayName) { throw new NotImplementedException(); }
        public void UpdateRecipientMMSReportStatusWithDt(DataTable statuses, string remoteMsgId) { throw new NotImplementedException(); }
        public DataTable GetTelvirixMMSJobIdForReporting(string gatewayName, int status1, int status2, int messageTypeId) { throw new NotImplementedException(); }
        public void UpdateBackTelvirixMMSRecipientsToWaitReport(string gatewayName, string remoteMsgId) { throw new NotImplementedException(); }
        public void UpdateMessageGatewayToDefaultAndRequeu(int messageId, string defaultGatewayName, int packId) { throw new NotImplementedException(); }
        public void UpdateVodafoneRecipientStatusWithDt(DataTable statuses, string gatewayName) { throw new NotImplementedException(); }
        public DataTable GetVodafoneSmsJobIdForReporting(string gatewayName, int status1, int status2, int smsTypeId, int tcknTypeId) { throw new NotImplementedException(); }
        public void UpdateVodafoneBulkSmsReportStatusWithDt(DataTable statuses, string remoteMsgId) { throw new NotImplementedException(); }
        public void UpdatePendingRecipientsOnTcpDisconnection(string gatewayName, int connectionId) { throw new NotImplementedException(); }
        public int OpenSmppConnectionLog(string gatewayName, SMPPClientInitializeType type) { throw new NotImplementedException(); }
        public void CloseSmppConnectionLog(int connectionId, string reason) { throw new NotImplementedException(); }
        public void InsertRecipientAsynchSequenceReport(DateTime date, string remoteMsgId, string sequence, string statusDetail, RecipientStatus status, string gatewayName, int connectionId) { throw new NotImplementedException(); }
        public void InsertRecipientReport(int status, DateTime date, string remoteMsgId, string detail, string gatewayName, string sourceAddress) { throw new NotImplementedException(); }
        public void SendAdminNotifyBulkMessage(string text) { throw new NotImplementedException(); }
        public void SendAdminNotify5650Response(IncomingMessageIYS message, int count) { throw new NotImplementedException(); }
        public void SendAdminNotify2313Response(IncomingMessageIYS message, int count) { throw new NotImplementedException(); }
    }
}
