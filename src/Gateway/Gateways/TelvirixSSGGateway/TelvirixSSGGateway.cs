/*
 * Sends SMS through a JSON-over-HTTP service and records a status for each recipient. Recipient
 * parts are first joined into one DataTable row per recipient, with the combined text
 * (_getJobItemDataTable or _getMessageDataTable). The send methods then POST either one request
 * per row (SendRecipientSS) or one request for all rows (SendRecipientBulk). They write the
 * service's errorReason and transactionId back into the rows and hand the rows to
 * _updateRemoteStatuses, which saves them through InsertBulkRecipientStatus. DoGetRecipientReport
 * queries by transaction id, splits the pipe-and-comma delivery string into per-number statuses
 * and maps lifecycle codes to RecipientStatus values. GetRecipientReport and SetCreditResult have
 * empty bodies, and CanRequestReports returns false.
 */
using Newtonsoft.Json;
using RestSharp;
using SMSCenter.Gateway.Gateways.TelvirixSSGGateway.POCOs;
using SMSCenter.Gateway.Gateways.TelvirixSSGGateway.POCOs.MultiSms;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.Users.Configs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace SMSCenter.Gateway.Gateways.TelvirixSSGGateway
{
    /// <summary>
    /// Gateway settings are read once in the constructor and shared by every request this instance
    /// sends.
    /// </summary>
    public class TelvirixSSGGateway : GatewayBase
    {
        /// <summary>
        /// The gateway account credentials are sent with every request. The chargedParty and
        /// authenticationKey fields come from each user's settings instead.
        /// </summary>
        private readonly string _username;
        private readonly string _password;
        /// <summary>
        /// Base URI for send requests. Both send endpoints are resolved against it by a new
        /// RestClient on each send call.
        /// </summary>
        private readonly string _smsBaseURI;
        /// <summary>
        /// Base URI used only by DoGetRecipientReport, together with _reportEndpoint.
        /// </summary>
        private readonly string _reportBaseURI;
        //Endpoint,
        private readonly string _sms1ToNEndpoint;
        /// <summary>
        /// Used only for personalized bulk messages, where each number carries its own text in
        /// msisdnListWithText.
        /// </summary>
        private readonly string _smsNToNEndpoint;
        /// <summary>
        /// Endpoint for the transaction status query. It is posted once per distinct RemoteMsgId.
        /// </summary>
        private readonly string _reportEndpoint;

        public log4net.ILog TelvirixSSGLog => LogManager.TelvirixSSGLog;
        /// <summary>
        /// Returning false tells the base class that this gateway does not fetch delivery reports.
        /// GetRecipientReport matches this by doing nothing.
        /// </summary>
        public override bool CanRequestReports => false;
        public log4net.ILog TelvirixCorpLog => LogManager.TelvirixCorpLog;

        /// <summary>
        /// All seven config keys must be present, because the IDictionary indexer throws
        /// KeyNotFoundException for a missing key, which fails construction.
        /// </summary>
        public TelvirixSSGGateway(string name, IDictionary<string, string> config,
            CancellationTokenSource cancellationTokenSource) : base(name, config, cancellationTokenSource)
        {
            _username = config["username"];
            _password = config["password"];
            _smsBaseURI = config["smsBaseURI"];
            _reportBaseURI = config["reportBaseURI"];
            //Endpoint
            _sms1ToNEndpoint = config["sms1ToNEndpoint"];
            _smsNToNEndpoint = config["smsNToNEndpoint"];
            _reportEndpoint = config["reportEndpoint"];
        }

        /// <summary>
        /// Sends one HTTP request per recipient row and saves each row's status right after its own
        /// response. An exception on one row is caught inside the row loop, so the remaining rows
        /// are still sent.
        /// </summary>
        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            // One client is shared by every item and row of the job.
            var client = new RestClient(_smsBaseURI);

            foreach (var activeSsJobItem in activeJob.ItemList)
            {
                // Builds one row per recipient from its consecutive parts. Stray parts are already
                // saved as ErrorOnSending inside the builder and never reach this loop.
                var subJobDt = _getJobItemDataTable(activeSsJobItem);

                foreach (DataRow dataRow in subJobDt.Rows)
                {
                    try
                    {

                        // The cycle is always logged as 0 out of the item's recipient count.
                        Log.InfoFormat(
                            "OK jobprovider: TELVIRIX SSG SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.",
                            activeSsJobItem.Messg.MessageId, activeJob.GatewayName,
                            activeSsJobItem.RecpList.Count, 0, activeSsJobItem.RecpList.Count);

                        // The user is looked up again for every row. Its settings supply the
                        // charged party and authentication key, while the gateway credentials
                        // identify the account.
                        var userSettings = MainSystem.Context.Users.GetUser(activeSsJobItem.Messg.UserId).SettingsTcell;

                        var smsRequestBase = new SmsRequestBase()
                        {
                            username = _username,
                            password = _password,
                            chargedParty = userSettings.TELVIRIX_USERNAME,
                            authenticationKey = userSettings.TELVIRIX_PASSWORD,
                            senderAddress = activeSsJobItem.Messg.FromName,
                            iysSendingType = "BILGILENDIRME"
                        };

                        string smsNumber = (string)dataRow["FixedAddress"];
                        // Numbers that already start with "90" are sent unchanged, and all others
                        // get a "00" prefix. For example, "905321112233" stays as it is, and
                        // "4915112345" becomes "004915112345". The row's FixedAddress is not
                        // changed.
                        smsNumber = smsNumber.StartsWith("90") ? smsNumber : "00" + smsNumber;
                        // Each request carries exactly one number, so the returned transactionId
                        // belongs to this recipient alone.
                        var sendSmsRequest = new SendSingleTextRequest(smsRequestBase)
                        {

                            msisdnList = new List<string> { smsNumber },
                            content = (string)dataRow["Text"]
                        };
                        // Only the target URL and the text content are logged, not the credentials
                        // held in the request.
                        TelvirixCorpLog.InfoFormat("TelvirixCorpLog : TELVIRIX SSG SendRecipientSS address:{0}, xml:{1}", client.BaseUrl + _sms1ToNEndpoint, JsonConvert.SerializeObject(sendSmsRequest.content));

                        var restRequest = new RestRequest(_sms1ToNEndpoint, Method.POST)
                        {
                            RequestFormat = DataFormat.Json
                        };

                        // With RequestFormat set to Json, AddBody serializes the request object as
                        // the JSON body.
                        restRequest.AddBody(sendSmsRequest);
                        TelvirixCorpLog.InfoFormat("TELVIRIX SSG SendRecipientSS SMS postedXml   requestJson : {0}", JsonConvert.SerializeObject(new { restRequest.Resource, restRequest.Method }));
                        TelvirixCorpLog.InfoFormat("TELVIRIX SSG SendRecipientSS SMS postedXml   equestbi: {0}", restRequest);

                        // Execute<T> deserializes the response body into SendSingleTextResponse
                        // and exposes it as response.Data.
                        var response = client.Execute<SendSingleTextResponse>(restRequest);

                        // Only HTTP 200 counts as the service having answered. Any other status,
                        // including a timeout, takes the else branch.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            TelvirixCorpLog.InfoFormat("TELVIRIX SSG SendRecipientSS SMS postedXml : {0}  result : {1}", JsonConvert.SerializeObject(sendSmsRequest.content), JsonConvert.SerializeObject(response.Data));

                            // RemoteStatus starts as "reason,code". It is kept on success and
                            // replaced by the reason alone on failure.
                            dataRow["RemoteStatus"] = response.Data.errorReason + "," + response.Data.errorCode;

                            // The comparison ignores case, so "Success" and "SUCCESS" both count
                            // as accepted. If errorReason is null, ToLower throws and the catch
                            // block handles the row.
                            if (response.Data.errorReason.ToLower() != "success")
                            {
                                dataRow["StatusId"] = (int)RecipientStatus.ServerError;
                                dataRow["RemoteStatus"] = response.Data.errorReason;
                                // The service's transactionId replaces the locally generated
                                // RemoteMsgId even on failure, so later report queries use the
                                // service's id.
                                dataRow["RemoteMsgId"] = response.Data.transactionId;
                            }
                            else
                            {
                                // OnRemote means the service accepted the message and the final
                                // delivery state is still to come.
                                dataRow["StatusId"] = (int)RecipientStatus.OnRemote;
                                dataRow["RemoteMsgId"] = response.Data.transactionId;
                            }

                            // The row is saved immediately, so statuses already written remain
                            // even if a later row throws.
                            _updateRemoteStatuses(dataRow);


                        }
                        else
                        {
                            // A non-200 reply marks the row with the ErrorOnConnection status and
                            // RemoteStatus text.
                            dataRow["RemoteStatus"] = "ErrorOnConnection";
                            dataRow["StatusId"] = (int)RecipientStatus.ErrorOnConnection;
                            dataRow["RemoteMsgId"] = response.Data.transactionId;
                            Log.Warn("Connection not established! SSG MessageId:" + activeSsJobItem.Messg.MessageId);
                            _updateRemoteStatuses(dataRow);

                        }
                    }
                    catch (Exception exc)
                    {
                        _setSendErrorResultDt(subJobDt, "ErrorOnSending", RecipientStatus.ErrorOnSending);
                        Log.Warn("TelvirixSSG SS Unknown Exception! SSG MessageId:" + activeSsJobItem.Messg.MessageId, exc);
                        _updateRemoteStatuses(dataRow);

                    }
                }
            }
        }

        /// <summary>
        /// Joins message parts into one row per recipient. The parts must be consecutive in
        /// RecpList, starting at PartId 1 and running up to PartCount. For example, parts (1 of 3),
        /// (2 of 3), (3 of 3) produce one row whose text is the three part texts in order, and i
        /// moves past all three.
        /// </summary>
        private DataTable _getJobItemDataTable(ActiveSSJobItem activeSsJobItem)
        {
            var recipientStatusDt = _getRecipientStatusDt();

            for (var i = 0; i < activeSsJobItem.RecpList.Count; i++)
            {
                var subRecipient = activeSsJobItem.RecpList.ElementAt(i);

                // A part with PartId other than 1 reached at the top of the loop has no leading
                // part in front of it. It is saved alone as ErrorOnSending and gets no row.
                if (subRecipient.PartId == 1)
                {
                    var dt = recipientStatusDt.NewRow();
                    dt["MessageId"] = subRecipient.MessageId;
                    dt["OrderId"] = subRecipient.OrderId;
                    dt["PackId"] = subRecipient.PackId;
                    dt["StatusId"] = (int)subRecipient.Status;
                    dt["FixedAddress"] = subRecipient.FixedAddress;
                    // This timestamp-based id is only a placeholder. The send path overwrites it
                    // with the service's transactionId once a reply arrives.
                    dt["RemoteMsgId"] = _generateLongUniqueNumericId(subRecipient.MessageId, subRecipient.OrderId).ToString(); // We need to create MessageId and addition this RemoteMsgId
                    var subText = new StringBuilder();

                    // The inner loop advances the shared index i. If the list ends before
                    // PartCount parts are read, it stops and the row keeps only the text gathered
                    // so far.
                    for (var j = 1; j <= subRecipient.PartCount; j++)
                    {
                        if (j > 1)
                        {
                            i++;
                            if (i >= activeSsJobItem.RecpList.Count)
                                break;
                            subRecipient = activeSsJobItem.RecpList.ElementAt(i);
                        }
                        subText.Append(subRecipient.PartText);
                    }

                    dt["Text"] = subText;
                    recipientStatusDt.Rows.Add(dt);
                }
                else
                {
                    // ConnectionId 0 and the current UTC time are stored with the error status of
                    // the stray part.
                    MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(new MessageStatus
                    {
                        MessageId = subRecipient.MessageId,
                        OrderId = subRecipient.OrderId,
                        Status = RecipientStatus.ErrorOnSending,
                        StatusDate = DateTime.UtcNow,
                        ConnectionId = 0
                    });
                }
            }

            return recipientStatusDt;
        }

        /// <summary>
        /// Every row-based method uses this schema. RemoteStatus and RequestReportDate start out as
        /// DBNull until a send path fills RemoteStatus.
        /// </summary>
        private DataTable _getRecipientStatusDt()
        {
            return new DataTable
            {
                Columns =
                {
                    {"MessageId", typeof (int)},
                    {"OrderId", typeof (int)},
                    {"PackId", typeof (int)},
                    {"StatusId", typeof (int)},
                    {"RemoteMsgId",typeof (string)},
                    {"FixedAddress",typeof (string)},
                    {"Text",typeof (string)},
                    {"RemoteStatus",typeof (string)},
                    {"RequestReportDate", typeof (DateTime)}
                }
            };
        }

        /// <summary>
        /// Builds a numeric id from the local time stamp "yyyyMMddHHmmssf" (15 digits), then the
        /// order id, then the message id, all as text. It is cut to 18 digits so that long.Parse
        /// cannot overflow, since a long holds at most 19 digits. For example, a 15-digit stamp
        /// with order id 4567 and message id 89 gives 15 + 4 + 2 = 21 digits; only the last 18 are
        /// kept, so the first three digits of the stamp go and the id ends in "456789".
        /// </summary>
        private long _generateLongUniqueNumericId(int messageId, int orderId)
        {
            // DateTime.Now gives local time, and the "f" specifier adds tenths of a second. Two
            // ids built for the same message and order within the same tenth are therefore
            // identical.
            var reportId = DateTime.Now.ToString("yyyyMMddHHmmssf") + orderId + messageId;
            // Only the last 18 characters survive, so the order and message ids are kept whole
            // and the leading digits of the stamp are dropped.
            reportId = (reportId.Length > 18) ? reportId.Substring(reportId.Length - 18) : reportId;
            return long.Parse(reportId);
        }

        /// <summary>
        /// Saves a single row right away by wrapping it in a one-item list for
        /// InsertBulkRecipientStatus. The field mapping matches the DataTable overload below.
        /// </summary>
        private void _updateRemoteStatuses(DataRow dataRow)
        {
            var messageStatuList = new List<MessageStatus>();
            var now = DateTime.UtcNow;
            TelvirixCorpLog.InfoFormat("UpdateRemoteStatuses add to list RemoteStatus: " + dataRow["RemoteStatus"] + " RemoteMsgId: " + dataRow["RemoteMsgId"]);

            // RemoteStatus is cut to its first 50 characters, so a 60-character reason is stored
            // as its first 50. Status is rebuilt from the integer stored in StatusId. UpdateType
            // PackId, together with PackId, tells the bulk insert how to match rows.
            var msgStatus = new MessageStatus
            {
                MessageId = (int)dataRow["MessageId"],
                OrderId = (int)dataRow["OrderId"],
                StatusDate = now,
                OutDate = now,
                RemoteStatus = !string.IsNullOrEmpty((string)dataRow["RemoteStatus"]) && ((string)dataRow["RemoteStatus"]).Length > 50 ? ((string)dataRow["RemoteStatus"]).Substring(0, 50) : (string)dataRow["RemoteStatus"],
                SequenceId = "",
                RemoteMsgId = (string)dataRow["RemoteMsgId"],
                Status = (RecipientStatus)Enum.Parse(typeof(RecipientStatus), ((int)dataRow["StatusId"]).ToString()),
                RequestReportDate = now,
                OutRequestDate = now,
                PackId = (int)dataRow["PackId"],
                UpdateType = EMessageStatusUpdateType.PackId
            };
            messageStatuList.Add(msgStatus);

            MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(messageStatuList, Name);
        }

        /// <summary>
        /// Converts every row of the table to a MessageStatus and saves them all in one bulk call.
        /// Each row gets its own UtcNow timestamp.
        /// </summary>
        private void _updateRemoteStatuses(DataTable jobItemDt, int messageId)
        {
            var messageStatuList = new List<MessageStatus>();
            foreach (DataRow dataRow in jobItemDt.Rows)
            {
                var now = DateTime.UtcNow;
                var msgStatus = new MessageStatus
                {
                    MessageId = (int)dataRow["MessageId"],
                    OrderId = (int)dataRow["OrderId"],
                    StatusDate = now,
                    OutDate = now,
                    RemoteStatus = !string.IsNullOrEmpty((string)dataRow["RemoteStatus"]) && ((string)dataRow["RemoteStatus"]).Length > 50 ? ((string)dataRow["RemoteStatus"]).Substring(0, 50) : (string)dataRow["RemoteStatus"],
                    SequenceId = "",
                    RemoteMsgId = (string)dataRow["RemoteMsgId"],
                    Status = (RecipientStatus)Enum.Parse(typeof(RecipientStatus), ((int)dataRow["StatusId"]).ToString()),
                    RequestReportDate = now,
                    OutRequestDate = now,
                    PackId = (int)dataRow["PackId"],
                    UpdateType = EMessageStatusUpdateType.PackId
                };
                messageStatuList.Add(msgStatus);
            }

            MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(messageStatuList, Name);
        }

        /// <summary>
        /// This only rewrites the status columns of every row and saves nothing. Callers follow it
        /// with _updateRemoteStatuses.
        /// </summary>
        private void _setSendErrorResultDt(DataTable jobItemDt, string remoteStatus, RecipientStatus recipientStatus)
        {
            foreach (DataRow dataRow in jobItemDt.Rows)
            {
                dataRow["RemoteStatus"] = remoteStatus;
                dataRow["StatusId"] = (int)recipientStatus;
            }
        }

        /// <summary>
        /// The body is empty, so no delivery reports are fetched through this override.
        /// </summary>
        public override void GetRecipientReport()
        {
        }

        /// <summary>
        /// Groups recipients by RemoteMsgId and sends one status query per transaction. It matches
        /// the returned per-number statuses to recipients by FixedAddress and saves all matches
        /// with a single bulk insert at the end. If anything throws, the statuses collected so far
        /// are discarded and every recipient is set back to waiting for a report.
        /// </summary>
        private void DoGetRecipientReport(ICollection<Recipient> recipients)
        {

            try
            {
                var client = new RestClient(_reportBaseURI);

                var statusList = new List<MessageStatus>();

                // Recipients that share a transaction id share one query. For example, five
                // recipients spread over two ids produce two requests.
                foreach (var messageId in recipients.GroupBy(m => m.RemoteMsgId).Select(m => new { RemoteMsgId = m.Key, Recipients = m.ToList() }).ToList())
                {
                    var restRequest = new RestRequest(_reportEndpoint, Method.POST)
                    {
                        RequestFormat = DataFormat.Json
                    };

                    restRequest.AddBody(new QueryResultRequest()
                    {
                        username = _username,
                        password = _password,
                        transactionId = messageId.RemoteMsgId
                    });

                    var response = client.Execute<QueryResultResponse>(restRequest);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var answer = response.Data;
                        // The raw deliveryStatus string is parsed before the error code is
                        // checked. A malformed entry therefore throws here and reaches the outer
                        // catch.
                        answer.SplittedDeliveryStatus = _parseDeliveryStatuses(answer.deliveryStatus);

                        // Only this exact code counts as success. Any other code returns the whole
                        // group to the wait-for-report state.
                        if (answer.errorCode == "SSG-SUCCESS-100")
                        {
                            
                            foreach (var deliveryStatuses in answer.SplittedDeliveryStatus)
                            {
                                // Numbers in the report that match no recipient in the group are
                                // ignored. If two recipients share a number, only the first one is
                                // updated.
                                var subRecipient = messageId.Recipients.FirstOrDefault(m => m.FixedAddress == deliveryStatuses.MSISDN);
                                if (subRecipient != null)
                                {
                                    var messageStatus = new MessageStatus
                                    {
                                        RemoteStatus = _getRemoteStatusString(deliveryStatuses.LIFECYCLE_STATUS.Value),
                                        RemoteMsgId = answer.transactionId.ToString(),
                                        Status = _getRecipientStatusEnum(deliveryStatuses.LIFECYCLE_STATUS.Value),
                                        FixedAddress = subRecipient.FixedAddress,
                                        MessageId = subRecipient.MessageId,
                                        OrderId = subRecipient.OrderId,
                                        OutDate = subRecipient.OutDate
                                    };
                                    messageStatus.DeliveryDate = (deliveryStatuses.DEL_REP_DONE_DATE.HasValue || messageStatus.Status == RecipientStatus.Delivered) ? deliveryStatuses.DEL_REP_DONE_DATE.Value.ToUniversalTime() : DateTime.MinValue;
                                    messageStatus.StatusDate = DateTime.UtcNow;
                                    // UpdateType RemoteMessageId_FixedAddress makes the insert
                                    // match rows by transaction id and number rather than by
                                    // PackId.
                                    messageStatus.UpdateType = EMessageStatusUpdateType.RemoteMessageId_FixedAddress;
                                    messageStatus.ReportStep = 255;
                                    statusList.Add(messageStatus);
                                }
                            }                               
                        }
                        else
                        {
                            // The service answered with a non-success code, so these recipients
                            // are queued to be asked again later.
                            MainSystem.Context.Gateway.Messages.UpdateRecipientsAsWaitReport(messageId.Recipients);
                        }
                    }
                    else
                    {
                        // A non-200 reply also sends the group back to waiting.
                        MainSystem.Context.Gateway.Messages.UpdateRecipientsAsWaitReport(messageId.Recipients);
                    }
                }

                // Saves the matches from every group in one insert, which runs only if no group
                // threw.
                MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(statusList, Name);
            }
            catch (Exception exception)
            {
                TelvirixCorpLog.Error("", exception);
                // On any failure, the whole input set goes back to waiting, including groups that
                // had already been matched.
                MainSystem.Context.Gateway.Messages.UpdateRecipientsAsWaitReport(recipients);
            }
        }

        /// <summary>
        /// Turns a lifecycle code into its name for RemoteStatus. Codes 4 to 9, and any code above
        /// 23, return an empty string.
        /// </summary>
        private string _getRemoteStatusString(int lifecycle_status_id)
        {
            switch (lifecycle_status_id)
            {
                case 1: return "TO_BE_SENT";
                case 2: return "IN_PROGRESS";
                case 3: return "DELIVERY_REPORT_WAITING";
                case 10: return "DELIVERY_REPORT_NOT_NEED";
                case 11: return "DELIVERED_TO_CUSTOMER";
                case 12: return "UNDELIVERED_TO_CUSTOMER";
                case 13: return "MESSAGE_FAILURE";
                case 14: return "UNDETERMINED";
                case 15: return "DELETED";
                case 16: return "NOT_SEND";
                case 17: return "DELIV_REP_NONEED_SMS_NACK";
                case 18: return "DELIV_REP_NONEED_TIMEOUT";
                case 19: return "SESSION_EXPIRED";
                case 20: return "NOT_SEND_DUE_TIME";
                case 21: return "UNDETERMINED_BY_DB";
                case 22: return "RETRIED_UNDELIVERED";
                case 23: return "SESSION_EXPIRED_BY_DB";
                default: return "";
            }
        }

        /// <summary>
        /// Codes 1 to 3 count as still pending (OnRemote), and 11 as Delivered. Code 19 and any
        /// unlisted code give NoDeliveryData, and every other listed code gives NotDelivered. For
        /// example, code 10 (DELIVERY_REPORT_NOT_NEED) is recorded as NotDelivered.
        /// </summary>
        private RecipientStatus _getRecipientStatusEnum(int lifecycle_status_id)
        {
            switch (lifecycle_status_id)
            {
                case 1: return RecipientStatus.OnRemote;
                case 2: return RecipientStatus.OnRemote;
                case 3: return RecipientStatus.OnRemote;
                case 10: return RecipientStatus.NotDelivered;
                case 11: return RecipientStatus.Delivered;
                case 12: return RecipientStatus.NotDelivered;
                case 13: return RecipientStatus.NotDelivered;
                case 14: return RecipientStatus.NotDelivered;
                case 15: return RecipientStatus.NotDelivered;
                case 16: return RecipientStatus.NotDelivered;
                case 17: return RecipientStatus.NotDelivered;
                case 18: return RecipientStatus.NotDelivered;
                case 19: return RecipientStatus.NoDeliveryData;
                case 20: return RecipientStatus.NotDelivered;
                case 21: return RecipientStatus.NotDelivered;
                case 22: return RecipientStatus.NotDelivered;
                case 23: return RecipientStatus.NotDelivered;
                default: return RecipientStatus.NoDeliveryData;
            }

        }

        /// <summary>
        /// Entries are separated by '|' and fields by ','. The six fields are, in order: number,
        /// lifecycle code, error code, message id, done date and CDR count. A blank numeric or date
        /// field becomes null. An entry with fewer than six fields throws IndexOutOfRangeException,
        /// and the catch rethrows it, so one bad entry fails the whole parse.
        /// </summary>
        private List<DeliveryStatusList> _parseDeliveryStatuses(string rawDeliveryStatuses)
        {
            var list = new List<DeliveryStatusList>();
            foreach (var subStatus in rawDeliveryStatuses.Split('|'))
            {
                try
                {
                    var subStatusArray = subStatus.Split(',');

                    list.Add(new DeliveryStatusList()
                    {
                        MSISDN = subStatusArray[0],
                        LIFECYCLE_STATUS = string.IsNullOrWhiteSpace(subStatusArray[1]) ? (int?)null : int.Parse(subStatusArray[1]),
                        SGW_ERROR_CODE = string.IsNullOrWhiteSpace(subStatusArray[2]) ? (int?)null : int.Parse(subStatusArray[2]),
                        MESSAGE_ID = subStatusArray[3],
                        DEL_REP_DONE_DATE = string.IsNullOrWhiteSpace(subStatusArray[4]) ? (DateTime?)null : DateTime.ParseExact(subStatusArray[4], "yyMMddHHmm", CultureInfo.InvariantCulture),
                        CDR_COUNT = string.IsNullOrWhiteSpace(subStatusArray[5]) ? (int?)null : int.Parse(subStatusArray[5])
                    });

                }
                catch (Exception)
                {
                    throw;
                }
            }
            return list;
        }
        /// <summary>
        /// Sends all recipients of a message in one request and applies that single reply to every
        /// row. Unlike SendRecipientSS, numbers go out without the "00" prefix and iysSendingType
        /// is left unset.
        /// </summary>
        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            var client = new RestClient(_smsBaseURI);

            // The rows are built outside the try block, so an exception while building them
            // reaches the caller instead of marking rows.
            var subJobDt = _getMessageDataTable(recipients);

            try
            {


                Log.DebugFormat(
                    "OK jobprovider: SendRecipientBulk item, MessageId: {0} Queued Recipients: {1}.",
                    message.MessageId, recipients.Count);

                var userSettings = MainSystem.Context.Users.GetUser(message.UserId).SettingsTcell;

                var smsRequestBase = new SmsRequestBase()
                {
                    username = _username,
                    password = _password,
                    chargedParty = userSettings.TELVIRIX_USERNAME,
                    authenticationKey = userSettings.TELVIRIX_PASSWORD,
                    senderAddress = message.FromName
                };

                // Personalized messages use the N-to-N endpoint, with one text per number. Other
                // messages use the 1-to-N endpoint, with one shared text.
                if (message.IsPersonalized)
                {
                    var sendSmsRequest = new SendMultiTextRequest(smsRequestBase);
                    sendSmsRequest.msisdnListWithText = new List<MSISDNListWithText>();

                    foreach (DataRow dataRow in subJobDt.Rows)
                    {
                        sendSmsRequest.msisdnListWithText.Add(new MSISDNListWithText()
                        {
                            smsText = (string)dataRow["Text"],
                            msisdn = (string)dataRow["FixedAddress"]
                        });
                    }
                    TelvirixCorpLog.InfoFormat("TELVIRIX SSG SendRecipientSS address:{0}, xml:{1}", client.BaseUrl + _smsNToNEndpoint, "");

                    var restRequest = new RestRequest(_smsNToNEndpoint, Method.POST)
                    {
                        RequestFormat = DataFormat.Json
                    };
                    restRequest.AddBody(sendSmsRequest);
                    var response = client.Execute<SendMultiTextResponse>(restRequest);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // First() throws if there are no rows. The catch below then handles the
                        // whole message.
                        TelvirixCorpLog.InfoFormat("TELVIRIX SSG SMS postedXml : {0}  result : {1}", JsonConvert.SerializeObject(sendSmsRequest.msisdnListWithText.First().smsText), JsonConvert.SerializeObject(response.Data));

                        // Every row receives the same reason, code and transactionId, because one
                        // request covers them all.
                        foreach (DataRow dataRow in subJobDt.Rows)
                        {
                            dataRow["RemoteStatus"] = response.Data.errorReason + "," + response.Data.errorCode;
                            if (response.Data.errorReason.ToLower() != "success")
                            {
                                dataRow["StatusId"] = (int)RecipientStatus.ServerError;
                                dataRow["RemoteStatus"] = response.Data.errorReason;
                                dataRow["RemoteMsgId"] = response.Data.transactionId;
                            }
                            else
                            {
                                dataRow["StatusId"] = (int)RecipientStatus.OnRemote;
                                dataRow["RemoteMsgId"] = response.Data.transactionId;
                            }
                        }
                        // All rows are saved together in one bulk call.
                        _updateRemoteStatuses(subJobDt, message.MessageId);
                    }
                    else
                    {
                        // In the bulk path, a non-200 reply keeps the text "ErrorOnConnection" but
                        // stores the status ErrorOnSending.
                        _setSendErrorResultDt(subJobDt, "ErrorOnConnection", RecipientStatus.ErrorOnSending);
                        Log.Warn("Connection not established! SSG MessageId:" + message.MessageId);
                        _updateRemoteStatuses(subJobDt, message.MessageId);
                    }
                }
                else
                {
                    var sendSmsRequest = new SendSingleTextRequest(smsRequestBase)
                    {
                        msisdnList = new List<String>(),
                        content = subJobDt.Rows.Count > 0 ? (string)subJobDt.Rows[0]["Text"] : message.Text
                    };

                    foreach (DataRow dataRow in subJobDt.Rows)
                    {
                        // Numbers are added exactly as stored, without the prefix rule used in
                        // SendRecipientSS.
                        sendSmsRequest.msisdnList.Add((string)dataRow["FixedAddress"]);
                    }
                    TelvirixCorpLog.InfoFormat("TELVIRIX SSG address:{0}, xml:{1}", client + _sms1ToNEndpoint, "");

                    var restRequest = new RestRequest(_sms1ToNEndpoint, Method.POST)
                    {
                        RequestFormat = DataFormat.Json
                    };

                    restRequest.AddBody(sendSmsRequest);
                    var response = client.Execute<SendSingleTextResponse>(restRequest);

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        TelvirixCorpLog.InfoFormat("TELVIRIX SSG postedXml : {0}  result : {1}", JsonConvert.SerializeObject(sendSmsRequest.content), JsonConvert.SerializeObject(response.Data));

                        foreach (DataRow dataRow in subJobDt.Rows)
                        {
                            dataRow["RemoteStatus"] = response.Data.errorReason + "," + response.Data.errorCode;
                            if (response.Data.errorReason.ToLower() != "success")
                            {
                                dataRow["StatusId"] = (int)RecipientStatus.ServerError;
                                dataRow["RemoteStatus"] = response.Data.errorReason;
                                dataRow["RemoteMsgId"] = response.Data.transactionId;
                            }
                            else
                            {
                                dataRow["StatusId"] = (int)RecipientStatus.OnRemote;
                                dataRow["RemoteMsgId"] = response.Data.transactionId;
                            }
                        }
                        _updateRemoteStatuses(subJobDt, message.MessageId);
                    }
                    else
                    {
                        // Same handling as the personalized branch: every row gets the status
                        // ErrorOnSending and is saved in one call.
                        _setSendErrorResultDt(subJobDt, "ErrorOnConnection", RecipientStatus.ErrorOnSending);
                        Log.Warn("Connection not established! SSG MessageId:" + message.MessageId);
                        _updateRemoteStatuses(subJobDt, message.MessageId);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception marks every row as ErrorOnSending and saves them all.
                _setSendErrorResultDt(subJobDt, "ErrorOnSending", RecipientStatus.ErrorOnSending);
                Log.Warn("TelvirixSSG SendRecipientBulk Unknown Exception! MessageId:" + message.MessageId + message.MessageId, exc);
                _updateRemoteStatuses(subJobDt, message.MessageId);

            }
        }

        /// <summary>
        /// Joins consecutive parts into one row per recipient, like _getJobItemDataTable, with two
        /// differences. Parts that cannot form a complete message are saved as Wait/OnQueu instead
        /// of as errors, and a stray part is saved with its own single-item insert.
        /// </summary>
        private DataTable _getMessageDataTable(ICollection<Recipient> recipients)
        {
            var recipientStatusDt = _getRecipientStatusDt();

            for (var i = 0; i < recipients.Count; i++)
            {
                var subRecipient = recipients.ElementAt(i);

                if (subRecipient.PartId == 1)
                {
                    var dt = recipientStatusDt.NewRow();
                    dt["MessageId"] = subRecipient.MessageId;
                    dt["OrderId"] = subRecipient.OrderId;
                    dt["PackId"] = subRecipient.PackId;
                    dt["StatusId"] = (int)subRecipient.Status;
                    dt["FixedAddress"] = subRecipient.FixedAddress;
                    dt["RemoteMsgId"] = _generateLongUniqueNumericId(subRecipient.MessageId, subRecipient.OrderId).ToString(); // We need to create MessageId and addition this RemoteMsgId

                    // This checks whether all parts fit before the end of the collection. With
                    // Count 5, a first part at i 2 with PartCount 3 needs indexes 2 to 4, and 2 +
                    // 3 = 5 is not above 5, so it fits. At i 3 with PartCount 3, 6 > 5, so entries
                    // 3 and 4 are set to Wait.
                    if ((i + subRecipient.PartCount) > recipients.Count)
                    {
                        var messageStatusList = new List<MessageStatus>();
                        // This loop reuses i, so the entries from the incomplete message to the
                        // end of the collection are all set to Wait, even if they belong to other
                        // messages.
                        for (; i < recipients.Count; i++)
                        {
                            messageStatusList.Add(new MessageStatus
                            {
                                MessageId = recipients.ElementAt(i).MessageId,
                                OrderId = recipients.ElementAt(i).OrderId,
                                StatusDate = DateTime.UtcNow,
                                Status = RecipientStatus.Wait,
                                UpdateType = EMessageStatusUpdateType.OnQueu,
                                RemoteMsgId = "",
                                RemoteStatus = ""
                            });
                        }
                        MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(messageStatusList, Name);
                        // Here i already equals Count, so continue ends the outer loop, and no row
                        // is added for the incomplete message.
                        continue;
                    }

                    var subText = new StringBuilder();

                    for (var j = 1; j <= subRecipient.PartCount; j++)
                    {

                        if (j > 1)
                        {
                            i++;
                            if (i >= recipients.Count)
                                break;
                            subRecipient = recipients.ElementAt(i);
                        }
                        subText.Append(subRecipient.PartText);
                    }

                    dt["Text"] = subText;
                    recipientStatusDt.Rows.Add(dt);
                }
                else
                {
                    // A part that is not first in its message and was not absorbed by a preceding
                    // first part is put back on the queue as Wait.
                    var msgStatus = new MessageStatus
                    {
                        MessageId = subRecipient.MessageId,
                        OrderId = subRecipient.OrderId,
                        StatusDate = DateTime.UtcNow,
                        Status = RecipientStatus.Wait,
                        UpdateType = EMessageStatusUpdateType.OnQueu,
                        RemoteMsgId = "",
                        RemoteStatus = ""
                    };

                    MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(new List<MessageStatus>() { msgStatus }, Name);
                }
            }

            return recipientStatusDt;
        }

        /// <summary>
        /// The body is empty, so no credit result is recorded for the user settings passed in.
        /// </summary>
        public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
        {
        }
    }
}
