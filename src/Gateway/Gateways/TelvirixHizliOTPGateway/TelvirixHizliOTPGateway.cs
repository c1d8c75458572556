/*
 * Sends one SMS per recipient to a JSON HTTP API, authenticated with a cached OAuth
 * client-credentials bearer token. SendRecipientSS first calls EnsureValidToken, which reuses or
 * refreshes the token held in _accessToken and _tokenExpiry across calls. It then builds a
 * DataTable per job item, folding multipart recipients into single rows, and posts each row. The
 * response is mapped onto the row's status columns, and each row is persisted at once through
 * UpdateRemoteStatuses. Delivery reports, bulk sending and credit queries are empty here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading;

using log4net;
using Newtonsoft.Json;
using RestSharp;

using SMSCenter.Gateway.Gateways.TelvirixHizliOTPGateway.POCOs;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.Gateway.MessageTypes.Internals;
using SMSCenter.SystemClasses;
using SMSCenter.Users.Configs;
using System.ComponentModel.Design;

namespace SMSCenter.Gateway.Gateways.TelvirixHizliOTPGateway
{
    /// <summary>
    /// Only _accessToken and _tokenExpiry change after construction; the other fields come from
    /// config once.
    /// </summary>
    public class TelvirixHizliOTPGateway : GatewayBase
    {
        private readonly string _apiUsername;
        private readonly string _apiPassword;
        private readonly string _tokenUrl;
        private readonly string _apiBaseUrl;
        private readonly string _sendSmsEndpoint;
        private readonly string _scope;
        /// <summary>
        /// An empty token together with an expiry of DateTime.MinValue makes the first
        /// EnsureValidToken call fetch a token.
        /// </summary>
        private string _accessToken;
        private DateTime _tokenExpiry;

        public ILog TelvirixHizliLog => SMSCenter.SystemClasses.LogManager.TelvirixCorpLog;
        /// <summary>
        /// Delivery reports are not polled for this gateway, and GetRecipientReport below does
        /// nothing.
        /// </summary>
        public override bool CanRequestReports => false;

        /// <summary>
        /// The five keys apiUsername, apiPassword, tokenUrl, apiBaseUrl and sendSmsEndpoint must
        /// exist, because the dictionary indexer throws for a missing key. Only scope is optional.
        /// </summary>
        public TelvirixHizliOTPGateway(string name, IDictionary<string, string> config, CancellationTokenSource cancellationTokenSource)
            : base(name, config, cancellationTokenSource)
        {
            // Populate Configs
            _apiUsername = config["apiUsername"];
            _apiPassword = config["apiPassword"];
            _tokenUrl = config["tokenUrl"];
            _apiBaseUrl = config["apiBaseUrl"];
            _sendSmsEndpoint = config["sendSmsEndpoint"];
            // The default applies when the key is missing or present with a null value.
            _scope = config.TryGetValue("scope", out string scope) && scope != null ? scope : "generic"; // Default to "generic" if not specified

            _accessToken = string.Empty;
            _tokenExpiry = DateTime.MinValue;
        }

        /// <summary>
        /// Returns true at once while a non-empty token is cached and UTC time is before its
        /// expiry. Otherwise it posts a client-credentials form to _tokenUrl, stores the new token
        /// and expiry, and returns true. Non-200 replies, empty bodies, null deserialization and
        /// exceptions all return false and leave the cached fields unchanged. A response with a
        /// null access_token still returns true, but the next call then fetches again.
        /// </summary>
        private bool EnsureValidToken()
        {
            if (!string.IsNullOrEmpty(_accessToken) && DateTime.UtcNow < _tokenExpiry)
            {
                return true;
            }

            try
            {
                // A fresh client is created per refresh because the token URL is separate from
                // _apiBaseUrl.
                var tokenClient = new RestClient(_tokenUrl);
                var tokenRequest = new RestRequest(Method.POST);
                // client_id and client_secret carry the configured API username and password, sent
                // as form fields.
                tokenRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                tokenRequest.AddParameter("grant_type", "client_credentials");
                tokenRequest.AddParameter("scope", _scope);
                tokenRequest.AddParameter("client_id", _apiUsername);
                tokenRequest.AddParameter("client_secret", _apiPassword);

                TelvirixHizliLog.InfoFormat("Requesting new access token from: {0}", _tokenUrl);

                var tokenResponse = tokenClient.Execute(tokenRequest);
                // Only status 200 with a body counts; any other status or an empty body goes to
                // the error log below.
                if (tokenResponse.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(tokenResponse.Content))
                {
                    var tokenData = JsonConvert.DeserializeObject<TokenResponse>(tokenResponse.Content);
                    if (tokenData != null)
                    {
                        _accessToken = tokenData.access_token;
                        // Set token expiry with 1 minute buffer
                        int expiresIn = tokenData.expires_in > 0 ? tokenData.expires_in : 3600; // Default to 1 hour if not specified
                        // Example: expires_in 3600 gives an expiry 3540 seconds from now. With
                        // expires_in of 60 or less the expiry lands at or before now, so every
                        // call fetches a new token.
                        _tokenExpiry = DateTime.UtcNow.AddSeconds(expiresIn - 60); // Subtract 60 seconds (1 minute) safety buffer

                        TelvirixHizliLog.InfoFormat("Successfully obtained new access token, expires in {0} seconds", expiresIn);
                        return true;
                    }
                }

                // Reached on a non-200 status, an empty body, or a body that deserialized to null.
                TelvirixHizliLog.ErrorFormat("TelvirixHizliLog Failed to obtain access token. Status: {0}, Response: {1}",
                    tokenResponse.StatusCode, tokenResponse.Content);
                return false;
            }
            catch (Exception ex)
            {
                TelvirixHizliLog.Error("TelvirixHizliLog Error obtaining access token", ex);
                return false;
            }
        }

        /// <summary>
        /// If no token can be obtained, it returns before any row is built, leaving recipient
        /// statuses untouched. Otherwise each job item gets its own table. Each row is sent, and
        /// its outcome is written back through UpdateRemoteStatuses inside that row's own try
        /// block. A failure therefore stops only the current row.
        /// </summary>
        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            if (!EnsureValidToken())
            {
                Log.Error("TelvirixHizliLog Failed to obtain valid access token for TelvirixHizliOTPGateway");
                return;
            }

            // One client serves every row; _sendSmsEndpoint is resolved against this base URL.
            RestClient restClient = new RestClient(_apiBaseUrl);

            foreach (ActiveSSJobItem activeSsJobItem in activeJob.ItemList)
            {
                // The table has one row per complete message, with parts already joined, so each
                // row is one API call.
                DataTable jobItemDt = _getJobItemDataTable(activeSsJobItem);

                foreach (DataRow dataRow in jobItemDt.Rows)
                {
                    try
                    {
                        Log.InfoFormat("TelvirixHizliLog OK jobprovider: TELVIRIX Hizli OTP SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.",
                            activeSsJobItem.Messg.MessageId, activeJob.GatewayName, activeSsJobItem.RecpList.Count, 0, activeSsJobItem.RecpList.Count);

                        // Credentials are looked up per row from the message owner's settings and
                        // sent in the JSON body.
                        UserSettingsTcell userSettingsTcell = MainSystem.Context.Users.GetUser(activeSsJobItem.Messg.UserId).SettingsTcell;

                        string phone = (string)dataRow["FixedAddress"];
                        // Numbers already starting with "90" pass unchanged; anything else gets
                        // "00" in front. For example, "905551234567" stays as it is, while
                        // "4915112345678" becomes "004915112345678". This matches the format
                        // described for code 17 in the error table.
                        phone = phone.StartsWith("90") ? phone : "00" + phone;

                        // Generated again at send time, so it can differ from the id written when
                        // the table was built. Every branch below that gets an HTTP response
                        // overwrites RemoteMsgId.
                        string remoteMsgId = _generateLongUniqueNumericId(activeSsJobItem.Messg.MessageId, (int)dataRow["OrderId"]).ToString(); // Generate unique remote message id

                        RestRequest restRequest = new RestRequest(_sendSmsEndpoint, Method.POST);

                        // Add authorization headers
                        restRequest.AddHeader("Authorization", "Bearer " + _accessToken);
                        // The bearer token from EnsureValidToken goes in the header above, and the
                        // JSON content type matches the body added below.
                        restRequest.AddHeader("Content-Type", "application/json");

                        // Plain, TC-kimlik and vergi-no SMS types map to TX, their Turkish
                        // variants to TR_TX, and their Unicode variants to UC. Any other type key
                        // falls back to TX.
                        string dataCoding;

                        //check message type key and set to TX for plain SMS messages
                        if (activeSsJobItem.Messg.MessageTypeKey.Equals(SmsMessageType.TypeKey) ||
                            activeSsJobItem.Messg.MessageTypeKey.Equals(TcKimlikMessageType.TypeKey) ||
                            activeSsJobItem.Messg.MessageTypeKey.Equals(VergiNoMessageType.TypeKey))
                        {
                            dataCoding = "TX";
                        }
                        else if (activeSsJobItem.Messg.MessageTypeKey.Equals(TurkceSmsMessageType.TypeKey) ||
                            activeSsJobItem.Messg.MessageTypeKey.Equals(TcKimlikTurkceSmsMessageType.TypeKey) ||
                            activeSsJobItem.Messg.MessageTypeKey.Equals(VergiNoTurkceSmsMessageType.TypeKey))
                        {
                            dataCoding = "TR_TX";
                        }
                        else if (activeSsJobItem.Messg.MessageTypeKey.Equals(UnicodeSmsMessageType.TypeKey) ||
                            activeSsJobItem.Messg.MessageTypeKey.Equals(TcKimlikUnicodeMessageType.TypeKey) ||
                            activeSsJobItem.Messg.MessageTypeKey.Equals(VergiNoUnicodeMessageType.TypeKey))
                        {
                            dataCoding = "UC";
                        }
                        else
                        {
                            dataCoding = "TX";
                        }

                        // An anonymous object is serialized, so its property names become the JSON
                        // keys. isTurktelekom is always false and isNotification always true.
                        string requestBody = JsonConvert.SerializeObject(new
                        {
                            transactionId = remoteMsgId,
                            username = userSettingsTcell.TELVIRIX_USERNAME,
                            password = userSettingsTcell.TELVIRIX_PASSWORD,
                            smsHeader = activeSsJobItem.Messg.FromName,
                            isTurktelekom = false,
                            smsType = dataCoding,
                            isNotification = true,
                            destinationMsisdn = phone,
                            content = (string)dataRow["Text"],
                            messageId = activeSsJobItem.Messg.MessageId
                        });

                        restRequest.AddParameter("application/json", requestBody, ParameterType.RequestBody);

                        // Every occurrence of the password text is masked before logging. An empty
                        // or null password skips the mask, because string.Replace throws on a null
                        // or empty old value.
                        string loggedRequestBody = string.IsNullOrEmpty(userSettingsTcell.TELVIRIX_PASSWORD)
                            ? requestBody
                            : requestBody.Replace(userSettingsTcell.TELVIRIX_PASSWORD, "***");
                        TelvirixHizliLog.InfoFormat("TelvirixHizliLog TELVIRIX Hizli OTP SendRecipientSS SMS request: {0}", loggedRequestBody);

                        IRestResponse httpResult = restClient.Execute(restRequest);

                        // Only 200 is treated as delivered to the API; any other status, including
                        // other 2xx codes, takes the error branch.
                        if (httpResult.StatusCode == HttpStatusCode.OK)
                        {
                            TelvirixHizliLog.InfoFormat("TELVIRIX Hizli OTP SendRecipientSS SMS sent successfully. Response: {0}", httpResult.Content);
                            // Parse the response to get result code and status
                            try
                            {
                                var response = JsonConvert.DeserializeObject<SendSmsResponse>(httpResult.Content);

                                if (response != null)
                                {
                                    int resultCode = response.resultCode;
                                    // A missing desc becomes "Unknown Status", which can never
                                    // pass the success check below.
                                    string resultStatus = response.desc ?? "Unknown Status";
                                    string resultContent = response.content ?? string.Empty;

                                    // Set RemoteStatus to desc value and result code for recipient updates
                                    dataRow["RemoteStatus"] = resultStatus + "," + resultCode.ToString();

                                    // Result code 0 with status "success" means the message was accepted
                                    if (resultCode == 0 && resultStatus.ToLower() == "success")
                                    {
                                        // Accepted only for resultCode 0 with desc "success" in
                                        // any case. For example,
                                        // {"resultCode":0,"desc":"Success","content":"123"} gives
                                        // Queued, RemoteMsgId "123" and RemoteStatus "Success,0".
                                        // An empty content keeps the generated id.
                                        dataRow["StatusId"] = (int)RecipientStatus.Queued;
                                        dataRow["RemoteMsgId"] = !string.IsNullOrEmpty(resultContent) ? resultContent : remoteMsgId;
                                    }
                                    else
                                    {
                                        // The API answered but rejected the message; this is
                                        // SendError, as opposed to ErrorOnSending, which is used
                                        // for transport and parsing problems.
                                        dataRow["StatusId"] = (int)RecipientStatus.SendError;
                                        dataRow["RemoteMsgId"] = remoteMsgId;
                                    }
                                }
                                else
                                {
                                    // Response was null after deserialization
                                    dataRow["RemoteStatus"] = "Invalid response format";
                                    // Deserialization returned null, for example when the body is
                                    // the JSON literal null.
                                    dataRow["StatusId"] = (int)RecipientStatus.ErrorOnSending;
                                    dataRow["RemoteMsgId"] = remoteMsgId;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Handle JSON parsing errors
                                dataRow["RemoteStatus"] = "Error parsing response: " + ex.Message;
                                // Malformed JSON lands here; the exception text becomes the status
                                // and is cut to 50 characters on persistence.
                                dataRow["StatusId"] = (int)RecipientStatus.ErrorOnSending;
                                dataRow["RemoteMsgId"] = remoteMsgId;
                                TelvirixHizliLog.Error("Error parsing SMS response", ex);
                            }

                            // Persisted for every parsed outcome, one row per call, before the
                            // next row is sent.
                            UpdateRemoteStatuses(dataRow);
                        }
                        else
                        {
                            // For example, "ErrorOnConnection: InternalServerError - ..." is
                            // stored; only its first 50 characters survive UpdateRemoteStatuses.
                            dataRow["RemoteStatus"] = "ErrorOnConnection: " + httpResult.StatusCode.ToString() + " - " + httpResult.Content;
                            dataRow["StatusId"] = (int)RecipientStatus.ErrorOnSending;
                            dataRow["RemoteMsgId"] = remoteMsgId;

                            Log.Warn("TelvirixHizliLog Connection not established! TelvirixHizliOTP MessageId:" + activeSsJobItem.Messg.MessageId);
                            UpdateRemoteStatuses(dataRow);
                        }
                    }
                    catch (Exception e)
                    {
                        // This rewrites RemoteStatus and StatusId on every row of the table, but
                        // only the current row is persisted here. Later rows get their own values
                        // when they are processed.
                        SetSendErrorResultDt(jobItemDt, "ErrorOnSending: " + e.Message, RecipientStatus.ErrorOnSending);
                        Log.Warn("TelvirixHizliLog TELVIRIX Hizli OTP SS Unknown Exception! MessageId:" + activeSsJobItem.Messg.MessageId, e);

                        // RemoteMsgId keeps the value from table building unless a branch above
                        // had already replaced it.
                        UpdateRemoteStatuses(dataRow);
                    }
                }
            }
        }

        /// <summary>
        /// Walks RecpList in order. A recipient with PartId 1 starts a row and consumes the next
        /// PartCount - 1 entries as its further parts, joining their PartText. Parts must therefore
        /// be consecutive and in order. An entry met at the top with any other PartId gets no row
        /// and is stored at once as ErrorOnSending. For example, [A part 1 of 2, A part 2, B part 1
        /// of 1, C part 2] gives rows for A (joined text) and B, while C is marked as an error.
        /// </summary>
        private DataTable _getJobItemDataTable(ActiveSSJobItem activeSsJobItem)
        {
            DataTable dt = _getRecipientStatusDt();

            for (int i = 0; i < activeSsJobItem.RecpList.Count; i++)
            {
                Recipient recipient = activeSsJobItem.RecpList.ElementAt(i);

                if (recipient.PartId == 1)
                {
                    DataRow dr = dt.NewRow();
                    dr["MessageId"] = recipient.MessageId;
                    dr["OrderId"] = recipient.OrderId;
                    dr["PackId"] = recipient.PackId;
                    dr["StatusId"] = (int)recipient.Status;
                    dr["FixedAddress"] = recipient.FixedAddress;
                    // Placeholder id; SendRecipientSS replaces it once a response arrives.
                    dr["RemoteMsgId"] = _generateLongUniqueNumericId(recipient.MessageId, recipient.OrderId).ToString();

                    StringBuilder sbText = new StringBuilder();

                    // With a PartCount of 0 or less the loop does not run, and the row's text
                    // stays empty.
                    for (int j = 1; j <= recipient.PartCount; j++)
                    {
                        if (j > 1)
                        {
                            // Advancing the outer index means the parts consumed here are skipped
                            // by the outer loop. If the list ends early, the row keeps whatever
                            // parts were found.
                            i++;
                            if (i >= activeSsJobItem.RecpList.Count)
                                break;

                            recipient = activeSsJobItem.RecpList.ElementAt(i);
                        }
                        // The appended entry's PartId is not checked; position alone decides which
                        // texts are joined.
                        sbText.Append(recipient.PartText);
                    }
                    dr["Text"] = sbText;

                    dt.Rows.Add(dr);
                }
                else
                {
                    // Orphan parts are written straight to storage with ConnectionId 0 and never
                    // reach the send loop.
                    MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(new MessageStatus
                    {
                        MessageId = recipient.MessageId,
                        OrderId = recipient.OrderId,
                        Status = RecipientStatus.ErrorOnSending,
                        StatusDate = DateTime.UtcNow,
                        ConnectionId = 0
                    });
                }
            }

            return dt;
        }

        /// <summary>
        /// UpdateRemoteStatuses casts MessageId, OrderId, PackId and StatusId to int, and
        /// RemoteStatus and RemoteMsgId to string, so those column types must stay as they are.
        /// </summary>
        private DataTable _getRecipientStatusDt()
        {
            return new DataTable
            {
                Columns =
            {
                {"MessageId", typeof(int)},
                {"OrderId", typeof(int)},
                {"PackId", typeof(int)},
                {"StatusId", typeof(int)},
                {"RemoteMsgId", typeof(string)},
                {"FixedAddress", typeof(string)},
                {"Text", typeof(string)},
                {"RemoteStatus", typeof(string)},
                {"RequestReportDate", typeof(DateTime)}
            }
            };
        }

        /// <summary>
        /// Generates a unique numeric ID suitable for remote API integration.
        /// Combines a local timestamp with orderId and messageId to create a unique identifier.
        /// </summary>
        /// <param name="messageId">The message ID from the current recipient</param>
        /// <param name="orderId">The order ID from the recipient</param>
        /// <returns>A unique number that can be sent to the remote API</returns>
        private long _generateLongUniqueNumericId(int messageId, int orderId)
        {
            // Get a timestamp for uniqueness, down to tenths of a second
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssf");

            // The timestamp is 15 digits, followed by the orderId and messageId digits.
            string uniqueId = timestamp + orderId.ToString() + messageId.ToString();

            // Cutting to the last 18 digits drops leading time digits and keeps the ids whole.
            uniqueId = uniqueId.Length > 18 ? uniqueId.Substring(uniqueId.Length - 18) : uniqueId; // Limit to 18 digits so the value fits in a long

            // At most 18 digits always fit in a long, whose maximum has 19 digits.
            return long.Parse(uniqueId);
        }

        /// <summary>
        /// Builds one MessageStatus from the row and sends it as a one-element list to
        /// InsertBulkRecipientStatus, tagged with this gateway's Name and keyed by PackId. StatusId
        /// goes through Enum.Parse on its numeric text. RemoteStatus longer than 50 characters is
        /// cut to its first 50; a 70-character status keeps characters 0 to 49.
        /// </summary>
        private void UpdateRemoteStatuses(DataRow dataRow)
        {
            List<MessageStatus> recipientStatusList = new List<MessageStatus>();

            // One timestamp is shared by StatusDate, OutDate, RequestReportDate and
            // OutRequestDate.
            var now = DateTime.UtcNow;
            TelvirixHizliLog.InfoFormat("UpdateRemoteStatuses add to list RemoteStatus: " + dataRow["RemoteStatus"]?.ToString() + " RemoteMsgId: " + dataRow["RemoteMsgId"]?.ToString());
            MessageStatus recipientStatusUpdate = new MessageStatus
            {
                MessageId = (int)dataRow["MessageId"],
                OrderId = (int)dataRow["OrderId"],
                StatusDate = now,
                OutDate = now,
                //RemoteStatus is shortened to 50 chars
                RemoteStatus = !string.IsNullOrEmpty((string)dataRow["RemoteStatus"]) && ((string)dataRow["RemoteStatus"]).Length > 50
                    ? ((string)dataRow["RemoteStatus"]).Substring(0, 50)
                    : (string)dataRow["RemoteStatus"],
                SequenceId = "", // No sequence ID in SS
                RemoteMsgId = (string)dataRow["RemoteMsgId"],
                Status = (RecipientStatus)Enum.Parse(typeof(RecipientStatus), ((int)dataRow["StatusId"]).ToString()),
                RequestReportDate = now,
                OutRequestDate = now,
                PackId = (int)dataRow["PackId"],
                UpdateType = EMessageStatusUpdateType.PackId
            };
            recipientStatusList.Add(recipientStatusUpdate);

            MainSystem.Context.Gateway.Messages.InsertBulkRecipientStatus(recipientStatusList, Name);
        }

        /// <summary>
        /// Sets the same status and text on every row but leaves RemoteMsgId as it was.
        /// </summary>
        private void SetSendErrorResultDt(DataTable jobItemDt, string remoteStatus, RecipientStatus recipientStatus)
        {
            foreach (DataRow dataRow in jobItemDt.Rows)
            {
                dataRow["RemoteStatus"] = remoteStatus;
                dataRow["StatusId"] = (int)recipientStatus;
            }
        }


        /// <summary>
        /// Does nothing, in line with CanRequestReports being false.
        /// </summary>
        public override void GetRecipientReport() { }

        /// <summary>
        /// Bulk sending and credit lookup do nothing for this gateway; sending happens only through
        /// SendRecipientSS.
        /// </summary>
        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients) { }

        public override void SetCreditResult(UserSettingsTcell userSettingsTcell) { }
    }
}
