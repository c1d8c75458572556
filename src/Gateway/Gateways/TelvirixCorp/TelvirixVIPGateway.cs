/*
 * Sends SMS through an HTTP XML interface and polls it for delivery reports. Both send paths,
 * SendRecipientSS for job items and SendRecipientBulk for a message's recipients, first turn
 * recipients into one DataTable row per message, joining multipart texts. For each row they post
 * an XML request built by GetSendXml, write the reply's outcome into the row and store the row as
 * a status record through UpdateRemoteStatuses. GetRecipientReport fetches recipients awaiting
 * reports in packets, runs each packet on its own task, queries each recipient by the id generated
 * at send time, and bulk-inserts the mapped delivery statuses. Every log of posted XML goes
 * through MaskPassword.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using log4net;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.MessageTypes.Internals;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.Users;
using SMSCenter.Users.Configs;

namespace SMSCenter.Gateway.Gateways.TelvirixCorp
{
    public class TelvirixVIPGateway : GatewayBase
    {
        /// <summary>
        /// Send endpoint, posted to by both send paths.
        /// </summary>
        private readonly string _vipSmsServiceAddress;
        /// <summary>
        /// Status query endpoint, posted to once per recipient by DoGetRecipientReport.
        /// </summary>
        private readonly string _vipSmsReportAddress;

        public ILog TelvirixCorpLog => SMSCenter.SystemClasses.LogManager.TelvirixCorpLog;

        public TelvirixVIPGateway(string name, 
            IDictionary<string, string> config, 
            CancellationTokenSource cancellationTokenSource) : base(name, config, cancellationTokenSource)
        {
            _vipSmsServiceAddress = this.config["vipSmsServiceAddress"];
            _vipSmsReportAddress = this.config["vipSmsReportAddress"];
        }

        #region SS
        
        /// <summary>
        /// Processes rows one at a time. A failure on one row is caught, marked with status 207 and
        /// ErrorOnSending, and recorded, so the remaining rows are still sent.
        /// </summary>
        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            foreach (ActiveSSJobItem jobItem in activeJob.ItemList)
            {
                foreach (DataRow dr in GetJobItemDataTable(jobItem).Rows)                
                {
                    try
                    {
                        Log.InfoFormat("OK jobprovider: VIP SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.",
                            jobItem.Messg.MessageId, activeJob.GatewayName, jobItem.RecpList.Count, 0, jobItem.RecpList.Count);

                        string postedXml = GetSendXml(jobItem.Messg, dr);                        
                        TelvirixCorpLog.InfoFormat("TELVIRIX VIP SendRecipientSS address:{0}, xml:{1}", this._vipSmsServiceAddress, MaskPassword(postedXml));
                        
                        // UploadString uses this UTF-8 setting to encode the XML body, which may
                        // hold Turkish or Unicode text.
                        var wb = new WebClient { Encoding = System.Text.Encoding.UTF8 };
                        var responseXml = wb.UploadString(_vipSmsServiceAddress, "POST", postedXml);
                        
                        TelvirixCorpLog.InfoFormat("TELVIRIX VIP SendRecipientSS SMS postedXml : {0}  result : {1}", MaskPassword(postedXml), responseXml);

                        // Must run before UpdateRemoteStatuses, which reads the RemoteStatus and
                        // StatusId that this call writes into the row.
                        SetPostSmsResultDt(responseXml, dr);

                        UpdateRemoteStatuses(dr, jobItem.Messg.MessageId);
                    }
                    catch (Exception exc)
                    {
                        SetSendErrorResultDt(dr);
                        Log.Warn("Unknown Exception ! VIP MessageId:" + jobItem.Messg.MessageId, exc);
                        UpdateRemoteStatuses(dr, jobItem.Messg.MessageId);
                    }
                }
            }
        }

        /// <summary>
        /// Records the send reply on the row. A RETURNCODE of 0 gives StatusId 200 and any other
        /// code gives 205, with RETURNMESSAGE as RemoteStatus. Each SMS node overwrites the row, so
        /// with several nodes the last one wins. If a child element is missing, SelectSingleNode
        /// returns null and the access throws, which the caller turns into the 207 error status.
        /// </summary>
        private void SetPostSmsResultDt(string response, DataRow dr)
        {                    
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(response);
            XmlNodeList xn_list = doc.SelectNodes("VIPSMS/SMS");
            int returnedRecipientCount = 0;

            string returnCode = "";
            string returnMessage = "";
            foreach (XmlNode xn in xn_list)
            {
                returnCode = xn.SelectSingleNode("RETURNCODE").InnerText;
                returnMessage = xn.SelectSingleNode("RETURNMESSAGE").InnerText;
                string messageId = xn.SelectSingleNode("MESSAGEID").InnerText;
                dr["RemoteStatus"] = returnMessage;
                dr["StatusId"] = returnCode.Equals("0") ? 200 : 205;
                returnedRecipientCount++;
            }

            //Here we can ignore remoteMessageId check, because its impossible to return 0 results,
            //Either there is an error or we received the results
            if (returnedRecipientCount == 0 )
            {
                // With no SMS node, returnMessage is still empty, so the row gets an empty
                // RemoteStatus and status 205.
                dr["RemoteStatus"] = returnMessage;
                dr["StatusId"] = 205;
            }
        }

        /// <summary>
        /// Builds one send request for a row from a fixed template. DURATION 300, ISENCRYPTED false
        /// and ONNETPORTINCONTROL with the literal text null are never changed. The other elements
        /// are filled from the sending user's settings, the row and the message. Setting InnerText
        /// escapes characters such as &lt; and &amp; in the message text.
        /// </summary>
        private string GetSendXml(Message message, DataRow dr)
        {
            // Credentials come from the message owner's settings rather than the gateway config,
            // so each user sends with credentials from their own settings.
            var sendUser = MainSystem.Context.Users.GetUser(message.UserId);
            var gatewayUserSettings = sendUser.SettingsTcell;

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(@"
                    <SMS>
                      <USERCODE/>
                      <PASSWORD/>
                      <GSMNO/>
                      <DURATION>300</DURATION>
                      <HEADER/>
                      <ISENCRYPTED>false</ISENCRYPTED>
                      <MESSAGE/>
                      <MESSAGEID/>
                      <ONNETSIMCHANGE/>
                      <ONNETPORTINCONTROL>null</ONNETPORTINCONTROL>
                      <OTPSIM/>
                      <SMSTYPE/> 
                    </SMS>
                    ");
            
            xmlDoc.DocumentElement.SelectSingleNode("USERCODE").InnerText = gatewayUserSettings.TELVIRIX_USERNAME;
            xmlDoc.DocumentElement.SelectSingleNode("PASSWORD").InnerText = gatewayUserSettings.TELVIRIX_PASSWORD;
            
            var recipientNumber = (string)dr["FixedAddress"];
            // Numbers starting with 90 are sent as they are; any other number gets 00 in front.
            // For example, 380441234567 becomes 00380441234567, while 905321234567 is unchanged.
            recipientNumber = recipientNumber.StartsWith("90") ? recipientNumber : "00" + recipientNumber;
            xmlDoc.DocumentElement.SelectSingleNode("GSMNO").InnerText = recipientNumber;
            xmlDoc.DocumentElement.SelectSingleNode("HEADER").InnerText = message.FromName;
            
            //SMS tipi "TR_TX" TÃ¼rkÃ§e geÃ§eriyorsa, "UC" unicode geÃ§eriyorsa, "TX" ise eski parametreli akÄ±llÄ±(ASCII Chars) ise olarak gÃ¶nderilebilir.
            string telvirixSmsType = "TX";
            // SMSTYPE is TR_TX for the three Turkish message types, UC for the three Unicode
            // types, and TX for every other type, including plain sms.
            if ((message.MessageTypeKey.Equals(TurkceSmsMessageType.TypeKey)) || 
                (message.MessageTypeKey.Equals(TcKimlikTurkceSmsMessageType.TypeKey)) || 
                (message.MessageTypeKey.Equals(VergiNoTurkceSmsMessageType.TypeKey)))
            {
                telvirixSmsType = "TR_TX";
            }
            else if (message.MessageTypeKey.Equals(UnicodeSmsMessageType.TypeKey) || 
                     message.MessageTypeKey.Equals(TcKimlikUnicodeMessageType.TypeKey) || 
                     message.MessageTypeKey.Equals(VergiNoUnicodeMessageType.TypeKey)) 
            {
                telvirixSmsType = "UC";
            }
            xmlDoc.DocumentElement.SelectSingleNode("SMSTYPE").InnerText = telvirixSmsType;

            xmlDoc.DocumentElement.SelectSingleNode("MESSAGE").InnerText = (string)dr["Text"]; 
            // The generated row id becomes the request's MESSAGEID. UpdateRemoteStatuses stores
            // the same value as RemoteMsgId, which the report path later sends back as
            // BULKMESSAGEID.
            xmlDoc.DocumentElement.SelectSingleNode("MESSAGEID").InnerText = (string)dr["RemoteMsgId"];

            // An empty or null setting sends false; any other value is passed through as written.
            // OTPSIM below follows the same rule.
            xmlDoc.DocumentElement.SelectSingleNode("ONNETSIMCHANGE").InnerText = string.IsNullOrEmpty(gatewayUserSettings.VIP_ONNETSIMCHANGE) ? "false" : gatewayUserSettings.VIP_ONNETSIMCHANGE;
            
            xmlDoc.DocumentElement.SelectSingleNode("OTPSIM").InnerText = string.IsNullOrEmpty(gatewayUserSettings.VIP_OTPSIM) ? "false" : gatewayUserSettings.VIP_OTPSIM;

            return xmlDoc.InnerXml;
        }

        /// <summary>
        /// Replaces each PASSWORD element's content with *** before logging. The lazy match handles
        /// each element separately, and Singleline lets a password span newlines.
        /// </summary>
        private static string MaskPassword(string xml)
        {
            return Regex.Replace(xml, "<PASSWORD>.*?</PASSWORD>", "<PASSWORD>***</PASSWORD>", RegexOptions.Singleline);
        }

        /// <summary>
        /// Writes one row as a single status record, stamped with the current UTC time in all four
        /// date fields. RemoteStatus is cut to its first 50 characters. StatusId is turned into
        /// RecipientStatus by parsing its number as an enum value, so 200 becomes the
        /// RecipientStatus with value 200.
        /// </summary>
        private void UpdateRemoteStatuses(DataRow dr, int messageId)
        {
            var remoteStatuses = new List<MessageStatus>();
            DateTime now = DateTime.UtcNow;
            TelvirixCorpLog.InfoFormat("UpdateRemoteStatuses add to list RemoteStatus: " + 
                                   $"{dr["RemoteStatus"]} RemoteMsgId: {dr["RemoteMsgId"]}");            
            remoteStatuses.Add(new MessageStatus
            {
                MessageId = (int)dr["MessageId"],
                OrderId = (int)dr["OrderId"],
                StatusDate = now,
                OutDate = now,
                RemoteStatus = (!string.IsNullOrEmpty((string)dr["RemoteStatus"]) && ((string)dr["RemoteStatus"]).Length > 50)
                    ? ((string)dr["RemoteStatus"]).Substring(0, 50)
                    : (string)dr["RemoteStatus"],
                SequenceId = "",
                RemoteMsgId = (string)dr["RemoteMsgId"],
                Status = (RecipientStatus) System.Enum.Parse(typeof (RecipientStatus), ((int) dr["StatusId"]).ToString()),
                RequestReportDate = now,
                OutRequestDate = now,
                PackId = (int)dr["PackId"],
                UpdateType = EMessageStatusUpdateType.PackId,
            });

            // Each row is inserted right after its own send, one record per call, instead of being
            // batched per message.
            MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(remoteStatuses, Name);
        }        

        #endregion

        #region MT

        /// <summary>
        /// Follows the same per-row flow as SendRecipientSS for a single message. Here the
        /// exception is logged at Info level to the gateway log, and the row is still recorded with
        /// status 207.
        /// </summary>
        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            foreach (DataRow dr in GetMessageDataTable(message, recipients).Rows)
            {
                try
                {
                    TelvirixCorpLog.InfoFormat("OK jobprovider: VIP SendRecipientBulk item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2}.",
                                           message.MessageId, Name, recipients.Count);

                    var postedXml = GetSendXml(message, dr);
                    var wb = new WebClient { Encoding = System.Text.Encoding.UTF8 };
                    var responseXml = wb.UploadString(_vipSmsServiceAddress, "POST", postedXml);
                    TelvirixCorpLog.InfoFormat("TELVIRIX VIP SendRecipientBulk SMS postedXml : {0}  result : {1}", MaskPassword(postedXml), responseXml);
                    SetPostSmsResultDt(responseXml, dr);
                    UpdateRemoteStatuses(dr, message.MessageId);
                }
                catch (Exception exc)
                {
                    SetSendErrorResultDt(dr);
                    TelvirixCorpLog.InfoFormat("Unknown Exception ! VIP MessageId:" + message.MessageId + " " + exc.Message + exc.StackTrace, exc);
                    UpdateRemoteStatuses(dr, message.MessageId);
                }
            }
        }

        /// <summary>
        /// Turns the job item's recipient list into one row per message. Parts of a multipart
        /// message are expected as consecutive entries: the first part supplies the ids, address
        /// and PartCount, and the inner loop advances i over the following PartCount - 1 entries,
        /// appending each PartText. Example: entries A1 (PartCount 2), A2 and B1 (PartCount 1) give
        /// two rows, one with text A1+A2 and one with B1.
        /// </summary>
        private DataTable GetJobItemDataTable(ActiveSSJobItem jobItem)
        {
            DataTable dt = GetRecipientStatusDt();

            for (int i = 0; i < jobItem.RecpList.Count; i++)
            {
                Recipient recipient = jobItem.RecpList.ElementAt(i);

                DataRow dr = dt.NewRow();

                dr["MessageId"] = recipient.MessageId;
                dr["OrderId"] = recipient.OrderId;
                dr["PackId"] = recipient.PackId;
                dr["StatusId"] = (int)recipient.Status;
                dr["FixedAddress"] = recipient.FixedAddress;
                dr["RemoteMsgId"] = GenerateLongUniqueNumericId(recipient.MessageId, recipient.OrderId).ToString();

                string text = "";
                // A PartCount of 0 skips this loop, and a row with empty text is still added.
                for (int k = 1; k <= recipient.PartCount; k++)
                {
                    if (k > 1)
                    {
                        i++;
                        recipient = jobItem.RecpList.ElementAt(i);
                    }

                    text += recipient.PartText;
                }

                dr["Text"] = text;

                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// Builds rows the same way as GetJobItemDataTable, here for the recipients of one bulk
        /// message.
        /// </summary>
        private DataTable GetMessageDataTable(Message message, ICollection<Recipient> rList)
        {
            DataTable dt = GetRecipientStatusDt();

            for (int i = 0; i < rList.Count; i++)
            {
                Recipient recipient = rList.ElementAt(i);

                DataRow dr = dt.NewRow();
                dr["MessageId"] = recipient.MessageId;
                dr["OrderId"] = recipient.OrderId;
                dr["PackId"] = recipient.PackId;
                dr["StatusId"] = (int) recipient.Status;
                dr["FixedAddress"] = recipient.FixedAddress;
                dr["RemoteMsgId"] = GenerateLongUniqueNumericId(recipient.MessageId, recipient.OrderId).ToString();

                string text = "";
                for (int k = 1; k <= recipient.PartCount; k++)
                {
                    if (k > 1)
                    {
                        i++;
                        recipient = rList.ElementAt(i);
                    }

                    text += recipient.PartText;
                }

                dr["Text"] = text;

                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// Schema shared by both send paths. Every column that the row, result and status methods
        /// read must be listed here, since reading an unknown column throws.
        /// </summary>
        private DataTable GetRecipientStatusDt()
        {
            return new DataTable
            {
                Columns =
                {
                    {"MessageId", typeof (int)},
                    {"OrderId", typeof (int)},
                    {"PackId", typeof (int)},
                    {"StatusId", typeof(int)},
                    {"RemoteMsgId", typeof (string)},
                    {"FixedAddress", typeof (string)},
                    {"Text", typeof (string)},
                    {"RemoteStatus", typeof(string)},
                }
            };
        }

        /// <summary>
        /// Built from local time to tenths of a second, then order id and message id, cut to its
        /// last 18 digits so it fits a long. Example: "202401021530451" + "12" + "345" gives 20
        /// digits, cut to "240102153045112345". The leading time digits go, the ids are kept.
        /// </summary>
        private long GenerateLongUniqueNumericId(int messageId, int orderId)
        {
            string id = DateTime.Now.ToString("yyyyMMddHHmmssf") + orderId + messageId;
            id = id.Length > 18 ? id.Substring(id.Length - 18) : id;
            return long.Parse(id);
        }

        /// <summary>
        /// Marks a row whose send threw with status 207 and remote status ErrorOnSending;
        /// UpdateRemoteStatuses reads these afterwards.
        /// </summary>
        private void SetSendErrorResultDt(DataRow dr)
        {
            dr["RemoteStatus"] = "ErrorOnSending";
            dr["StatusId"] = 207;
        }

        #endregion

        #region IReporter
        public override bool CanRequestReports => false;

        /// <summary>
        /// Returns at once if cancellation was requested. Otherwise it asks for pending recipients
        /// in packets, starts one task per packet and waits for all of them. Cancellation is
        /// checked again before each task starts, so tasks already started still finish. Any
        /// exception here, including one surfacing through WaitAll, is logged and swallowed.
        /// </summary>
        public override void GetRecipientReport()
        {
            if (FThreadCancelationTokenSource.IsCancellationRequested)
                return;

            try
            {
                //REPORT For these messageTypes
                var reportMessageTypes = new List<int> { SmsMessageType.TypeId };
                // Only plain SMS type messages are queried. Status codes 200 and 202 and the value
                // 201 are passed to GetRecipientsForReporting together with the per-packet and
                // per-job limits.
                var recipientsPackets =
                    MainSystem.Context.Gateway.Messages.GetRecipientsForReporting(Name, new[] { 200, 202 }, 201, ReportPerPacket, ReportPerJob, reportMessageTypes);

                if (recipientsPackets.Count == 0)
                    return;

                var tasks = new List<Task>();
                foreach (var recipientsPacket in recipientsPackets)
                {
                    if (FThreadCancelationTokenSource.IsCancellationRequested)
                        break;

                    var task = Task.Factory.StartNew(() =>
                                                     {
                                                         DoGetRecipientReport(recipientsPacket);
                                                     });
                    tasks.Add(task);
                }

                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception exc)
            {
                TelvirixCorpLog.Error("", exc);
            }
        }

        /// <summary>
        /// Queries each recipient of a packet in turn and collects the parsed statuses. A recipient
        /// whose query or parse fails is logged and returned to waiting for a report, so one bad
        /// reply does not stop the rest of the packet.
        /// </summary>
        private void DoGetRecipientReport(ICollection<Recipient> recipients)
        {
            try
            {
                var statuses = new List<MessageStatus>();

                foreach (var recipient in recipients)
                {
                    // One lookup per recipient, used only to pick the owning user's credentials
                    // for the query.
                    var userId = MainSystem.Context.Gateway.Messages.GetMessageUserId(recipient.MessageId);
                    var postedXml = GetStatusXml(userId, recipient.RemoteMsgId);

                    try
                    {
                        var wb= new WebClient{ Encoding = System.Text.Encoding.UTF8};
                        var res = wb.UploadString(_vipSmsReportAddress, "POST", postedXml);                        

                        TelvirixCorpLog.InfoFormat("GETSTATUS VIP posted xml : {0}  result:{1} ", MaskPassword(postedXml), res);

                        var doc = new XmlDocument { XmlResolver = null };
                        doc.LoadXml(res);

                        XmlNode messageStatus = doc.SelectSingleNode("/VIPSMS_REPORT/SMS");
                        // A response without an SMS node adds no status for this recipient; it is
                        // returned to waiting for a report.
                        if (messageStatus == null)
                        {
                            MainSystem.Context.Gateway.Messages.UpdateRecipientsAsWaitReport(new[] { recipient });
                        }
                        else
                        {
                            // Once the SMS node exists, each of these six child elements must be
                            // present; a missing one throws, and the recipient is put back to wait
                            // for a report.
                            string remoteMessageId = doc.SelectSingleNode("/VIPSMS_REPORT/SMS/MESSAGEID").InnerText;
                            string returnCode = doc.SelectSingleNode("/VIPSMS_REPORT/SMS/STATUS").InnerText;
                            string returnDesc = doc.SelectSingleNode("/VIPSMS_REPORT/SMS/STATUSDESC").InnerText;
                            string deliverStatus = doc.SelectSingleNode("/VIPSMS_REPORT/SMS/DELIVERSTATUS").InnerText;
                            string deliveredDate = doc.SelectSingleNode("/VIPSMS_REPORT/SMS/DELIVEREDDATE").InnerText;
                            string dCode = doc.SelectSingleNode("/VIPSMS_REPORT/SMS/DCODE").InnerText;
                            // RemoteStatus is limited to 50 characters, as on the send path.
                            dCode = (!string.IsNullOrEmpty(dCode) && dCode.Length > 50) ? dCode.Substring(0, 50) : dCode;

                            /* Delivery Status Codes
                            ------------------------------
                            ENROUTE – Submitted to SMSC
                            DELIVRD – Delivered
                            EXPIRED – DELIVRD Expired
                            DELETED – Deleted
                            UNDELIV – Undeliverable
                            UNKNOWN – Delivery Status unknown
                            REJECTD – Rejected
                            ACCEPTD - Accepted
                             */

                             var messageStatus1 = new MessageStatus
                            {
                                MessageId = recipient.MessageId,
                                OrderId = recipient.OrderId,
                                StatusDate = DateTime.UtcNow,
                                RemoteStatus = dCode,
                                SequenceId = "",
                                RemoteMsgId = recipient.RemoteMsgId,
                                Status = (deliverStatus.Equals("ENROUTE") ? RecipientStatus.Otg_OnOperatorWay :
                                            deliverStatus.Equals("DELIVRD") ? RecipientStatus.Del_Delivered :
                                            deliverStatus.Equals("EXPIRED") ? RecipientStatus.Invalid_TimeDate_Expired :
                                            deliverStatus.Equals("DELETED") ? RecipientStatus.Red_Rejected :
                                            deliverStatus.Equals("UNDELIV") ? RecipientStatus.Red_UnessentialStatus :
                                            deliverStatus.Equals("UNKNOWN") ? RecipientStatus.Red_UnessentialStatus :
                                            deliverStatus.Equals("REJECTD") ? RecipientStatus.Red_Rejected :
                                            deliverStatus.Equals("ACCEPTD") ? RecipientStatus.Otg_OnOperatorWay : RecipientStatus.Otg_OnOperatorWay),
                                RequestReportDate = GetRequestReportDateSs(DateTime.UtcNow, recipient.ReportStep),
                                ReportStep = (byte)(recipient.ReportStep + 1),
                                OutRequestDate = recipient.OutRequestDate,
                                DeliveryDate =
                                   !string.IsNullOrEmpty(deliveredDate)
                                        ? DateTime.ParseExact(deliveredDate.Substring(0, 19), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToUniversalTime()
                                        : DateTime.MinValue


                            };

                            // The record added here maps DELIVRD to delivered, EXPIRED to the
                            // expired status, DELETED and REJECTD to rejected, UNDELIV and UNKNOWN
                            // to the unessential status, and ENROUTE, ACCEPTD and any unlisted
                            // value to on operator way. The delivery date parses the first 19
                            // characters as day/month/year time in invariant culture and converts
                            // from local time to UTC. A shorter non-empty value throws and sends
                            // the recipient back to waiting.
                            statuses.Add(messageStatus1);
                        }
                    }
                    catch (Exception exc)
                    {
                        TelvirixCorpLog.Error("GET TELVIRIX VIP STATUS ERROR SentXml : " + MaskPassword(postedXml), exc);
                        MainSystem.Context.Gateway.Messages.UpdateRecipientsAsWaitReport(new[] { recipient });
                    }
                }

                // If cancellation was requested during the packet, the collected statuses are not
                // inserted.
                if (!FThreadCancelationTokenSource.IsCancellationRequested)
                {
                    MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(statuses,Name);
                }
            }
            catch (Exception exc)
            {
                TelvirixCorpLog.Error("GET TELVIRIX VIP STATUS DoGetRecipientReport ERROR ", exc);
            }
        }

        /// <summary>
        /// Gives the next report request time from the step count. Every step, including those
        /// above 6, yields one minute after now, while DoGetRecipientReport raises ReportStep by
        /// one on each report.
        /// </summary>
        public DateTime GetRequestReportDateSs(DateTime now, byte reportStep)
        {
            switch (reportStep)
            {
                case 0:
                    return now.AddMinutes(1.0);
                case 1:
                    return now.AddMinutes(1.0);
                case 2:
                case 3:
                    return now.AddMinutes(1.0);
                case 4:
                case 5:
                case 6:
                    return now.AddMinutes(1.0);
                default:
                    return now.AddMinutes(1.0);
            }
        }

        /// <summary>
        /// Builds the report query for one message, carrying the owning user's credentials and the
        /// id sent earlier as MESSAGEID. The template's closing tag has a space before &gt;, which
        /// XML allows.
        /// </summary>
        private string GetStatusXml(int userId, string remoteMessageId)
        {
            var sendUser = MainSystem.Context.Users.GetUser(userId);
            var gatewayUserSettings = sendUser.SettingsTcell;

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(@"
                    <VIPSMS_REPORT>
                      <USERCODE></USERCODE>
                      <PASSWORD></PASSWORD>
                      <BULKMESSAGEID></BULKMESSAGEID>
                    </VIPSMS_REPORT >
                    ");
            xmlDoc.DocumentElement.SelectSingleNode("USERCODE").InnerText = gatewayUserSettings.TELVIRIX_USERNAME;
            xmlDoc.DocumentElement.SelectSingleNode("PASSWORD").InnerText = gatewayUserSettings.TELVIRIX_PASSWORD;
            xmlDoc.DocumentElement.SelectSingleNode("BULKMESSAGEID").InnerText = remoteMessageId;

            return xmlDoc.InnerXml;
        }
        #endregion

        /// <summary>
        /// No credit request is made, and the passed settings are left untouched.
        /// </summary>
        public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
        {
        }
    }
}
