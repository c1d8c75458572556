/*
 * Sends SMS traffic to a Vodafone SOAP service and records the outcome for each recipient. Both
 * send paths, the job-based SendRecipientSS and the single-message SendRecipientBulk, follow the
 * same order. First they fold multi-part recipient entries into a DataTable with one row per
 * recipient, holding the joined text. Then they build a SOAP 1.2 envelope that wraps an inner
 * request in CDATA, POST it, and write the parsed result into each row's RemoteStatus, StatusId
 * and RemoteMsgId. The rows are then sent back through a bulk status insert. If an exception
 * occurs after the table is built, every row is marked ErrorOnSending and is still written back,
 * while report retrieval and credit handling do nothing here.
 */
#pragma warning disable 0168
#pragma warning disable 0219
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Text;
using System.Xml;
using log4net;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.Users.Configs;
using System.Linq;
using SMSCenter.SystemClasses;


namespace SMSCenter.Gateway.Gateways.VodafoneGateway
{
    
    public class VodafoneSoapVFTRGateway : GatewayBase
    {
        public const int TCKN_SEND_LIMIT = 20;

        /// <summary>
        /// These settings are read once from config in the constructor. The password goes into the
        /// SOAP header as an attribute and is masked by HideSecrets before any request is logged.
        /// </summary>
        private readonly string m_SmsServiceAddress;
        private readonly string m_ReportServiceAddress;
        private readonly string m_Username;
        private readonly string m_Password;
        private readonly string m_CompanyId;
        /// <summary>
        /// This log is separate from the base Log; the full posted envelope and the raw service
        /// response are written here on every successful round trip.
        /// </summary>
        public ILog VodafoneLog
        {
            get { return SMSCenter.SystemClasses.LogManager.VodafoneServiceLog; }
        }

        /// <summary>
        /// These two namespaces are used both to build the outgoing envelope and to register
        /// prefixes when querying the response, so the two sides must stay in step.
        /// </summary>
        private readonly string m_SoapNamespace = "http://www.w3.org/2003/05/soap-envelope";
        private readonly string m_ServiceNamespace = "http://service.bmsp.services.oksijen.com";      

        public VodafoneSoapVFTRGateway(string name, IDictionary<string, string> config, System.Threading.CancellationTokenSource cancellationTokenSource)
            : base(name, config, cancellationTokenSource)
        {
            m_SmsServiceAddress = this.config["smsServiceAddress"];
            m_ReportServiceAddress = this.config["reportServiceAddress"];
            m_Username = this.config["username"];
            m_Password = this.config["password"];
            m_CompanyId = this.config["companyId"];           
        }

