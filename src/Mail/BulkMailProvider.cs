/*
 * Acts as a thin service layer over the bulk mail data classes. Most methods create a fresh
 * BulkMailUser, BulkMailMessage or BulkMailRecipient and pass their arguments straight to it, so
 * no state is kept between calls. A few methods call stored procedures directly to look up a mail
 * user, mark recipients as expired or change a message's category. A static helper turns a gateway
 * recipient status into display text.
 */
using CMFNET.CommonLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Mail
{
    public class BulkMailProvider : ServiceBase
    {
        /// <summary>
        /// Public lock objects that callers can share. Nothing in this class takes them itself.
        /// </summary>
        public readonly object MailMessageLock = new object();
        public readonly object MailTestMessageLock = new object();
        public readonly object MailRecipientLock = new object();

        public readonly object SendMailLock = new object();

        /// <summary>
        /// Returns 0 when no row comes back or the MailUserId column is NULL, so 0 means "no bulk
        /// mail user for this SMSC user".
        /// </summary>
        public int GetBulkMailUserId(int SmscUserId)
        {
            int _bulkMailUserId = 0;
            MainSystem.Context.Databases.Mail.ExecuteReader("BulkMailUser_GetBulkMailUserId", System.Data.CommandType.StoredProcedure, System.Data.CommandBehavior.Default,
                new SqlParameter[] { new SqlParameter("@SmscUserId", SmscUserId) { Direction = System.Data.ParameterDirection.Input } }, _reader =>
                {
                    if (_reader.Read())
                    {
                        // Assigned inside the callback; the captured local carries the value out
                        // after ExecuteReader returns.
                        _bulkMailUserId = _reader["MailUserId"] == DBNull.Value ? 0 : (int)_reader["MailUserId"];
                    }
                });

            return _bulkMailUserId;
        }

        /// <summary>
        /// Create runs on the passed object, and the same instance is returned with whatever Create
        /// filled in.
        /// </summary>
        public BulkMailUser BulkMailUser_Create(BulkMailUser bulkMailUser)
        {
            bulkMailUser.Create();
            return bulkMailUser;
        }
        public BulkMailUser BulkMailUser_Read(int bulkMailUserId)
        {
            var _bulkMailUser = new BulkMailUser();
            _bulkMailUser.Read(bulkMailUserId);
            return _bulkMailUser;
        }

        /// <summary>
        /// Read leaves defaults in place when no row exists, so a missing id returns an empty
        /// message rather than null or an exception.
        /// </summary>
        public BulkMailMessage BulkMailMessage_Read(int bulkMailMessageId)
        {
            var _bulkMailMessage = new BulkMailMessage();
            _bulkMailMessage.Read(bulkMailMessageId);
            return _bulkMailMessage;
        }
        /// <summary>
        /// Failures are logged as a warning and swallowed, so a caller cannot tell from this method
        /// whether the recipients were updated. The status code 104 and a UTC timestamp are passed
        /// to the procedure.
        /// </summary>
        public void UpdateMessageAsExpired(int mailMessageId)
        {
            try
            {
                MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailRecipient_UpdateRecipientsAsExpired", System.Data.CommandType.StoredProcedure,
                   new SqlParameter("@StatusId", 104),
                   new SqlParameter("@StatusDate", DateTime.UtcNow),
                   new SqlParameter("@MailMessageId", mailMessageId));

                Log.InfoFormat("OK MailMessageProvider: MailMessage '{0}' recipients' status updated as expired.", mailMessageId);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        /// <summary>
        /// Logs only when the procedure reports exactly one affected row; any other count passes
        /// silently. Unlike UpdateMessageAsExpired, exceptions propagate to the caller.
        /// </summary>
        public void UpdateMessageCategory(int messageId, MessageCategory messageCategory)
        {
            if (MainSystem.Context.Databases.Mail.ExecuteNonQuery("BulkMailMessage_UpdateMessageCategory", System.Data.CommandType.StoredProcedure,
                   new SqlParameter("@MailMessageId", messageId),
                   new SqlParameter("@MessageCategory", (byte)messageCategory)) == 1)
            {
                Log.InfoFormat("OK MailMessageProvider: MailMessage '{0}' changed its category to '{1}'.", messageId, messageCategory);
            }
        }

        /// <summary>
        /// Each recipient wrapper makes a new, empty BulkMailRecipient only to reach its instance
        /// method, so all input comes from the arguments.
        /// </summary>
        public List<BulkMailRecipient> BulkMailRecipient_GetListForJob(int mailMessageId, RecipientStatus from, RecipientStatus to, int mailPerPack)
        {
            var _mail = new BulkMailRecipient();
            return _mail.GetListForJob(mailMessageId, from, to, mailPerPack);
        }
        public int BulkMailRecipient_CreatePackOnQueu(int mailMessageId, RecipientStatus from, RecipientStatus to, int mailPerPack, Guid packGuid, bool isTest)
        {
            var _mail = new BulkMailRecipient();
            return _mail.CreatePackOnQueu(mailMessageId, from, to, mailPerPack, packGuid, isTest);
        }

        public void BulkMailRecipient_UpdateRecipientStatusAsSent(RecipientStatus from, RecipientStatus to, Guid packGuid)
        {
            var _mail = new BulkMailRecipient();
            _mail.UpdateRecipientStatusAsSent(from, to, packGuid);
        }
        public void BulkMailRecipient_CreatePackFile(int remoteMailMessageId, RecipientStatus status, string fullFilePath, Guid packGuid, bool isTest)
        {
            var _mail = new BulkMailRecipient();
            _mail.CreatePackFile(remoteMailMessageId, status, fullFilePath, packGuid, isTest);
        }
        public void BulkMailRecipient_UpdateStatusProcessingRecipients(Guid packGuid, RecipientStatus toStatus)
        {
            var _mail = new BulkMailRecipient();
            _mail.UpdateStatusProcessingRecipients(packGuid, toStatus);
        }
        /// <summary>
        /// Each listed gateway status maps to a fixed Turkish display string. Any value not listed
        /// falls to the default string, so new statuses need their own case here to get a specific
        /// text.
        /// </summary>
        public static string GetMailStatusDescription(SMSCenter.BulkMailGateway.Gateways.EmailRecipientStatus status)
        {
            switch (status)
            {
                case SMSCenter.BulkMailGateway.Gateways.EmailRecipientStatus.Wait: return "İşleniyor";
                case SMSCenter.BulkMailGateway.Gateways.EmailRecipientStatus.Sending: return "Email Gönderildi";

                case SMSCenter.BulkMailGateway.Gateways.EmailRecipientStatus.DuplicateAddressInAMessage: return "Mail Alıcıları İçerisinde Aynı Mail Adresinden 1 den Fazla Defa Kullanılmış";
                case SMSCenter.BulkMailGateway.Gateways.EmailRecipientStatus.AddressIsNotPermittedForKVKK: return "Alıcı KVKK İzinli Listesinde Yok";
                case SMSCenter.BulkMailGateway.Gateways.EmailRecipientStatus.AddressIsInBlacklist: return "Alıcı Kara Listede";
                case SMSCenter.BulkMailGateway.Gateways.EmailRecipientStatus.OnlyMailPermitted: return "Alıcı IYS Izinli Listesinde Yok";
                case SMSCenter.BulkMailGateway.Gateways.EmailRecipientStatus.MailNotPermitted: return "Alıcı IYS Izinsiz Listesinde Var";

                default: return "Bilinmeyen Hata";
            }

        }
    }
}
