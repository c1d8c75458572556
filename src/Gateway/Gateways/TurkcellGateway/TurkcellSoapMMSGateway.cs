/*
 * Sends an MMS message to all of its recipients in a single SubmitReq request and records one
 * delivery status per recipient. SendRecipientSS hands each queued item to SendRecipientBulk,
 * which collects the first part of every recipient into a TurkcellMessage together with the MMS
 * variant id from the owner's user settings. SendMMS builds the option dictionary, sends it and
 * turns the reply's status codes into MessageStatus records; success replies are matched to
 * recipients by position, and every error path marks all recipients through
 * UpdateRecipientsWithErrorState. All results are written with InsertBulkRecipientStatus under
 * this gateway's name.
 */
namespace SMSCenter.Gateway.Gateways.TurkcellGateway
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Web.Services.Protocols;
    using System.Threading;

    using SMSCenter.Gateway.Gateways;
    using SMSCenter.Gateway.Jobs;
    using SMSCenter.Gateway.Messages;
    using SMSCenter.Gateway.Gateways.TurkcellMMSGateway.TurkcellXmls;
    using SMSCenter.SystemClasses;
    using CMFNET.MMS.Smil.Mime;
    using System.Collections;
    using SMSCenter.Users.Configs;
    using System.Globalization;
    using log4net;

    // turkcell mms gateway
    public class TurkcellSoapMMSGateway : GatewayBase
    {
        #region Log
        /// <summary>
        /// Returns the shared service logger from the system LogManager on each access, so every
        /// instance logs to the same logger.
        /// </summary>
        public ILog TurkcellMMSServiceLog
        {
            get { return SMSCenter.SystemClasses.LogManager.TurkcellMMSServiceLog; }
        }
        #endregion

        readonly string m_ServerAddress;
        readonly string m_Username;
        readonly string m_Password;
        readonly string m_Content;
        /// <summary>
        /// All five values come from required config keys and are forwarded unchanged as request
        /// options; m_Multiplier stays a string.
        /// </summary>
        readonly string m_Multiplier;
        

        public TurkcellSoapMMSGateway(string name, IDictionary<string, string> config, System.Threading.CancellationTokenSource cancellationTokenSource)
            : base(name, config, cancellationTokenSource)
        {
            // Each key is read with the indexer, so a missing one throws KeyNotFoundException and
            // the gateway is not created.
            m_ServerAddress = this.config["mms_serveraddress"];
            m_Username = this.config["mms_username"];
            m_Password = this.config["mms_password"];
            m_Content = this.config["mms_content"];
            m_Multiplier = this.config["mms_multiplier"];
        }

        /// <summary>
        /// SetCreditResult and GetRecipientReport do nothing, and CanRequestReports is false for
        /// this gateway.
        /// </summary>
        public override void SetCreditResult(Users.Configs.UserSettingsTcell userSettingsTcell) {}
        public override bool CanRequestReports { get { return false; } }


        public override void GetRecipientReport() { }

        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            // SendMMS catches its own errors, so only failures while SendRecipientBulk builds the
            // TurkcellMessage reach these handlers and requeue the item; failures during sending
            // are recorded as recipient statuses instead, and the loop always continues with the
            // next item.
            foreach (ActiveSSJobItem activeJobItem in activeJob.ItemList)
            {
                try
                {
                    Log.DebugFormat("OK jobprovider: SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.",
                        activeJobItem.Messg.MessageId, activeJob.GatewayName, activeJobItem.RecpList.Count, 0, activeJobItem.RecpList.Count);

                    SendRecipientBulk(activeJobItem.Messg, activeJobItem.RecpList);
                }
                catch (GatewayException gex)
                {
                    Log.Warn("Connection cannot be established to send messages, MessageId: " + activeJobItem.Messg.MessageId.ToString(), gex);
                    MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(activeJobItem, activeJob.GatewayName);
                }
                catch (ItemNotFoundException itex)
                {
                    Log.Warn("ItemNotFoundException MessageId:" + activeJobItem.Messg.MessageId.ToString(), itex);
                    MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(activeJobItem, activeJob.GatewayName);
                }
                catch (Exception ex)
                {
                    Log.Warn("Unknown Exception probably connection closed. MessageId:" + activeJobItem.Messg.MessageId.ToString(), ex);
                    MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(activeJobItem, activeJob.GatewayName);
                }
            }
        }

        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            // TCell User Setting
            UserSettingsTcell linkedUserSettings = MainSystem.Context.Users.GetUser(message.UserId).SettingsTcell;

            // The variant id comes from the message owner's Tcell settings, trimmed, and is sent
            // as the ServiceId option.
            TurkcellMessage tMessage = new TurkcellMessage();
            tMessage.message = message;
            tMessage.MMSVariant = linkedUserSettings.MMS_VariantId.Trim();
            tMessage.MessageTypeKey = message.MessageTypeKey;



            // Only recipients with PartId 1 are collected, each as one TurkcellRecipient, so the
            // request holds one address per recipient whatever its part count.
            for (int i = 0; i < recipients.Count; i++)
            {
                Recipient recipient = recipients.ElementAt(i);

                if (recipient.PartId == 1) // it is the first part, get ordering of others
                {
                    // Consecutive order ids are assumed: OrderId 200 with PartCount 2 gives 200
                    // and 201, and status records later use only OrderIds[0].
                    int orderCount = (int)recipient.PartCount;

                    int[] orderIds = new int[orderCount];
                    for (int j = 0; j < orderIds.Length; j++)
                        orderIds[j] = recipient.OrderId + j;

                    TurkcellRecipient tRec = new TurkcellRecipient();
                    tRec.OrderIds = orderIds;
                    tRec.Address = recipient.Address;
                    tRec.FixedAddress = recipient.FixedAddress;
                    tRec.Text = recipient.Text;

                    // parsing to get the parts

                    string[] messageparts = message.MessageType.GetMessageParts(tRec.Text);

                    tRec.TextParts = messageparts;
                    tRec.PartCount = recipient.PartCount;

                    // Multipart recipients are also kept in ConcatRecipientList; SendMMS reads
                    // only SingleRecipientList, which holds every recipient.
                    if (recipient.PartCount > 1)
                    {
                        tRec.MultiPart = true;
                        tMessage.ConcatRecipientList.Add(tRec);
                    }
                    tMessage.SingleRecipientList.Add(tRec);

                }
            }

            // Called once with all collected recipients; if none had PartId 1 the list is empty
            // and the Recipients option becomes an empty string.
            SendMMS(tMessage);
        }

        void SendMMS(TurkcellMessage _tMessage)
        {
            // Captured before the request so every status record from this call shares the same
            // OutRequestDate, whichever branch writes it.
            DateTime outRequestDate = DateTime.UtcNow;
            try
            {
                // Comma-separated Address values in list order; reply items are later matched by
                // this same order.
                string recipients = this.GetRecipientsString(_tMessage.SingleRecipientList);

                // Both ids are the MessageId plus CreateDate formatted yyyyMMdd-HHmm and differ
                // only in their prefix; for MessageId 42 the reference begins "Reference.42-".
                string reference = "Reference." + _tMessage.message.MessageId.ToString() + "-" + _tMessage.message.CreateDate.ToString("yyyyMMdd-HHmm");
                string transactionId = "Transaction." + _tMessage.message.MessageId.ToString() + "-" + _tMessage.message.CreateDate.ToString("yyyyMMdd-HHmm");


                // SubmitReq reads all request settings from this one dictionary; DeliveryReport is
                // always requested as the string "true".
                Dictionary<string, object> options = new Dictionary<string, object>()
                {
                    {"serverAddress", m_ServerAddress},
                    {"ServiceId", _tMessage.MMSVariant},
                    {"UserName", m_Username},
                    {"Password", m_Password},
                    {"SenderAddress",  _tMessage.message.FromName},
                    {"COMMERCIAL", _tMessage.message.IsCommercial},
                    {"BRAND_CODE", _tMessage.message.BrandCode},
                    {"RECIPIENT_TYPE", _tMessage.message.RecipientType},
                    {"Recipients", recipients },
                    {"Subject", _tMessage.message.Header["Subject"] ?? "" },
                    {"Text",  _tMessage.message.Text},
                    {"Content",  m_Content},
                    {"Multiplier",  m_Multiplier},
                    {"Reference", reference},
                    {"DeliveryReport", "true"},
                    {"TransactionId", transactionId},
                };

                // The message text is added a second time as a DirectPart under mimePart,
                // alongside the plain Text option.
                options.Add("mimePart", new DirectPart(_tMessage.message.Text));   // use Option Dictionary

                string optionString = GetOptionsString(options);

                SubmitReq submitReq = new SubmitReq(options);
                // Any exception while building or sending the request falls to the catch below and
                // marks all recipients with "-4".
                SubmitReqReply submitReqReply = submitReq.Request();

                // Recipient sayýsý ile item sayýsý eþit olmalý.
                if (submitReqReply.StatusCode >= 1000 && submitReqReply.StatusCode < 2000
                   && _tMessage.SingleRecipientList.Count == submitReqReply.ReplyItemList.Count)
                {
                    // Reached only with an overall 1000–1999 code and exactly one reply item per
                    // recipient, so item i belongs to recipient i; a 1xxx code with a count
                    // mismatch falls through to the final else.
                    List<MessageStatus> stCollection = new List<MessageStatus>();

                    for (int i = 0; i < _tMessage.SingleRecipientList.Count; i++)
                    {
                        TurkcellRecipient tRecipient = _tMessage.SingleRecipientList[i];
                        SubmitReqReplyItem reqReplyItem = submitReqReply.ReplyItemList[i];

						// Taken per item, so StatusDate and OutDate can differ slightly between
						// recipients while OutRequestDate does not.
						DateTime now = DateTime.UtcNow;

                        // The reply's recipient is compared with FixedAddress minus its first two
                        // characters; a FixedAddress shorter than two characters throws, sending
                        // the whole call to the catch before anything from this loop is inserted.
                        if (tRecipient.FixedAddress.Substring(2) == reqReplyItem.Recipient)
                        {
                            // Per-item code: 1000–1999 gives Outgoing with the remote MessageID
                            // kept; 2000–4999 gives NotDelivered with "-1"; anything else gives
                            // NoDeliveryData with "-2". An item code of 2502, for example, yields
                            // NotDelivered, "-1" and the 2502 text from GetRemoteStatus.
                            MessageStatus stMessage = new MessageStatus()
                            {
                                MessageId = _tMessage.message.MessageId,
                                OrderId = tRecipient.OrderIds[0],
                                StatusDate = now,
                                OutDate = now,
                                SequenceId = "",
                                RemoteMsgId = (reqReplyItem.StatusCode >= 1000 && reqReplyItem.StatusCode < 2000) ? reqReplyItem.MessageID : (reqReplyItem.StatusCode >= 2000 && reqReplyItem.StatusCode < 5000) ? "-1" : "-2",
                                Status = (reqReplyItem.StatusCode >= 1000 && reqReplyItem.StatusCode < 2000) ? RecipientStatus.Outgoing : (reqReplyItem.StatusCode >= 2000 && reqReplyItem.StatusCode < 5000) ? RecipientStatus.NotDelivered : RecipientStatus.NoDeliveryData,
                                RemoteStatus = GetRemoteStatus(reqReplyItem.StatusCode, reqReplyItem.StatusText),
                                OutRequestDate = outRequestDate
                            };
                            TurkcellMMSServiceLog.InfoFormat("TurkcellMMSGateway MMS Sent MessageId:{0}, OrderId:{1}, RemoteMsgId:{2}, status:{3}, RemoteStatus:{4} ", stMessage.MessageId, stMessage.OrderId, stMessage.RemoteMsgId, stMessage.Status, stMessage.RemoteStatus);
                            stCollection.Add(stMessage);
                        }
                        else
                        {
                            // An address mismatch does not stop the loop; that recipient gets
                            // WaitOnRemote with "-3" and an error is logged.
                            MessageStatus stMessage = new MessageStatus()
                            {
                                MessageId = _tMessage.message.MessageId,
                                OrderId = tRecipient.OrderIds[0],
                                StatusDate = now,
                                OutDate = now,
                                SequenceId = "",
                                RemoteMsgId = "-3",
                                Status = RecipientStatus.WaitOnRemote,
                                RemoteStatus = "Message recipients and report recipients couldnt been matched",
                                OutRequestDate = outRequestDate
                            };
                            TurkcellMMSServiceLog.ErrorFormat("TurkcellMMSGateway MMS Message status couldnt been matched MessageId:{0}, OrderId:{1}, FixedAddress:{2}, ReportRecipient:{3}", stMessage.MessageId, stMessage.OrderId, tRecipient.FixedAddress, reqReplyItem.Recipient);
                            stCollection.Add(stMessage);
                        }
                    }
                    // All statuses from the loop are written in one call after it finishes.
                    MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(stCollection, this.Name);
                }

                else if (submitReqReply.StatusCode >= 2000 && submitReqReply.StatusCode < 5000)
                {
                    // An overall 2000–4999 code marks every recipient NotDelivered with "-1", with
                    // the remote status written as "code: text".
                    this.UpdateRecipientsWithErrorState(_tMessage.SingleRecipientList, _tMessage.message.MessageId, "-1", RecipientStatus.NotDelivered, string.Format(CultureInfo.InvariantCulture, "{0}: {1}", submitReqReply.StatusCode, submitReqReply.StatusText), outRequestDate);
                }

                else
                {
                    // Covers overall codes below 1000 or from 5000 up, and a 1000–1999 code whose
                    // item count differs from the recipient count; all recipients get "-2" and
                    // NoDeliveryData.
                    TurkcellMMSServiceLog.Error("TurkcellMMSGateway MMS send unknown status - MessageId " + _tMessage.message.MessageId.ToString() + " statusCode " + submitReqReply.StatusCode.ToString() + " RecipientList.Count == ReplyItemList.Count ? " + (_tMessage.SingleRecipientList.Count == submitReqReply.ReplyItemList.Count).ToString());
                    this.UpdateRecipientsWithErrorState(_tMessage.SingleRecipientList, _tMessage.message.MessageId, "-2", 
                        RecipientStatus.NoDeliveryData, "Exceptional Case", outRequestDate);
                }
            }
            catch (Exception ex)
            {
                TurkcellMMSServiceLog.Error("TurkcellMMSGateway MMS send error - MessageId " + _tMessage.message.MessageId.ToString(), ex);
                // Any exception in the try, including one from the bulk insert in the success
                // branch, leads here and writes "-4" with NotDelivered for every recipient.
                this.UpdateRecipientsWithErrorState(_tMessage.SingleRecipientList, _tMessage.message.MessageId, "-4", RecipientStatus.NotDelivered, "Exceptional Case", outRequestDate);
            }
        }

        /// <summary>
        /// Builds the text stored as RemoteStatus: listed codes get a fixed label, and every listed
        /// code except 1000 also appends "code: text", so 2502 with text "X" ends in " : 2502: X".
        /// Unlisted codes, including 1001–1999, give "Exceptional Case", so a successful item with
        /// such a code keeps Outgoing status but carries this generic text.
        /// </summary>
        string GetRemoteStatus(int statusCode, string statusText)
        {
            #region Status Codes

            string remoteStatus = "";
            string remoteStatusStr2 = string.Format(CultureInfo.InvariantCulture, "{0}: {1}", statusCode, statusText);

            switch (statusCode)
            {
                case 1000:
                    remoteStatus = "Mesaj Operatöre İletildi";
                    break;
                case 2000:
                    remoteStatus = "İstemci Hatası : " + remoteStatusStr2;
                    break;
                case 2004:
                    remoteStatus = "İçerik Hatası, Mesaj içerikleri arasında desteklenmeyen / izin verilmeyen bir içerik bulunmaktadır : " + remoteStatusStr2;
                    break;
                case 2007:
                    remoteStatus = "Mesaj Biçimi Bozuk : " + remoteStatusStr2;
                    break;
                case 2501:
                    remoteStatus = "Çok Fazla Alıcı : " + remoteStatusStr2;
                    break;
                case 2502:
                    remoteStatus = "Geçersiz Alıcı : " + remoteStatusStr2;
                    break;
                case 2503:
                    remoteStatus = "Geçersiz Gönderen : " + remoteStatusStr2;
                    break;
                case 2504:
                    remoteStatus = "Geçersiz Message Class : " + remoteStatusStr2;
                    break;
                case 2505:
                    remoteStatus = "İletim Raporu İsteme Hatası : " + remoteStatusStr2;
                    break;
                case 2506:
                    remoteStatus = "Geçersiz İletim Raporu Adresi : " + remoteStatusStr2;
                    break;
                case 2601:
                    remoteStatus = "Eksik Parametre : " + remoteStatusStr2;
                    break;
                case 2602:
                    remoteStatus = "Geçersiz Servis : " + remoteStatusStr2;
                    break;
                case 2603:
                    remoteStatus = "Geçersiz Çarpan : " + remoteStatusStr2;
                    break;
                case 2604:
                    remoteStatus = "Geçersiz Content : " + remoteStatusStr2;
                    break;
                case 2620:
                    remoteStatus = "Yetersiz Kontör : " + remoteStatusStr2;
                    break;
                case 2621:
                    remoteStatus = "Geçersiz ya da İzin Verilmeyen Msisdn : " + remoteStatusStr2;
                    break;
                case 2650:
                    remoteStatus = "Kullanıcı Adı / Şifre Hatası : " + remoteStatusStr2;
                    break;
                case 2660:
                    remoteStatus = "Gönderim Limit Aşım Hatası : " + remoteStatusStr2;
                    break;
                case 3000:
                    remoteStatus = "Sunucu Hatası : " + remoteStatusStr2;
                    break;
                case 4000:
                    remoteStatus = "Genel Hata : " + remoteStatusStr2;
                    break;
                case 4690:
                    remoteStatus = "MMSC Haberleşme Hatası : " + remoteStatusStr2;
                    break;
                case 4691:
                    remoteStatus = "Ücretlendirme Sistemi Haberleşme Hatası : " + remoteStatusStr2;
                    break;
                default:
                    remoteStatus = "Exceptional Case";
                    break;
            }
            #endregion Status Codes

            return remoteStatus;
        }

        /// <summary>
        /// Writes one record per recipient with identical status fields and a single timestamp,
        /// keyed by each recipient's first order id, then stores them in one bulk insert; an empty
        /// list still makes the insert call with no records.
        /// </summary>
        void UpdateRecipientsWithErrorState(List<TurkcellRecipient> recipientList, int messageId, string remoteMsgId, RecipientStatus recipientStatus, string remoteStatus, DateTime _outRequestDate)
        {
            DateTime now = DateTime.UtcNow;
            List<MessageStatus> stCollection = new List<MessageStatus>();

            foreach (TurkcellRecipient recipient in recipientList)
            {
                MessageStatus stMessage = new MessageStatus()
                {
                    MessageId = messageId,
                    OrderId = recipient.OrderIds[0],
                    StatusDate = now,
                    OutDate = now,
                    SequenceId = "",
                    RemoteMsgId = remoteMsgId,
                    Status = recipientStatus,
                    RemoteStatus = remoteStatus,
                    OutRequestDate = _outRequestDate
                };
                TurkcellMMSServiceLog.InfoFormat("TurkcellMMSGateway MMS Send Error - MessageId:{0}, OrderId:{1}, RemoteMsgId:{2}, status:{3}, RemoteStatus:{4} ", stMessage.MessageId, stMessage.OrderId, stMessage.RemoteMsgId, stMessage.Status, stMessage.RemoteStatus);
                stCollection.Add(stMessage);
            }
            MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(stCollection, this.Name);
        }

        #region helper methods

        /// <summary>
        /// Joins Address, not FixedAddress, with commas: addresses a, b and c give "a,b,c", and an
        /// empty list gives "".
        /// </summary>
        string GetRecipientsString(List<TurkcellRecipient> list)
        {
            string result = "";
            foreach (TurkcellRecipient tRec in list)
            {
                result += (result == "") ? tRec.Address : ("," + tRec.Address);
            }
            return result;
        }

        /// <summary>
        /// Produces one "key: value" line per option, each ended with CRLF, in the dictionary's
        /// enumeration order, formatting values under the invariant culture.
        /// </summary>
        string GetOptionsString(Dictionary<string, object> options)
        {
            string result = "";

            foreach (KeyValuePair<string, object> keyVal in options)
            {
                result += string.Format(CultureInfo.InvariantCulture, "{0}: {1}\r\n", keyVal.Key, keyVal.Value);
            }

            return result;
        }

        #endregion
    }
}