        /// <summary>
        /// Each job item is sent as its own request. Because the try/catch sits inside the loop, a
        /// failure on one item does not stop the items after it.
        /// </summary>
        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            foreach (ActiveSSJobItem item in activeJob.ItemList)
            {
                // The table is built outside the try, so an exception while grouping recipients
                // escapes the loop and skips the remaining items.
                DataTable rStatusDt = GetJobItemDataTable(item); 
                // Both strings start empty so that the catch block can log whatever request or
                // response existed at the moment of failure.
                string sendXml = "";
                string postSmsResult = "";
                try
                {
                    Log.DebugFormat("OK jobprovider: SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.", item.Messg.MessageId, activeJob.GatewayName, item.RecpList.Count, 0, item.RecpList.Count);
                    sendXml = GetSendXml(item.Messg, rStatusDt);
                    postSmsResult = UploadMessageString(item.Messg.MessageTypeKey, sendXml);
                    VodafoneLog.InfoFormat("VODAFONE SendRecipientSS SMS postedXml : {0}  result : {1}", HideSecrets(sendXml), postSmsResult);
                    // The rows must be filled from the response before UpdateRemoteStatuses reads
                    // them, because the status write casts RemoteStatus to string and needs it
                    // set.
                    SetPostSmsResultDt(postSmsResult, rStatusDt);                    
                    UpdateRemoteStatuses(rStatusDt, item.Messg.MessageId);
                }
                catch (Exception ex)
                {
                    // Network errors, non-XML responses and failures of the status write itself
                    // all end up here. If UpdateRemoteStatuses throws inside the try, it runs a
                    // second time here with error statuses.
                    SetSendErrorResultDt(rStatusDt);                   
                    Log.Warn("Vodafone SendRecipientSS Unknown Exception ! MessageId:" + item.Messg.MessageId.ToString() + " req: " + HideSecrets(sendXml) + 
                        " resp: " + postSmsResult, ex);
                    UpdateRemoteStatuses(rStatusDt, item.Messg.MessageId);
                }
            }
        }
        /// <summary>
        /// The response describes the whole request, so one outcome is applied to every row in the
        /// table. With XmlResolver set to null, no external entities or DTDs are fetched while
        /// parsing, and LoadXml throws on a non-XML body, which the caller's catch handles.
        /// </summary>
        private void SetPostSmsResultDt(string _response, DataTable _jobItemDt)
        {
            XmlDocument xmlResult = new XmlDocument();
            xmlResult.XmlResolver = null;
            xmlResult.LoadXml(_response);
            XmlNamespaceManager ns = new XmlNamespaceManager(xmlResult.NameTable);
            ns.AddNamespace("soapenv", m_SoapNamespace);
            ns.AddNamespace("ns", m_ServiceNamespace);
            ns.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");

            // Only the response element is namespace-qualified; return, result, smsJobId and
            // errorName are matched as unqualified children.
            var result = xmlResult.SelectSingleNode("//ns:sendSmsDeliveryResponse/return/result", ns);
            var smsJobId = xmlResult.SelectSingleNode("//ns:sendSmsDeliveryResponse/return/smsJobId", ns);
            var errorName = xmlResult.SelectSingleNode("//ns:sendSmsDeliveryResponse/return/errorName", ns);              

            // Success needs the exact, case-sensitive text SUCCESS; a missing result node or any
            // other value takes the rejection branch.
            if (result != null && result.InnerText.Equals("SUCCESS"))
            {
                // On success, the service job id replaces the locally generated RemoteMsgId on
                // every row, and an absent smsJobId gives an empty string.
                var remoteMsgId = (smsJobId != null ? smsJobId.InnerText : null) ?? "";
                
                foreach (DataRow jobItemDr in _jobItemDt.Rows)
                {                    
                    jobItemDr["RemoteStatus"] = "SUCCESS";
                    jobItemDr["StatusId"] = (int)RecipientStatus.Enroute;
                    jobItemDr["RemoteMsgId"] = remoteMsgId;
                }
            }
            else
            {
                // On rejection, RemoteMsgId keeps the locally generated value, and RemoteStatus
                // falls back to "Unknown error" when no errorName is returned.
                var remoteStatus = (errorName != null ? errorName.InnerText : null) ?? "Unknown error";
                foreach (DataRow jobItemDr in _jobItemDt.Rows)
                {
                    jobItemDr["RemoteStatus"] = remoteStatus;
                    jobItemDr["StatusId"] = (int)RecipientStatus.Rejected;
                }
            }
        }
        /// <summary>
        /// The outer SOAP envelope is built by hand, while the sendMessage request travels as CDATA
        /// text inside messageRequestXml. Every inserted value is HTML-encoded, which turns "&gt;"
        /// into "&amp;gt;", so no value can close the CDATA section early.
        /// </summary>
        private string GetSendXml(Message message, DataTable jobItemDt)
        {
            bool isPersonalized = message.IsPersonalized;

            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<soap:Envelope xmlns:soap=\"" + m_SoapNamespace + "\" xmlns:ser=\"" + m_ServiceNamespace + "\">");
            builder.AppendLine("   <soap:Header>");
            builder.AppendLine("      <ser:Authentication ser:user=\"" + WebUtility.HtmlEncode(m_Username) + "\" ser:password=\"" + WebUtility.HtmlEncode(m_Password) + "\"  />");
            builder.AppendLine("   </soap:Header>");
            builder.AppendLine("   <soap:Body>");            
            builder.AppendLine("      <ser:sendSmsDelivery>");
            builder.AppendLine(" <messageRequestXml><![CDATA[");
            builder.AppendLine("            <sendMessage>");
            builder.AppendLine("               <companyId>" + WebUtility.HtmlEncode(m_CompanyId) + "</companyId>");
            builder.AppendLine("               <originator>" + WebUtility.HtmlEncode(message.FromName) + "</originator>");
            builder.AppendLine("               <sendVia>MSISDN</sendVia>");
            // IsNotification is a string. Null or empty keeps BILGILENDIRME, exactly "true" also
            // gives BILGILENDIRME, and any other text, such as "True" or "false", gives REKLAM.
            string iysMessageType = "BILGILENDIRME";
            if (!string.IsNullOrEmpty(message.IsNotification))
            {
                iysMessageType = message.IsNotification.Equals("true") ? "BILGILENDIRME" : "REKLAM";
            }
            builder.AppendLine("               <iysMessageType>" + iysMessageType + "</iysMessageType>");
            // In the non-personalized case, the first row's text is sent once as the broadcast and
            // the other rows' texts are ignored. An empty table produces no broadcast element and
            // an empty receiverList.
            if (!isPersonalized && jobItemDt.Rows.Count > 0)
            {
                builder.AppendLine("               <broadcastMessage>" + WebUtility.HtmlEncode((string)jobItemDt.Rows[0]["Text"]) + "</broadcastMessage>");
            }
            builder.AppendLine("               <receiverList>");
            foreach (DataRow jobItemDr in jobItemDt.Rows)
            {
                // In the personalized case, each receiver carries its own joined text next to its
                // number.
                if (isPersonalized)
                {
                    builder.AppendLine("                  <receiver><msisdn>" + WebUtility.HtmlEncode((string)jobItemDr["FixedAddress"]) + "</msisdn>");
                    builder.AppendLine("                     <personalizedMessage>" + WebUtility.HtmlEncode((string)jobItemDr["Text"]) + "</personalizedMessage>");
                    builder.AppendLine("                  </receiver>");
                }
                else
                {
                    builder.AppendLine("                  <receiver><msisdn>" + WebUtility.HtmlEncode((string)jobItemDr["FixedAddress"]) + "</msisdn>");
                    builder.AppendLine("                  </receiver>");
                }
            }
            builder.AppendLine("               </receiverList>");
            builder.AppendLine("            </sendMessage>");
            builder.AppendLine("         ]]></messageRequestXml>");
            builder.AppendLine("      </ser:sendSmsDelivery>");
            builder.AppendLine("   </soap:Body>");
            builder.AppendLine("</soap:Envelope>");
            return builder.ToString();
        }       

        /// <summary>
        /// The replacement matches the attribute text exactly as GetSendXml writes it, including
        /// the encoded password. A change to the header format would therefore leave the password
        /// visible in logs. An empty password returns the text unchanged.
        /// </summary>
        private string HideSecrets(string text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(m_Password))
            {
                return text;
            }
            return text.Replace("ser:password=\"" + WebUtility.HtmlEncode(m_Password) + "\"", "ser:password=\"***\"");
        }
        
        /// <summary>
        /// Builds one MessageStatus per row and writes the whole list in a single bulk call tagged
        /// with this gateway's Name. All four dates on a row share one UTC timestamp.
        /// </summary>
        private void UpdateRemoteStatuses(DataTable _jobItemDt, int messageId)
        {
            var messageStatusList = new List<MessageStatus>();
            foreach (DataRow jobItemDr in _jobItemDt.Rows)
            {
                DateTime currentDate = DateTime.UtcNow;

                // RemoteStatus is cut to 50 characters, so a 60-character errorName keeps its
                // first 50. StatusId goes from int to string and back to the enum through
                // Enum.Parse, so 3 becomes the member whose value is 3.
                MessageStatus messageStatus = new MessageStatus
                {
                    MessageId = (int)jobItemDr["MessageId"],
                    OrderId = (int)jobItemDr["OrderId"],
                    StatusDate = currentDate,
                    OutDate = currentDate,
                    RemoteStatus = !String.IsNullOrEmpty((string)jobItemDr["RemoteStatus"]) ? ((((string)jobItemDr["RemoteStatus"]).Length > 50) ? ((string)jobItemDr["RemoteStatus"]).Substring(0, 50) : (string)jobItemDr["RemoteStatus"]) : (string)jobItemDr["RemoteStatus"],
                    SequenceId = "",
                    RemoteMsgId = (string)jobItemDr["RemoteMsgId"],
                    Status = (RecipientStatus)Enum.Parse(typeof(RecipientStatus), ((int)jobItemDr["StatusId"]).ToString()),
                    RequestReportDate = currentDate,
                    OutRequestDate = currentDate,
                    PackId = (int)jobItemDr["PackId"],
                    UpdateType = EMessageStatusUpdateType.PackId
                };

                messageStatusList.Add(messageStatus);
            }

            MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(messageStatusList, this.Name);                      
        }
        /// <summary>
        /// Handles one message with the same build, send, parse and update order as
        /// SendRecipientSS. Here too the table is built before the try, so grouping failures
        /// propagate to the caller.
        /// </summary>
        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            DataTable rStatusDt = GetMessageDataTable(message, recipients);

            string sendXml = "";
            string postSmsResult = "";
            try
            {

                Log.DebugFormat("OK jobprovider: SendRecipientBulk item, MessageId: {0} Queued Recipients: {1}.", message.MessageId, recipients.Count);

                sendXml = GetSendXml(message, rStatusDt);
                postSmsResult = UploadMessageString(message.MessageTypeKey, sendXml);
                VodafoneLog.InfoFormat("VODAFONE SendRecipientBulk SMS postedXml : {0}  result : {1}", HideSecrets(sendXml), postSmsResult);                
                SetPostSmsResultDt(postSmsResult, rStatusDt);               
                UpdateRemoteStatuses(rStatusDt, message.MessageId);
            }
            catch (Exception ex)
            {
                SetSendErrorResultDt(rStatusDt);                
                Log.Warn("Vodafone SendRecipientBulk Unknown Exception ! MessageId:" + message.MessageId.ToString() + " req:" + HideSecrets(sendXml) + " resp:" + postSmsResult, ex);
                UpdateRemoteStatuses(rStatusDt, message.MessageId);
            }
        }
        /// <summary>
        /// The content type application/soap+xml marks SOAP 1.2, which matches the envelope
        /// namespace. A new WebClient is created on every call, and an HTTP error status surfaces
        /// as a WebException, which the caller's catch handles.
        /// </summary>
        private string UploadMessageString(string messageTypekey, string _sendXml)
        {
            var client = new WebClient {
                Encoding = System.Text.Encoding.UTF8,
                Headers =
                {
                    { "Content-Type", "application/soap+xml;charset=UTF-8" }
                }
            };
            return client.UploadString(m_SmsServiceAddress, "POST", _sendXml); 
        }
        /// <summary>
        /// Multi-part messages arrive as consecutive entries. At an entry with PartId 1, the loop
        /// advances i through the next PartCount-1 entries by position, without checking their
        /// PartId or OrderId, and joins their PartText. For example, entries A1 (PartCount 3), A2,
        /// A3, B1 (PartCount 1) give rows "A1A2A3" and "B1", with i left at 2 before the outer
        /// increment. If the list ends mid-group, the row is still added with partial text.
        /// </summary>
        private DataTable GetJobItemDataTable(ActiveSSJobItem _jobItem)
        {
            DataTable statusDt = GetRecipientStatusDt();

            for (var i = 0; i < _jobItem.RecpList.Count; i++)
            {
                Recipient rItem = _jobItem.RecpList.ElementAt(i);

                if (rItem.PartId == 1)
                {
                    DataRow newDr = statusDt.NewRow();
                    newDr["MessageId"] = rItem.MessageId;
                    newDr["OrderId"] = rItem.OrderId;
                    newDr["PackId"] = rItem.PackId;
                    newDr["StatusId"] = (int)rItem.Status;
                    newDr["FixedAddress"] = rItem.FixedAddress;
                    // This placeholder id is stored up front so every row has a RemoteMsgId, even
                    // when the send fails or the response carries no job id.
                    newDr["RemoteMsgId"] = GenerateLongUniqueNumericId(rItem.MessageId, rItem.OrderId).ToString();

                    string fullText = "";
                    for (int itemSeq = 1; itemSeq <= rItem.PartCount; itemSeq++)
                    {
                        if (itemSeq > 1)
                        {
                            i++;
                            if (i >= _jobItem.RecpList.Count)
                            {
                                break;
                            }
                            rItem = _jobItem.RecpList.ElementAt(i);
                        }
                        fullText += rItem.PartText;
                    }
                    newDr["Text"] = fullText;
                    statusDt.Rows.Add(newDr);
                }
                else
                {
                    // An entry that is not the start of a group and was not consumed by one is
                    // recorded at once as ErrorOnSending and gets no row in the table.
                    MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(new MessageStatus
                                                                                    {
                                                                                        MessageId = rItem.MessageId,
                                                                                        OrderId = rItem.OrderId,
                                                                                        Status = RecipientStatus.ErrorOnSending,
                                                                                        StatusDate = DateTime.UtcNow,
                                                                                        ConnectionId = 0
                                                                                    });
                }
            }
            return statusDt;
        }
        
        /// <summary>
        /// Groups entries the same way as GetJobItemDataTable, but handles incomplete groups and
        /// stray parts by putting them back in the queue instead of failing them.
        /// </summary>
        private DataTable GetMessageDataTable(Message message, ICollection<Recipient> _rList)
        {
            DataTable statusDt = GetRecipientStatusDt();

            for (var i = 0; i < _rList.Count; i++)
            {
                Recipient rItem = _rList.ElementAt(i);
                if (rItem.PartId == 1)
                {
                    DataRow newDr = statusDt.NewRow();
                    newDr["MessageId"] = rItem.MessageId;
                    newDr["OrderId"] = rItem.OrderId;
                    newDr["PackId"] = rItem.PackId;
                    newDr["StatusId"] = (int)rItem.Status;
                    newDr["FixedAddress"] = rItem.FixedAddress;
                    newDr["RemoteMsgId"] = GenerateLongUniqueNumericId(rItem.MessageId, rItem.OrderId).ToString();

                    // If a group would run past the end, that recipient and every entry after it
                    // are reset to Wait/OnQueu, and i reaches Count, which ends the outer loop.
                    // For example, with 5 entries and a PartCount of 3 at i=3, the sum 6 exceeds
                    // 5, so entries 3 and 4 go back to the queue.
                    if ((i + rItem.PartCount) > _rList.Count)
                    {
                        for (; i < _rList.Count; i++)
                        {
                            Recipient notSendedRecipient = _rList.ElementAt(i);
                            var notSendedMessageStatus = new MessageStatus
                                                         {
                                                             MessageId = notSendedRecipient.MessageId,
                                                             OrderId = notSendedRecipient.OrderId,
                                                             StatusDate = DateTime.UtcNow,
                                                             Status =  RecipientStatus.Wait,
                                                             UpdateType = EMessageStatusUpdateType.OnQueu,
                                                             RemoteMsgId = "",
                                                             RemoteStatus = ""                                                             
                                                         };
                            MainSystem.Context.Gateway.Messages.UpdateBulkRecipientStatus(notSendedMessageStatus);
                        }
                    }
                    else
                    {
                        String fullText = "";
                        for (int itemSeq = 1; itemSeq <= rItem.PartCount; itemSeq++)
                        {
                            if (itemSeq > 1)
                            {
                                i++;
                                if (i >= _rList.Count)
                                {
                                    break;
                                }
                                rItem = _rList.ElementAt(i);
                            }
                            fullText += rItem.PartText;
                        }
                        newDr["Text"] = fullText;
                        statusDt.Rows.Add(newDr);
                    }
                }
                else
                {
                    // A stray part whose PartId is not 1 is returned to the queue as Wait here,
                    // whereas the job path marks it ErrorOnSending.
                    var notSendedMessageStatus = new MessageStatus
                                                 {
                                                     MessageId = rItem.MessageId,
                                                     OrderId = rItem.OrderId,
                                                     StatusDate = DateTime.UtcNow,
                                                     Status = RecipientStatus.Wait,
                                                     UpdateType = EMessageStatusUpdateType.OnQueu,
                                                     RemoteMsgId = "",
                                                     RemoteStatus = ""
                                                 };
                    MainSystem.Context.Gateway.Messages.UpdateBulkRecipientStatus(notSendedMessageStatus);
                }
            }

            return statusDt;
        }
       
        /// <summary>
        /// These column names are the keys every other method reads by name and casts by type, so
        /// renaming or retyping one breaks those casts at run time.
        /// </summary>
        private DataTable GetRecipientStatusDt()
        {
            DataTable trackResultDt = new DataTable
            {
                Columns = {
                    {"MessageId", typeof (int)},
                    {"OrderId", typeof (int)},
                    {"PackId", typeof (int)},
                    {"StatusId", typeof (int)},
                    {"RemoteMsgId", typeof (string)},
                    {"FixedAddress", typeof (string)},
                    {"Text", typeof (string)},
                    {"RemoteStatus", typeof (string)},
                    {"RequestReportDate", typeof (DateTime)}
                }
            };
            
            return trackResultDt;
        }
        /// <summary>
        /// Joins orderId, messageId and the local time in the format "fssmmHHddMMyyyy" (15 digits),
        /// then cuts the result to 18 digits so it always fits in a long. With orderId 12 and
        /// messageId 345, the string has 20 digits, and the last two digits of the year are
        /// dropped.
        /// </summary>
        private long GenerateLongUniqueNumericId(int messageId, int orderId)
        {
            String sId = orderId.ToString() + messageId.ToString() + DateTime.Now.ToString("fssmmHHddMMyyyy");
            sId = sId.Length > 18 ? sId.Substring(0, 18) : sId;
            return long.Parse(sId);
        }
       
        /// <summary>
        /// Only the status columns are changed. RemoteMsgId keeps the generated placeholder, which
        /// UpdateRemoteStatuses then writes along with the error.
        /// </summary>
        private void SetSendErrorResultDt(DataTable _jobItemDt)
        {
            foreach (DataRow jobItemDr in _jobItemDt.Rows)
            {
                jobItemDr["RemoteStatus"] = "ErrorOnSending";
                jobItemDr["StatusId"] = (int)RecipientStatus.ErrorOnSending;
            }
        }
        
        public override bool CanRequestReports
        {
            get
            {
                return true;
            }
        }
        public override void GetRecipientReport()
        {
            // No report receiving for Vodafone SOAP gateway.
        }
        private void doGetRecipientReport(ICollection<Recipient> recipients)
        { }
        
        
        private void ProcessReportResponse(string response, List<Recipient> recipients)
        {}
        public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
        {
            // No credit operations for Vodafone SOAP gateway.
            return;
        }
        protected override void stop()
        {
            base.stop();
        }
    }
}
