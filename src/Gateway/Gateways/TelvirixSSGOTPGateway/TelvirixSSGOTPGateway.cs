/*
 * Sends one-to-one SMS messages through a REST API and records a status for each recipient.
 * SendRecipientSS turns each job item into a DataTable via _getJobItemDataTable, which joins
 * multipart recipient parts into one text row and writes error statuses for stray parts. Each row
 * is then posted as a Sendsms JSON body, and the outcome is persisted row by row with
 * _updateRemoteStatuses. Gateway credentials and endpoints come from the constructor's config,
 * while the authentication key and charged party come from each message owner's settings. Delivery
 * reports, bulk sending and credit queries are empty overrides.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using RestSharp;
using SMSCenter.Gateway.Gateways.TelvirixSSGGateway.POCOs.SSGOTP;
using SMSCenter.Gateway.Gateways.TelvirixSSGOTPGateway.POCOs.SSGOTP;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.Users.Configs;

namespace SMSCenter.Gateway.Gateways.TelvirixSSGOTPGateway
{
    public class TelvirixSSGOTPGateway : GatewayBase
    {
        /// <summary>
        /// Gateway-wide API credentials from config, sent in every request body next to the
        /// per-user authentication key.
        /// </summary>
        private readonly string _username;
        private readonly string _password;
        /// <summary>
        /// Base address for the RestClient. _sms1ToNEndpoint is the relative resource each send
        /// posts to.
        /// </summary>
        private readonly string _smsBaseURI;
        private readonly string _reportBaseURI;
        private readonly string _sms1ToNEndpoint;
        private readonly string _smsNToNEndpoint;
        private readonly string _reportEndpoint;



        public ILog TelvirixSSGLog => SystemClasses.LogManager.TelvirixSSGLog;
        public ILog TelvirixCorpLog => SystemClasses.LogManager.TelvirixCorpLog;

        /// <summary>
        /// Declares that this gateway cannot fetch delivery reports, consistent with the empty
        /// GetRecipientReport.
        /// </summary>
        public override bool CanRequestReports => false;

        /// <summary>
        /// Each key is read with the indexer, so a config missing any of the seven keys fails
        /// construction instead of yielding a null setting.
        /// </summary>
        public TelvirixSSGOTPGateway(string name, IDictionary<string, string> config, CancellationTokenSource cancellationTokenSource) : base(name, config, cancellationTokenSource)
        {
            _username = config["username"];
            _password = config["password"];

            _smsBaseURI = config["smsBaseURI"];

            _reportBaseURI = config["reportBaseURI"];

            _sms1ToNEndpoint = config["sms1ToNEndpoint"];
            _smsNToNEndpoint = config["smsNToNEndpoint"];
            _reportEndpoint = config["reportEndpoint"];
        }

        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            // One client is shared by all requests of the job, but each recipient row is still
            // sent as its own request.
            var smsClient = new RestClient(_smsBaseURI);

            foreach (var item in activeJob.ItemList)
            {
                // Rows exist only for recipients whose PartId is 1, and each row already carries
                // the full joined text of its parts.
                var jobItemDt = _getJobItemDataTable(item);

                foreach (DataRow dataRow in jobItemDt.Rows)
                {
                    // The try is per row, so a failure on one recipient is recorded and the loop
                    // moves on to the next row.
                    try
                    {



                        // The cycle figure is logged as 0 of the recipient count on every row, so
                        // it does not track progress.
                        Log.InfoFormat(
                            "OK jobprovider: TELVIRIX SSG OTP SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.",
                            item.Messg.MessageId, activeJob.GatewayName, item.RecpList.Count, 0, item.RecpList.Count);

                        // Per-user settings supply the authenticationKey and chargedParty, while
                        // username and password are the gateway's own config values.
                        var userSettings = MainSystem.Context.Users.GetUser(item.Messg.UserId).SettingsTcell;
                        var fixedAddress = (string)dataRow["FixedAddress"];
                        // Numbers already starting with 90 pass unchanged and anything else gets a
                        // 00 prefix. For example, "905321112233" stays as is and "491701112233"
                        // becomes "00491701112233".
                        fixedAddress = fixedAddress.StartsWith("90") ? fixedAddress : "00" + fixedAddress;
                        // Built with the parameterless constructor, so iysNumber and
                        // iysRecipientType stay null here, unlike in the copy constructor, which
                        // fills them. Only iysSendingType is set.
                        var client = new Sendsms
                        {
                            password = _password,
                            username = _username,
                            authenticationKey = userSettings.TELVIRIX_PASSWORD,
                            chargedParty = userSettings.TELVIRIX_USERNAME,
                            senderAddress = item.Messg.FromName,
                            destinationMsisdn = fixedAddress,
                            content = (string)dataRow["Text"],
                            iysSendingType = "BILGILENDIRME"
                        };

                        TelvirixCorpLog.InfoFormat("TelvirixCorpLog : TELVIRIX SSG OTP SendRecipientSS address:{0}, xml:{1}", smsClient.BaseUrl + _sms1ToNEndpoint, JsonConvert.SerializeObject(client.content));
                        var request = new RestRequest(_sms1ToNEndpoint, Method.POST) { RequestFormat = DataFormat.Json };
                        // With RequestFormat set to Json, the whole Sendsms object is serialized
                        // as the POST body.
                        request.AddBody(client);
                        TelvirixCorpLog.InfoFormat("TELVIRIX SSG OTP SendRecipientSS SMS postedXml   requestJson : {0}", JsonConvert.SerializeObject(request.Resource));
                        TelvirixCorpLog.InfoFormat("TELVIRIX SSG OTP SendRecipientSS SMS postedXml   equestbi: {0}", request);
                        // Execute does not throw on HTTP error statuses. The body is deserialized
                        // into SendSmsResponse and the status code is checked next.
                        var response = smsClient.Execute<SendSmsResponse>(request);
                        // Only HTTP 200 counts as reaching the API. Any other status, including a
                        // failed connection, takes the else branch and gets StatusId 207.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            
                            
                            TelvirixCorpLog.InfoFormat("TELVIRIX SSG OTP SendRecipientSS SMS postedXml : {0}  result : {1}", JsonConvert.SerializeObject(client.content), JsonConvert.SerializeObject(response.Data));
                            // The combined "reason,code" text is kept only when the send succeeds.
                            // The failure branch below replaces it with the reason alone.
                            dataRow["RemoteStatus"] = $"{response.Data.errorReason},{response.Data.errorCode}";
                            // Success is judged only by errorReason equalling "success" in any
                            // casing, not by the success or errorCode fields. For example,
                            // "SUCCESS" gives StatusId 200 and any other reason gives 203.
                            if (response.Data.errorReason.ToLower() != "success")
                            {
                                dataRow["StatusId"] = 203;
                                dataRow["RemoteStatus"] = response.Data.errorReason;
                                dataRow["RemoteMsgId"] = response.Data.messageId;
                            }
                            else
                            {
                                dataRow["StatusId"] = 200;
                                // Both branches replace the locally generated RemoteMsgId with the
                                // API's messageId.
                                dataRow["RemoteMsgId"] = response.Data.messageId;
                            }

                            // Each row is persisted right after its own request, so statuses
                            // already written survive a later failure in the same item.
                            _updateRemoteStatuses(dataRow);
                        }
                        else
                        {
                            //Connection problem - bad request
                            dataRow["RemoteStatus"] = "ErrorOnConnection";
                            dataRow["StatusId"] = 207;
                            dataRow["RemoteMsgId"] = response.Data.messageId;
                            Log.Warn("Connection not established! SSG MessageId:" + item.Messg.MessageId);
                            _updateRemoteStatuses(dataRow);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This marks every row of the item table with ErrorOnSending, not just the
                        // failing one. Only the current row is persisted here; rows not yet sent
                        // get RemoteStatus and StatusId reassigned when their send reaches those
                        // assignments.
                        _setSendErrorResultDt(jobItemDt, "ErrorOnSending", RecipientStatus.ErrorOnSending);
                        Log.Warn("TELVIRIX SSG OTP SS Unknown Exception! SSG MessageId:" + item.Messg.MessageId, ex);
                        // RemoteStatus was just set by _setSendErrorResultDt. The string casts in
                        // _updateRemoteStatuses need it, because an unset column holds DBNull.
                        _updateRemoteStatuses(dataRow);
                    }

                }
            }
        }

        /// <summary>
        /// Walks RecpList with one shared index. A recipient with PartId 1 opens a row, and the
        /// inner loop advances i over the next PartCount - 1 entries, joining their PartText. For
        /// example, entries [A part 1 of 3, A part 2, A part 3, B part 1 of 1] give two rows: A
        /// with three joined texts and B with one, because i ends on A's last part before the outer
        /// i++. This relies on a recipient's parts being consecutive and in order.
        /// </summary>
        private DataTable _getJobItemDataTable(ActiveSSJobItem activeSsJobItem)
        {
            var jobItemDt = _getRecipientStatusDt();
            for (var i = 0; i < activeSsJobItem.RecpList.Count; i++)
            {
                var recipient = activeSsJobItem.RecpList.ElementAt(i);
                if (recipient.PartId == 1)
                {
                    var row = jobItemDt.NewRow();

                    row["MessageId"] = recipient.MessageId;
                    row["OrderId"] = recipient.OrderId;
                    row["PackId"] = recipient.PackId;
                    row["StatusId"] = (int)recipient.Status;
                    row["FixedAddress"] = recipient.FixedAddress;
                    // A provisional id so the row has a RemoteMsgId before sending. It is replaced
                    // by the API's messageId on every path except the exception path.
                    row["RemoteMsgId"] = _generateLongUniqueNumericId(recipient.MessageId, recipient.OrderId).ToString();
                    var recipientTextSb = new StringBuilder();
                    for (var partIndex = 1; partIndex <= recipient.PartCount; partIndex++)
                    {
                        if (partIndex > 1)
                        {
                            i++;
                            // If the list ends before PartCount parts are found, the row keeps the
                            // text gathered so far.
                            if (i >= activeSsJobItem.RecpList.Count) { break; }
                            recipient = activeSsJobItem.RecpList.ElementAt(i);
                        }
                        recipientTextSb.Append(recipient.PartText);
                    }

                    row["Text"] = recipientTextSb;

                    jobItemDt.Rows.Add(row);
                }
                else
                {
                    // An entry reached by the outer loop with a PartId other than 1 has no first
                    // part in this pass. It gets no row and is written straight away as
                    // ErrorOnSending.
                    MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(new MessageStatus()
                    {
                        MessageId = recipient.MessageId,
                        OrderId = recipient.OrderId,
                        Status = RecipientStatus.ErrorOnSending,
                        StatusDate = DateTime.UtcNow,
                        ConnectionId = 0
                    });
                }
            }

            return jobItemDt;
        }

        /// <summary>
        /// Schema shared by the row builder and both _updateRemoteStatuses overloads. Those
        /// overloads cast MessageId, OrderId, PackId and StatusId to int, and RemoteStatus and
        /// RemoteMsgId to string, so these columns must hold values before a row is persisted.
        /// </summary>
        private DataTable _getRecipientStatusDt()
        {
            var recipientStatusDt = new DataTable
            {
                Columns =
                {
                    {"MessageId", typeof (Int32)},
                    {"OrderId", typeof (Int32)},
                    {"PackId", typeof (Int32)},
                    {"StatusId", typeof (Int32)},
                    {"RemoteMsgId", typeof (String)},
                    {"FixedAddress", typeof (String)},
                    {"Text", typeof (String)},
                    {"RemoteStatus", typeof (String)},
                    {"RequestReportDate", typeof (DateTime)}
                }
            };
            return recipientStatusDt;
        }


        /// <summary>
        /// The id is the local time to tenths of a second, then orderId, then messageId, cut to its
        /// last 18 digits so it fits in a long. For example, "202401021530459" + "12" + "345"
        /// becomes "240102153045912345": the leading time digits go, the ids are kept.
        /// </summary>
        private long _generateLongUniqueNumericId(int messageId, int orderId)
        {
            // Because only the last 18 digits survive, long ids eat into the time digits first.
            // For example, a 9-digit orderId and a 9-digit messageId leave no time digits at all.
            var id = DateTime.Now.ToString("yyyyMMddHHmmssf") + orderId.ToString() + messageId.ToString();
            id = id.Length > 18 ? id.Substring(id.Length - 18) : id; // substring to 18 digit
            return long.Parse(id); // Return long
        }

        /// <summary>
        /// Persists one row, with all dates sharing a single UTC timestamp. RemoteStatus is cut to
        /// 50 characters, so a 70-character reason keeps its first 50, and the int StatusId becomes
        /// a RecipientStatus via Enum.Parse of its decimal text. The record goes to
        /// InsertBulkRecipientStatus as a one-item list tagged with this gateway's Name.
        /// </summary>
        private void _updateRemoteStatuses(DataRow dataRow)
        {
            var messageStatusList = new List<MessageStatus>();
            var nowUtc = DateTime.UtcNow;

            TelvirixCorpLog.InfoFormat("UpdateRemoteStatuses add to list RemoteStatus: " + dataRow["RemoteStatus"] + " RemoteMsgId: " + dataRow["RemoteMsgId"]);

            var messageStatus = new MessageStatus()
            {
                MessageId = (int)dataRow["MessageId"],
                OrderId = (int)dataRow["OrderId"],
                StatusDate = nowUtc,
                OutDate = nowUtc,
                RemoteStatus = !string.IsNullOrEmpty((string)dataRow["RemoteStatus"]) && ((string)dataRow["RemoteStatus"]).Length > 50 ? ((string)dataRow["RemoteStatus"]).Substring(0, 50) : (string)dataRow["RemoteStatus"],
                SequenceId = "",
                RemoteMsgId = (string)dataRow["RemoteMsgId"],
                Status = (RecipientStatus)Enum.Parse(typeof(RecipientStatus), ((int)dataRow["StatusId"]).ToString()),
                RequestReportDate = nowUtc,
                OutRequestDate = nowUtc,
                PackId = (int)dataRow["PackId"],
                UpdateType = EMessageStatusUpdateType.PackId,
            };
            messageStatusList.Add(messageStatus);
            MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(messageStatusList, Name);
        }

        /// <summary>
        /// Table-wide form of the same mapping. Each row gets its own UtcNow timestamp, and all
        /// rows go to the store in one InsertBulkRecipientStatus call.
        /// </summary>
        private void _updateRemoteStatuses(DataTable jobItemDt, int messageId)
        {

            var messageStatusList = new List<MessageStatus>();
            foreach (DataRow dataRow in jobItemDt.Rows)
            {
                var nowUtc = DateTime.UtcNow;
                var messageStatus = new MessageStatus
                {
                    MessageId = (int)dataRow["MessageId"],
                    OrderId = (int)dataRow["OrderId"],
                    StatusDate = nowUtc,
                    OutDate = nowUtc,
                    RemoteStatus = !string.IsNullOrEmpty((string)dataRow["RemoteStatus"]) && ((string)dataRow["RemoteStatus"]).Length > 50 ? ((string)dataRow["RemoteStatus"]).Substring(0, 50) : (string)dataRow["RemoteStatus"],
                    SequenceId = "",
                    RemoteMsgId = (string)dataRow["RemoteMsgId"],
                    Status = (RecipientStatus)Enum.Parse(typeof(RecipientStatus), ((int)dataRow["StatusId"]).ToString()),
                    RequestReportDate = nowUtc,
                    OutRequestDate = nowUtc,
                    PackId = (int)dataRow["PackId"],
                    UpdateType = EMessageStatusUpdateType.PackId,
                };
                messageStatusList.Add(messageStatus);
            }
            MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(messageStatusList, Name);
        }

        /// <summary>
        /// Overwrites RemoteStatus and StatusId on every row regardless of what they held. Other
        /// columns, RemoteMsgId included, are left as they were.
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
        /// Empty, so polling for reports does nothing and recipients keep the status written at
        /// send time.
        /// </summary>
        public override void GetRecipientReport()
        {
            // Not support report
        }

        private void DoGetRecipientReport(ICollection<Recipient> recipients)
        {
            // Not support report

        }
        /// <summary>
        /// Translates a numeric lifecycle id into its name. Ids outside the listed set give an
        /// empty string.
        /// </summary>
        private string _getRemoteStatusString(int lifecycle_status_id)
        {
            switch (lifecycle_status_id)
            {
                case 1:
                    return "TO_BE_SENT";
                case 2:
                    return "IN_PROGRESS";
                case 3:
                    return "DELIVERY_REPORT_WAITING";
                case 10:
                    return "DELIVERY_REPORT_NOT_NEED";
                case 11:
                    return "DELIVERED_TO_CUSTOMER";
                case 12:
                    return "UNDELIVERED_TO_CUSTOMER";
                case 13:
                    return "MESSAGE_FAILURE";
                case 14:
                    return "UNDETERMINED";
                case 15:
                    return "DELETED";
                case 16:
                    return "NOT_SEND";
                case 17:
                    return "DELIV_REP_NONEED_SMS_NACK";
                case 18:
                    return "DELIV_REP_NONEED_TIMEOUT";
                case 19:
                    return "SESSION_EXPIRED";
                case 20:
                    return "NOT_SEND_DUE_TIME";
                case 21:
                    return "UNDETERMINED_BY_DB";
                case 22:
                    return "RETRIED_UNDELIVERED";
                case 23:
                    return "SESSION_EXPIRED_BY_DB";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Buckets lifecycle ids: 1 to 3 map to OnRemote, only 11 means Delivered, and 19 or any
        /// unlisted id gives NoDeliveryData. All the rest, 10 included, give NotDelivered, so 10
        /// and 12 both map to NotDelivered.
        /// </summary>
        private RecipientStatus _getRecipientStatusEnum(int lifecycle_status_id)
        {
            switch (lifecycle_status_id)
            {
                case 1:
                case 2:
                case 3:
                    return RecipientStatus.OnRemote;
                case 10:
                    return RecipientStatus.NotDelivered; //'DELIVERY_REPORT_NOT_NEED'
                case 11:
                    return RecipientStatus.Delivered; //'DELIVERED_TO_CUSTOMER'
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                case 17:
                case 18:
                    return RecipientStatus.NotDelivered; //'UNDELIVERED_TO_CUSTOMER','MESSAGE_FAILURE','UNDETERMINED','DELETED','NOT_SEND','DELIV_REP_NONEED_SMS_NACK','DELIV_REP_NONEED_TIMEOUT'
                case 19:
                    return RecipientStatus.NoDeliveryData; //'SESSION_EXPIRED'
                case 20:
                case 21:
                case 22:
                case 23:
                    return RecipientStatus.NotDelivered; //'NOT_SEND_DUE_TIME','UNDETERMINED_BY_DB','RETRIED_UNDELIVERED','SESSION_EXPIRED_BY_DB'
                default:
                    return RecipientStatus.NoDeliveryData;
            }
        }

        #region Unsuported

        /// <summary>
        /// Empty, so recipients handed to the bulk path get neither a send nor a status from this
        /// gateway.
        /// </summary>
        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            // Gateway not supported
        }

        /// <summary>
        /// Empty, so no credit figure is read or written for the user settings.
        /// </summary>
        public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
        {
            // API doesn't support.
        }

        #endregion
    }
}
