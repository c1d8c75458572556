/*
 * Sends bulk MMS jobs to a remote SOAP service and later pulls delivery reports for them back into
 * recipient status rows. Each send first builds a DataTable of the recipients, logs in with the
 * message owner's account to get a token, posts one SendBulkMmsRequest, stamps every row with the
 * returned job id and status 200, then logs out. Every SOAP call goes through
 * CallServiceAndGetResponse, which wraps a request fragment in a fixed envelope and posts it to
 * the configured service address. The reporting pass asks the service for a report URL per job,
 * keeps that URL in the message header, then downloads and parses the comma-separated report into
 * status rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Transactions;
using System.Xml;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.MessageTypes.Internals;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.Users.Configs;


namespace SMSCenter.Gateway.Gateways.TelvirixCorp
{
    public class TelvirixCorpMMSGateway : GatewayBase
    {
        /// <summary>
        /// Endpoint for every SOAP call, read once from the "serviceAddress" config entry in the
        /// constructor and used by CreateWebRequest.
        /// </summary>
        private readonly string m_ServiceAddress;

        public log4net.ILog TelvirixCorpLog
        {
            get { return LogManager.TelvirixCorpLog; }
        }

        public TelvirixCorpMMSGateway(string name, IDictionary<string, string> config,
            CancellationTokenSource cancellationTokenSource)
            : base(name, config, cancellationTokenSource)
        {
            m_ServiceAddress = this.config["serviceAddress"];
        }

        /// <summary>
        /// Does nothing for this gateway; no credit result is recorded here.
        /// </summary>
        public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
        {
        }

        /// <summary>
        /// Handles each job item on its own, so a failure in one item marks only that item's
        /// recipients and the loop carries on with the next. For each item the order is login,
        /// send, update statuses, logout; the token is used only between login and logout.
        /// </summary>
        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            foreach (ActiveSSJobItem item in activeJob.ItemList)
            {
                // The table is built before the try so the catch block can still mark these same
                // rows with the error status.
                DataTable jobItemDt = GetJobItemDataTable(item.RecpList);
                try
                {
                    // The cycle part of the log line is fixed at 0 out of the recipient count; no
                    // batching happens in this method.
                    TelvirixCorpLog.DebugFormat(
                        "OK jobprovider: MMS SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.",
                        item.Messg.MessageId, activeJob.GatewayName, item.RecpList.Count, 0, item.RecpList.Count);
                    UserSettingsTcell userSettingsTcell = MainSystem.Context.Users.GetUser(item.Messg.UserId).SettingsTcell;
                    string loginToken = LoginMMSSoapService(userSettingsTcell);
                    // LoginMMSSoapService returns null on any login failure, so an empty token is
                    // taken as an unusable account rather than raised as an exception.
                    if (!string.IsNullOrEmpty(loginToken))
                    {
                        // SendMMSSoapService has no catch of its own, so a failed or unparsable
                        // send throws into the catch below and every row of this item gets the
                        // ErrorOnSending status.
                        int _jobId = SendMMSSoapService(loginToken, item.Messg, item.RecpList);
                        UpdateRemoteStatuses(jobItemDt, item.Messg.MessageId, _jobId);
                        LogoutMMSSoapService(loginToken);
                    }
                    else
                    {

                        // In this branch nothing has been sent, so all rows are written with
                        // status 207 and the "Invalid MMS Account" text in one call.
                        SetSendErrorResultDt(jobItemDt, "Invalid MMS Account");
                        MainSystem.Context.Gateway.Messages.UpdateRecipientStatusWithDt(jobItemDt, Name);
                    }


                }
                catch (Exception Ex)
                {
                    SetSendErrorResultDt(jobItemDt);
                    TelvirixCorpLog.Warn(
                        "Telvirix MMS SendRecipientSS Unknown Exception ! MessageId:" +
                        item.Messg.MessageId, Ex);

                    MainSystem.Context.Gateway.Messages.UpdateRecipientStatusWithDt(jobItemDt, Name);
                }

            }
        }

        /// <summary>
        /// Marks every row of the table as failed with status 207 and an empty remote id. When no
        /// remoteStatus text is passed, or the text is empty, the rows get "ErrorOnSending".
        /// </summary>
        private void SetSendErrorResultDt(DataTable _jobItemDt, string remoteStatus = null)
        {
            foreach (DataRow row in _jobItemDt.Rows)
            {
                row["RemoteStatus"] = string.IsNullOrEmpty(remoteStatus) ? "ErrorOnSending" : remoteStatus;
                row["StatusId"] = 207;
                row["RemoteMsgId"] = "";
            }
        }

        /// <summary>
        /// Builds one row per recipient with only MessageId, OrderId, PackId, FixedAddress and Text
        /// filled in. StatusId, RemoteMsgId, RemoteStatus and RequestReportDate stay DBNull until
        /// SetSendErrorResultDt or UpdateRemoteStatuses fills them. This class does not set
        /// GatewayName or Guid.
        /// </summary>
        private DataTable GetJobItemDataTable(ICollection<Recipient> _rList)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("MessageId", typeof(int));
            dt.Columns.Add("OrderId", typeof(int));
            dt.Columns.Add("PackId", typeof(int));
            dt.Columns.Add("StatusId", typeof(int));
            dt.Columns.Add("RemoteMsgId", typeof(string));
            dt.Columns.Add("GatewayName", typeof(string));
            dt.Columns.Add("Guid", typeof(Guid));
            dt.Columns.Add("FixedAddress", typeof(string));
            dt.Columns.Add("Text", typeof(string));
            dt.Columns.Add("RemoteStatus", typeof(string));
            dt.Columns.Add("RequestReportDate", typeof(DateTime));
            foreach (Recipient r in _rList)
            {
                DataRow newRow = dt.NewRow();
                newRow["MessageId"] = r.MessageId;
                newRow["OrderId"] = r.OrderId;
                newRow["PackId"] = r.PackId;
                newRow["FixedAddress"] = r.FixedAddress;
                newRow["Text"] = r.Text;
                dt.Rows.Add(newRow);
            }
            return dt;
        }


        /// <summary>
        /// Records a successful submission: every row gets status 200, an empty remote status and
        /// the remote job id as its RemoteMsgId, so all recipients of one send share the same
        /// RemoteMsgId. The reporting pass later groups them by that id. The messageId argument is
        /// not used.
        /// </summary>
        private void UpdateRemoteStatuses(DataTable _dt, int messageId, int _jobId)
        {
            foreach (DataRow row in _dt.Rows)
            {
                row["RemoteStatus"] = "";
                row["StatusId"] = 200;
                row["RemoteMsgId"] = (_jobId).ToString();
                // Adding (23 - current hour) hours moves the time to 23:mm:ss of the current UTC
                // day, keeping minutes and seconds. For example, 14:37 UTC plus 9 hours gives
                // 23:37 the same day. GetRecipientReport later passes this value as the end of the
                // report range.
                row["RequestReportDate"] = DateTime.UtcNow.AddHours(23 - DateTime.UtcNow.Hour); ;
            }
            MainSystem.Context.Gateway.Messages.UpdateRecipientStatusWithDt(_dt, Name);
        }


        /// <summary>
        /// Same login, send, update and logout sequence as SendRecipientSS, but for one message and
        /// its recipient collection in a single call. Errors are handled the same way: an empty
        /// token gives "Invalid MMS Account", and an exception gives "ErrorOnSending".
        /// </summary>
        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            DataTable jobItemDt = GetJobItemDataTable(recipients);
            try
            {

                TelvirixCorpLog.DebugFormat(
                    "OK jobprovider: MMS SendRecipientBulk item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2}",
                    message.MessageId, Name, recipients.Count);
                UserSettingsTcell userSettingsTcell = MainSystem.Context.Users.GetUser(message.UserId).SettingsTcell;
                string loginToken = LoginMMSSoapService(userSettingsTcell);
                if (!string.IsNullOrEmpty(loginToken))
                {
                    int _jobId = SendMMSSoapService(loginToken, message, recipients.ToList());
                    UpdateRemoteStatuses(jobItemDt, message.MessageId, _jobId);
                    LogoutMMSSoapService(loginToken);
                }
                else
                {
                    SetSendErrorResultDt(jobItemDt, "Invalid MMS Account");
                    MainSystem.Context.Gateway.Messages.UpdateRecipientStatusWithDt(jobItemDt, Name);
                }

            }
            catch (Exception Ex)
            {
                SetSendErrorResultDt(jobItemDt);
                TelvirixCorpLog.Warn(
                    "Telvirix MMS SendRecipientBulk Unknown Exception ! MessageId:" +
                    message.MessageId, Ex);
                MainSystem.Context.Gateway.Messages.UpdateRecipientStatusWithDt(jobItemDt, Name);
            }
        }


        /// <summary>
        /// Always false for this gateway, even though GetRecipientReport is implemented below.
        /// </summary>
        public override bool CanRequestReports
        {
            get { return false; }
        }

        /// <summary>
        /// One reporting pass over jobs selected by gateway name, the statuses 200 and 201, and the
        /// MMS message type. Each job row is handled inside its own try, so one bad job is logged
        /// and the rest still run.
        /// </summary>
        public override void GetRecipientReport()
        {
            try
            {
                DataTable dt = MainSystem.Context.Gateway.Messages.GetTelvirixMMSJobIdForReporting(Name, 200, 201, MMSMessageType.TypeId);
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        int messageId = (int)row["MessageId"];
                        Message message = MainSystem.Context.Gateway.Messages.GetMessage(messageId);
                        string url = "";
                        // The report URL is requested only once per message and then cached in the
                        // message header. Later passes read it back from the header and skip the
                        // CreateReportRequest call.
                        if (!message.Header.AllKeys.Contains("MmsReportUrl"))
                        {
                            // The report range runs from the row's StatusDate to the
                            // RequestReportDate that UpdateRemoteStatuses set when the job was
                            // sent.
                            url = GetMMSReportUrl((int)row["UserId"],
                                (string)row["RemoteMsgId"],
                                   (DateTime)row["StatusDate"],
                                 (DateTime)row["RequestReportDate"]);

                            // An empty or null URL is not stored, so the next pass asks the
                            // service again.
                            if (!string.IsNullOrEmpty(url))
                            {
                                message.Header.Add("MmsReportUrl", url);
                                MainSystem.Context.Gateway.Messages.UpdateMessageHeader(message);
                            }
                        }
                        else
                        {
                            url = message.Header["MmsReportUrl"];
                        }

                        // If the URL is empty, ParseMMSReportUrl returns null, which also leads to
                        // the wait-report branch below.
                        DataTable resp = ParseMMSReportUrl(url, (string)row["RemoteMsgId"]);
                        if (resp != null && resp.Rows.Count > 0)
                        {
                            // Results are written by RemoteMsgId. Each parsed row carries the
                            // recipient address that identifies which recipient it belongs to.
                            MainSystem.Context.Gateway.Messages.UpdateRecipientMMSReportStatusWithDt(resp,
                                (string)row["RemoteMsgId"]);
                        }
                        else
                        {
                            // When no report lines came back, or the download or parse failed, the
                            // job's recipients are put back to wait for a later pass.
                            MainSystem.Context.Gateway.Messages.UpdateBackTelvirixMMSRecipientsToWaitReport(Name,
                                (string)row["RemoteMsgId"]);
                        }
                        TelvirixCorpLog.InfoFormat("TelvirixCorpReporterThread UserId:{0}  RemoteMessageId:{1}", (int)row["UserId"],
                                (string)row["RemoteMsgId"]);
                    }
                    catch (Exception RowEx)
                    {
                        TelvirixCorpLog.Error("", RowEx);
                    }
                }
            }
            catch (Exception Ex)
            {
                // A failure outside the per-job handling, such as loading the job list, ends this pass.
                TelvirixCorpLog.Error("", Ex);
            }


        }

        /// <summary>
        /// Builds a fresh POST request for each attempt, because an HttpWebRequest can be sent only
        /// once. Headers.Add with a "name:value" string adds a header named SOAP whose value is
        /// Action.
        /// </summary>
        public HttpWebRequest CreateWebRequest()
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(m_ServiceAddress);
            webRequest.Headers.Add(@"SOAP:Action");
            webRequest.ContentType = "text/xml;charset=\"utf-8\"";
            webRequest.Accept = "text/xml";
            webRequest.Method = "POST";
            return webRequest;
        }

        /// <summary>
        /// Inserts the fragment into the envelope as raw markup. The fragment must therefore be
        /// well-formed XML with the typ prefix, or LoadXml throws. Callers escape user values with
        /// SecurityElement.Escape before building the fragment.
        /// </summary>
        private XmlDocument GetSoapEnvelope(string _parameters)
        {
            XmlDocument soapEnvelopeDocument = new XmlDocument();
            soapEnvelopeDocument.LoadXml(@"<?xml version=""1.0"" encoding=""utf-8""?>
                        <soapenv:Envelope xmlns:soapenv=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:typ=""http://smartads.telenity.com/types"">    
                        <soapenv:Header/>    
                        <soapenv:Body>       
                            " + _parameters + @"
                        </soapenv:Body> 
                        </soapenv:Envelope> ");
            return soapEnvelopeDocument;
        }

        /// <summary>
        /// The default path allows 19 attempts; it is used for login, logout and report URL
        /// requests.
        /// </summary>
        private WebResponse CallServiceAndGetResponse(string _parameters)
        {
            return CallServiceAndGetResponse(_parameters, 19);
        }

        private WebResponse CallServiceAndGetResponse(string _parameters, int controlIndex)
        {
            // Up to controlIndex attempts with no delay between them; after the last failure null is
            // returned, and callers that open a using block on it then fail on GetResponseStream
            // and land in their own catch.
            while (controlIndex > 0)
            {
                // The counter is lowered before the try, so an attempt that throws still counts
                // toward the limit.
                controlIndex--;
                try
                {
                    HttpWebRequest webRequest = CreateWebRequest();
                    XmlDocument soapEnvelopeDocument = GetSoapEnvelope(_parameters);


                    using (Stream stream = webRequest.GetRequestStream())
                    {
                        soapEnvelopeDocument.Save(stream);
                    }

                    WebResponse response = webRequest.GetResponse();
                    return response;
                }
                catch (Exception Ex)
                {
                    // The password element is masked before the fragment is logged, so failed
                    // login attempts do not write credentials to the log.
                    TelvirixCorpLog.Error("CallServiceAndGetResponse Exception parameter : " + Regex.Replace(_parameters, "<typ:password>.*?</typ:password>", "<typ:password>***</typ:password>", RegexOptions.Singleline), Ex);
                }
            }
            return null;
        }
        /// <summary>
        /// Logs in with the user's MMS username and password and returns the text of the first
        /// "token" element in the response. It returns null if the call fails, the response is not
        /// XML, or it has no token element, because the catch swallows the exception.
        /// </summary>
        public string LoginMMSSoapService(UserSettingsTcell userSettingsTcell)
        {
            string result = null;
            string parameter = @" <typ:LoginRequest>            
                                        <typ:username>" + SecurityElement.Escape(userSettingsTcell.TELVIRIX_MMS_USERNAME) + @"</typ:username>          
                                        <typ:password>" + SecurityElement.Escape(userSettingsTcell.TELVIRIX_MMS_PASSWORD) + @"</typ:password>       
                                    </typ:LoginRequest>";
            // Only the username goes into this log text; the parameter holding the password is not
            // logged here.
            string logParameter = "LoginRequest username: " + userSettingsTcell.TELVIRIX_MMS_USERNAME;
            try
            {
                using (WebResponse response = CallServiceAndGetResponse(parameter))
                {
                    // If all attempts failed, the response is null. Using a null is allowed, but
                    // GetResponseStream then throws and the catch below returns null.
                    using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                    {
                        string soapResult = rd.ReadToEnd();
                        TelvirixCorpLog.InfoFormat("LoginMMSSoapService parameter : {0}  result:{1} ", logParameter, soapResult);
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(soapResult);
                        result = xmlDocument.GetElementsByTagName("token").Item(0).InnerText;
                        TelvirixCorpLog.InfoFormat("LoginMMSSoapService token:{0}", result);
                    }
                }
            }
            catch (Exception Ex)
            {
                TelvirixCorpLog.Error("LoginMMSSoapService Exception parameter : " + logParameter, Ex);
            }
            return result;
        }


        /// <summary>
        /// Ends the session for the token. Any failure is only logged, so a logout problem never
        /// changes the send result already written by the caller.
        /// </summary>
        public void LogoutMMSSoapService(string token)
        {
            string parameter = @" <typ:LogoutRequest>         
                                        <typ:token>" + SecurityElement.Escape(token) + @"</typ:token>       
                                    </typ:LogoutRequest> ";
            try
            {
                using (WebResponse response = CallServiceAndGetResponse(parameter))
                {
                    using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                    {
                        string soapResult = rd.ReadToEnd();
                        TelvirixCorpLog.InfoFormat("LogoutMMSSoapService parameter : {0}  result:{1} ", parameter, soapResult);
                    }
                }
            }
            catch (Exception Ex)
            {
                TelvirixCorpLog.Error("LogoutMMSSoapService Exception, parameter : " + parameter, Ex);
            }
        }

        /// <summary>
        /// Posts one bulk job for all recipients and returns the service's job id. Only one attempt
        /// is made, so a failed post is not sent again. Exceptions from the call, the XML load or
        /// int.Parse go back to the caller.
        /// </summary>
        public int SendMMSSoapService(string token, Message message, List<Recipient> recipientList)
        {
            int result = 0;
            // The TelvirixSlide header value is inserted into the job element without escaping, so
            // it must already be a well-formed XML fragment.
            string telvirixSlide = message.Header["TelvirixSlide"];
            StringBuilder sbInlineList = new StringBuilder();
            foreach (var recipient in recipientList)
            {
                sbInlineList.AppendFormat("<typ:msisdn>{0}</typ:msisdn>", SecurityElement.Escape(recipient.FixedAddress));
            }
            // When the expiry is exactly one day after the send date, the job expires at 22:00 on
            // the send day, using the date part of SendDate. For example, a send at 09:15 with
            // expiry 09:15 the next day gives 22:00 the same day. Otherwise ExpireDate is
            // converted to local time.
            DateTime expiryTime = message.ExpireDate == message.SendDate.AddDays(1) ? new DateTime(message.SendDate.Year, message.SendDate.Month, message.SendDate.Day).AddHours(22) : message.ExpireDate.ToLocalTime();

            // startTime is the current local time, not the message's SendDate. The recipient type
            // "BIREYSEL" is the only value that sets privateEnabled to true.
            string parameter = @" <typ:SendBulkMmsRequest>
                                         <typ:token>" + SecurityElement.Escape(token) + @"</typ:token>
                                         <typ:inlineList>
                                            " + sbInlineList.ToString() + @"
                                         </typ:inlineList>
                                         <typ:job>
                                             <typ:from>" + SecurityElement.Escape(message.FromName) + @"</typ:from>
                                             <typ:startTime>" + (String.Format("{0:yyyy-MM-ddTHH:mm:ss}", DateTime.Now)) + @"</typ:startTime>
                                             <typ:expiryTime>" + (String.Format("{0:yyyy-MM-ddTHH:mm:ss}", expiryTime)) + @"</typ:expiryTime>
                                             <typ:maxRetryCount>0</typ:maxRetryCount>
                                             <typ:offnetEnabled>true</typ:offnetEnabled>
                                             <typ:subject>" + SecurityElement.Escape(message.Subject) + @"</typ:subject>
                                            <typ:announcementEnabled>" + message.IsNotification + @"</typ:announcementEnabled>
                                            <typ:privateEnabled>" + (message.RecipientType == "BIREYSEL" ? "true" : "false") + @"</typ:privateEnabled>
                                            <typ:brandCode>" + SecurityElement.Escape(message.BrandCode) + @"</typ:brandCode>
                                             <typ:trackForwards>false</typ:trackForwards>
                                             " + telvirixSlide + @"
                                        </typ:job>
                                    </typ:SendBulkMmsRequest>";

            TelvirixCorpLog.InfoFormat("SendMMSSoapService messageID : {0}  parameters:{1}   token:{2}", message.MessageId, parameter, token);
            using (WebResponse response = CallServiceAndGetResponse(parameter, 1))
            {
                using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                {
                    string soapResult = rd.ReadToEnd();
                    TelvirixCorpLog.InfoFormat("SendMMSSoapService messageID:{2} parameter : {0}  result:{1} ", parameter, soapResult, message.MessageId);
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(soapResult);
                    // The job id must be the text of the first "jobId" element and must parse as
                    // an int. This value becomes every recipient's RemoteMsgId.
                    result = int.Parse(xmlDocument.GetElementsByTagName("jobId").Item(0).InnerText);
                }
            }
            return result;
        }

        /// <summary>
        /// Logs in with the owning user's account and asks the service to build a report for one
        /// job over the given time range. It returns the first "url" element's text, or null if the
        /// call or the parse fails.
        /// </summary>
        public string GetMMSReportUrl(int userId, string jobId, DateTime dtStart, DateTime dtEnd)
        {
            UserSettingsTcell userSettingsTcell = MainSystem.Context.Users.GetUser(userId).SettingsTcell;
            string loginToken = LoginMMSSoapService(userSettingsTcell);
            // If the login failed, the token is null and the request is still sent with an empty
            // token element. The service's reply then decides whether a URL comes back.
            string parameter = @"      <typ:CreateReportRequest>
                                         <typ:token>" + SecurityElement.Escape(loginToken) + @"</typ:token>          
                                            <typ:mmsCriteria>
                                                <typ:rangeStart>" + (String.Format("{0:yyyy-MM-ddTHH:mm:ss}", dtStart)) + @"</typ:rangeStart>
                                                <typ:rangeEnd>" + (String.Format("{0:yyyy-MM-ddTHH:mm:ss}", dtEnd)) + @"</typ:rangeEnd>
                                                <typ:jobId>" + SecurityElement.Escape(jobId) + @"</typ:jobId>
                                             </typ:mmsCriteria>
                                       </typ:CreateReportRequest>";

            TelvirixCorpLog.InfoFormat("ReportMMSSoapService userID : {0}  jobID:{1} token:{2}  parameters:{3} ",
                userId, jobId, loginToken, parameter);
            string result = "";
            try
            {
                using (WebResponse response = CallServiceAndGetResponse(parameter))
                {
                    using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                    {
                        string soapResult = rd.ReadToEnd();
                        TelvirixCorpLog.InfoFormat("ReportMMSSoapService userID : {0}  jobID:{1} soapResult:{2} ", userId, jobId, soapResult);
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(soapResult);
                        result = xmlDocument.GetElementsByTagName("url").Item(0).InnerText;
                        TelvirixCorpLog.InfoFormat("ReportMMSSoapService userID : {0}  jobID:{1} url:{2}", userId, jobId, result);
                    }
                }
            }
            catch (Exception Ex)
            {
                TelvirixCorpLog.Error("ReportMMSSoapService Exception, parameter : " + parameter, Ex);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Downloads the report and turns each line that does not start with "#" into a row of
        /// address, transaction id, delivery text and time. Any problem returns null for the whole
        /// report, not a partial table: a line with fewer than four comma-separated fields, a date
        /// that does not fit the format, or a network error. A report made only of "#" lines gives
        /// an empty table.
        /// </summary>
        public DataTable ParseMMSReportUrl(string url, string jobId)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                    return null;
                DataTable dt = new DataTable();
                dt.Columns.Add("RemoteMsgId", typeof(string));
                dt.Columns.Add("FixedAddress", typeof(string));
                dt.Columns.Add("StatusId", typeof(byte));
                dt.Columns.Add("RemoteStatus", typeof(string));
                dt.Columns.Add("StatusDate", typeof(DateTime));
                WebRequest request = WebRequest.Create(url);

                // Get the response.
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    TelvirixCorpLog.InfoFormat("ReportMMSSoapService WebResponse jobID:{0} url:{1} line:{2}", jobId, url, line);
                    if (!line.StartsWith("#"))
                    {
                        // Fields are split on every comma with no quoting, so the order is
                        // address, transaction id, delivery text, date.
                        string[] items = line.Split(',');
                        string msisdn = items[0];
                        string transactionId = items[1];
                        string delivery = items[2];
                        string date = items[3];

                        DataRow row = dt.NewRow();
                        row["RemoteMsgId"] = transactionId;
                        row["FixedAddress"] = msisdn;
                        row["RemoteStatus"] = delivery;
                        // The delivery text is matched exactly, including case. For example,
                        // "Notification failed" maps to 205, and the three delivered or read texts
                        // all map to 206. Any text not listed falls back to 200.
                        row["StatusId"] = (RecipientStatus)(delivery.Equals("Not started") ? 200
                             : delivery.Equals("Not on-nnet subscriber") ? 203
                             : delivery.Equals("Notification sent") ? 204
                             : delivery.Equals("Notification failed") ? 205
                             : delivery.Equals("Notification delivered") ? 206
                             : delivery.Equals("Message delivered") ? 206
                             : delivery.Equals("Message read") ? 206 : 200);
                        // The date must match "yyyy.MM.dd HH:mm:ss" exactly under the invariant
                        // culture, or the whole parse ends in the catch.
                        row["StatusDate"] = DateTime.ParseExact(date, "yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);

                        dt.Rows.Add(row);
                    }
                }
                return dt;
            }
            catch (Exception Ex)
            {
                TelvirixCorpLog.Error("ParseMMSReportUrl Exception, url: " + url + " jobId: " + jobId, Ex);
            }
            return null;
        }

        /// <summary>
        /// Adds nothing to the base stop behaviour.
        /// </summary>
        protected override void stop()
        {
            base.stop();
        }
    }
}
