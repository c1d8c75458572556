/*
 * Synchronises consent records between the AddressBook database and a remote REST service, in
 * three phases that DoWork runs in order. Pending records are pushed in per-user batches, then the
 * status of earlier bulk requests is read back, and finally each user's change feed is fetched as
 * raw JSON. Every batch or queue item gets its own bearer token from _getAccessToken, with up to
 * 100 attempts. Results go back to the database through SqlBulkCopy into temporary tables, or
 * through a stored procedure for the change JSON. Parallel.ForEach is always capped at one degree
 * of parallelism, so each item is handled in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.Data.SqlClient;
using System.Data;
using SMSCenter.Users.Configs;

namespace SMSCenter.IYSOrg
{
    /// <summary>
    /// One instance holds the service address, the credentials and the logger; all three phases use
    /// this shared read-only state.
    /// </summary>
    public class IYSOrgManagement 
    {
        /// <summary>
        /// Base URL for every RestClient this class creates, taken from the gateway variables when
        /// the instance is built.
        /// </summary>
        private readonly string _remoteAddress;
        /// <summary>
        /// Sent with _password as the username/password pair in the token request body.
        /// </summary>
        private readonly string _userName;
        private readonly string _password;

        /// <summary>
        /// Target of all progress, request, response and error logging; failures are logged here
        /// rather than thrown.
        /// </summary>
        private log4net.ILog Log { get; set; }
        /// <summary>
        /// Keys are the integer values of the consent source enum, and each maps to the source
        /// string sent for individual recipients. A source with no entry throws
        /// KeyNotFoundException during payload serialisation. That happens outside the method's try
        /// block, so it escapes _pushBulkPermissions.
        /// </summary>
        public readonly Dictionary<int, string> _sourceMapping = new Dictionary<int, string>()
        {
            {6 , "HS_EPOSTA" },
{8, "HS_MESAJ" },
{10, "HS_2015" },
{11, "HS_WEB" },
{16, "HS_CAGRI_MERKEZI" },
{17, "HS_EORTAM" },
{18, "HS_FIZIKSEL_ORTAM" },
{20, "HS_KARAR" },
{21, "HS_ATM" },
{22, "HS_MOBIL" },
{23, "HS_SOSYAL_MEDYA" },
{24, "IYS_BIREYSEL" },
{25, "IYS_TACIR" }
        };

        /// <summary>
        /// Only the logger is stored. The remote address is read once here and does not change for
        /// the life of the instance.
        /// </summary>
        public IYSOrgManagement(log4net.ILog log, object globalIYSOrgManagerJobTaskSynch)
        {
            this.Log = log;
            this._remoteAddress = MainSystem.Context.Gateway.Variables.IYSOrgAddress;
            this._userName = "api.user@sender.example";
            this._password = "<IYS_API_PASSWORD>";
        }

        /// <summary>
        /// Each phase loads its own queue from the database, so a failure in one phase's items does
        /// not stop the next phase from running.
        /// </summary>
        public void DoWork()
        {
            PushPermissions();
            ReadPermissionStatuses();
            ReadChanges();
        }

        public void PushPermissions()
        {
            // Records are grouped by UserId, so every batch belongs to a single user, which lets
            // one settings lookup serve the whole batch. Split(100) then divides each user's
            // records into the batches handled one after another.
            Parallel.ForEach(this._getPushQueue().GroupBy(q => q.UserId).SelectMany(g => g.ToArray().Split(100)), new ParallelOptions() { MaxDegreeOfParallelism = 1 }, m =>
            {
                // A null batch is only logged and skipped.
                if (m != null)
                {
                    // _getAccessToken returns an empty string on failure and exceptions are
                    // swallowed, so the loop stops on the first non-empty token or after 100
                    // attempts.
                    int accessTokenRetryCount = 100;
                    String accessToken = string.Empty;

                    while (accessTokenRetryCount > 0 && string.IsNullOrEmpty(accessToken))
                    {
                        try 
                        { 
                            accessTokenRetryCount--;
                            accessToken = this._getAccessToken();
                        } 
                        catch (Exception ex) 
                        { 

                        }
                    }
                    // When every attempt fails, this batch is dropped without writing anything,
                    // and its records remain in the database queue as they were.
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        Log.Warn($"IYSOrgManagement Access Token Push: error");
                        return;
                    }

                    // The logged number is the attempts left. A token on the first try logs 99,
                    // and one on the last try logs 0.
                    Log.Warn($"IYSOrgManagement Access Token Push: ({accessTokenRetryCount})");

                    // Every record starts as Wait. The push then moves matched records to
                    // OnRemote, or 422-rejected ones to Completed, so anything unmatched is
                    // written back still marked Wait.
                    m.ToList().ForEach(q => q.Status = EAddressListRecipientIYSOrgActivationDetailStatus.Wait);

                    // UserId is 0 when the database column was null, and such a batch is neither
                    // pushed nor written.
                    var userId = m.FirstOrDefault().UserId; 
                    if (userId > 0)
                    {
                        _pushBulkPermissions(
                            MainSystem.Context.Users.SettingsProvider.UserSettingsIYSOrg_Get(userId),
                            m.ToList(), 
                            accessToken);
                        // The whole batch is written whatever the push outcome, because
                        // _pushBulkPermissions records success or failure on the items themselves.
                        _writeResultToSQL(m.ToList(), "IYSOrgActivationDetail_TempPushed");
                    }
                    else
                    {
                        Log.Warn($"IYSOrgManagement Access Token Push: NOT userID");
                    }
                }
                else
                {
                    Log.Warn($"IYSOrgManagement Access Token Push: NOT m");
                }
            });
      }

        public void ReadPermissionStatuses()
        {
            // Each queue entry pairs a RequestId (Key) with a UserId (Value). A null in either
            // makes .Value throw InvalidOperationException inside the loop.
            Parallel.ForEach(this._getReadQueue(), new ParallelOptions() { MaxDegreeOfParallelism = 1 }, m =>
            {
                int accessTokenRetryCount = 100;
                String accessToken = string.Empty;

                while (accessTokenRetryCount > 0 && string.IsNullOrEmpty(accessToken))
                {
                    try
                    {
                        accessTokenRetryCount--;
                        accessToken = this._getAccessToken();
                    }
                    catch (Exception ex)
                    {

                    }
                }
                if (string.IsNullOrEmpty(accessToken))
                {
                    Log.Warn($"IYSOrgManagement Access Token Read: error");
                    return;
                }

                Log.Warn($"IYSOrgManagement Access Token Read: ({accessTokenRetryCount})");

                // The returned details carry the RequestId and SubRequestId reported by the
                // service. A null result, from a transport error or a non-200 status, writes
                // nothing.
                var data = this._readBulkPermissionRequestStatus(
                    MainSystem.Context.Users.SettingsProvider.UserSettingsIYSOrg_Get(m.Value.Value), m.Key.Value, accessToken);
                if (data != null)
                    _writeResultToSQL(data, "IYSOrgActivationDetail_TempQueried");
            });
        }

        public void ReadChanges()
        {
            // Each entry pairs a user (Key) with an optional cursor (Value), which is passed as
            // the after parameter of the change request.
            Parallel.ForEach(this._getChangeQueue(), new ParallelOptions() { MaxDegreeOfParallelism = 1 }, m =>
            {
                int accessTokenRetryCount = 100;
                String accessToken = string.Empty;

                while (accessTokenRetryCount > 0 && string.IsNullOrEmpty(accessToken))
                {
                    try 
                    { 
                        accessTokenRetryCount--;
                        accessToken = this._getAccessToken();
                    } 
                    catch (Exception ex) 
                    { 

                    }
                }
                if (string.IsNullOrEmpty(accessToken))
                {
                    Log.Warn($"IYSOrgManagement Access Token Change: error");
                    return;
                }

                Log.Warn($"IYSOrgManagement Access Token Change: ({accessTokenRetryCount})");

                // The raw response body is stored unparsed through a stored procedure. The id it
                // returns is not used here.
                var data = this._readBulkChanges(
                    MainSystem.Context.Users.SettingsProvider.UserSettingsIYSOrg_Get(m.Key.Value), m.Value, accessToken);
                if(data != null)
                    this._writeJsonToSQL(m.Key.Value, data);
            });
        }

        #region _pushBulkPermissions
        /// <summary>
        /// Sends one batch as a single bulk consent request and updates the items in place with
        /// what the service reports. The caller then persists those item fields.
        /// </summary>
        private void _pushBulkPermissions(UserSettingsIYSOrgBrands userSettingsIYSOrg, List<IYSOrgActivationDetails> pushQueue, String accessToken)
        {
            RestClient restClient = new RestClient(_remoteAddress);
            // Timeout is int.MaxValue, so the request effectively waits as long as the service
            // takes.
            RestRequest requestBulkInsert = new RestRequest("/sps/{iysCode}/brands/{brandCode}/consents/request", Method.POST) { Timeout = int.MaxValue };

            requestBulkInsert.AddUrlSegment("iysCode", userSettingsIYSOrg.IYSCode.ToString());
            requestBulkInsert.AddUrlSegment("brandCode", userSettingsIYSOrg.BrandCode.ToString());

            // The bearer token is a default header on this client only. Each call creates its own
            // client.
            restClient.AddDefaultHeader("Authorization", string.Format("Bearer {0}", accessToken));
            // The unmapped items are logged before the payload is built, so both forms appear in
            // the log.
            Log.WarnFormat("IYSOrgManagement Raw Request\r\n{0}", JsonConvert.SerializeObject(pushQueue));
            var queueJSON = JsonConvert.SerializeObject(pushQueue.Select(m =>
            {
                // Trader records send no source or consentDate; those properties stay null and
                // NullValueHandling.Ignore drops them from the JSON. ConsentType "1" becomes
                // MESAJ, "2" becomes EPOSTA, and any other value, null included, becomes ARAMA.
                // ConsentRequest "N" becomes RET, and anything else becomes ONAY.
                if (m.ConsentSource == SMSCenter.SystemClasses.Address.EPermissionSource.ARTISANS_AND_TRADERS)
                {
                    return new IYSOrgInsertRequest()
                    {
                        recipient = m.ContactDetail,
                        type = (m.ConsentType == "1" ? "MESAJ" : (m.ConsentType == "2" ? "EPOSTA" : "ARAMA")),
                        status = (m.ConsentRequest == "N" ? "RET" : "ONAY"),
                        recipientType = "TACIR"
                    };
                }
                else
                {
                    // ConsentTimestamp.Value throws InvalidOperationException when the timestamp
                    // is null. In the format, the escaped colon is literal, while the unescaped
                    // one is the culture's time separator.
                    return new IYSOrgInsertRequest()
                    {
                        recipient = m.ContactDetail,
                        type = (m.ConsentType == "1" ? "MESAJ" : (m.ConsentType == "2" ? "EPOSTA" : "ARAMA")),
                        source = _sourceMapping[((int)m.ConsentSource)],
                        status = (m.ConsentRequest == "N" ? "RET" : "ONAY"),
                        consentDate = m.ConsentTimestamp.Value.ToString("yyyy-MM-dd HH\\:mm:ss"),
                        recipientType = "BIREYSEL"
                    };
                }
            }),
            Formatting.None,
            new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
            Log.WarnFormat("IYSOrgManagement Request\r\n{0}", queueJSON);

            requestBulkInsert.AddParameter("application/json", queueJSON, ParameterType.RequestBody);

            try
            {
                IRestResponse<IYSOrgBulkInsertResponse> response = restClient.Execute<IYSOrgBulkInsertResponse>(requestBulkInsert);
                Log.WarnFormat("IYSOrgManagement Response\r\n{0}", response.Content);

                // A null ErrorException means the call completed at transport level. Only then is
                // the status code examined; otherwise the items keep their Wait status.
                if (response.ErrorException == null )
                {
                    // Any status other than 202 Accepted counts as a failed batch, and no
                    // RequestId is assigned to any item.
                    if (response.StatusCode != HttpStatusCode.Accepted)
                    {
                        if (response.StatusCode == (HttpStatusCode)422)
                        {
                            // Each error's index is the item's position in the submitted array,
                            // which matches pushQueue order because the payload was built by
                            // Select over the same list. Index 3, for example, marks pushQueue[3]
                            // as Completed with application status "E" and the error code.
                            var errorResponse = JsonConvert.DeserializeObject<IYSOrgErrorRootObject<IYSOrgError422>>(response.Content);
                            foreach (var error in errorResponse.errors)
                            {
                                var failedItem = pushQueue[error.index];
                                failedItem.ConsentApplicationStatus = "E";
                                failedItem.ConsentApplicationResponse = error.code;
                                failedItem.Status = EAddressListRecipientIYSOrgActivationDetailStatus.Completed;
                            }
                        }

                        Log.WarnFormat("PushBulkPermission, The Bucket has an error. Response Message: \r\n{0}",
                                       response.Content);
                        // The remaining items keep Wait status, so they are written back unchanged
                        // apart from any 422 marks.
                        return;
                    }

                    // The bulk request id is shared by every item in the batch, and each item's
                    // own sub-request id is filled in below.
                    foreach (var pushItem in pushQueue)
                    {
                        pushItem.RequestId = response.Data.requestId;
                    }

                    // Sub-requests carry no item index, so each is matched back by content.
                    // Individual recipients match on timestamp and recipient, and traders match on
                    // recipient, status, type and trader source. When nothing matches, First
                    // throws, the catch below logs it, and the later sub-requests stay unmatched.
                    foreach (IYSOrgSubRequest subRequest in response.Data.subRequests)
                    {
                        IYSOrgActivationDetails matchedItem;
                        if (subRequest.recipientType == "BIREYSEL")
                        {
                            matchedItem = pushQueue.First(m => m.ConsentTimestamp == subRequest.consentDate &&
                                                               m.ContactDetail == subRequest.recipient);
                        }
                        else
                        {
                            matchedItem = pushQueue.First(m => m.ContactDetail == subRequest.recipient &&
                                                               (m.ConsentRequest == "N" ? "RET" : "ONAY") == subRequest.status &&
                                                               (m.ConsentType == "1" ? "MESAJ" : (m.ConsentType == "2" ? "EPOSTA" : "ARAMA")) == subRequest.type &&
                                                               m.ConsentSource == SMSCenter.SystemClasses.Address.EPermissionSource.ARTISANS_AND_TRADERS);
                        }

                        // Matched items become OnRemote, which leaves them for a later status
                        // read.
                        matchedItem.SubRequestId = subRequest.subRequestId;
                        matchedItem.CreationDate = subRequest.creationDate;
                        matchedItem.Status = EAddressListRecipientIYSOrgActivationDetailStatus.OnRemote;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WarnFormat("PushBulkPermission has an exception. Exception: \r\n{0}.", ex.Message);
            }
        }
        #endregion
        #region _readBulkPermissionRequestStatus
        /// <summary>
        /// Reads the per-recipient outcome of one bulk request and builds detail records from it,
        /// without touching the original items.
        /// </summary>
        private List<IYSOrgActivationDetails> _readBulkPermissionRequestStatus( UserSettingsIYSOrgBrands userSettingsIYSOrg, Guid guid, 
                                                                                String accessToken)
        {
            RestClient restClient = new RestClient(_remoteAddress);
            RestRequest request = new RestRequest("/sps/{iysCode}/brands/{brandCode}/consents/request/{requestId}", Method.GET) { Timeout = int.MaxValue };

            request.AddUrlSegment("iysCode", userSettingsIYSOrg.IYSCode.ToString());
            request.AddUrlSegment("brandCode", userSettingsIYSOrg.BrandCode.ToString());

            // The id is sent lowercase without dashes. For example,
            // 3F2504E0-4F89-11D3-9A0C-0305E82C3301 becomes 3f2504e04f8911d39a0c0305e82c3301.
            request.AddUrlSegment("requestId", guid.ToString().ToLower().Replace("-", ""));

            restClient.AddDefaultHeader("Authorization", string.Format("Bearer {0}", accessToken));

            IRestResponse<List<IYSOrgBulkInsertQueryResponse>> response = restClient.Execute<List<IYSOrgBulkInsertQueryResponse>>(request);
            if (response.ErrorException == null)
            {
                if(response.StatusCode != HttpStatusCode.OK)
                {
                    // The log text names GetAccessToken, and the ErrorException it prints is
                    // always null on this path.
                    Log.WarnFormat("GetAccessToken, Response error status code {0}. Response Message: \r\n{1}", response.StatusCode, response.ErrorException);
                    return null;
                }
                else
                {
                    // Id is never set on these details, so the DetailId written for them is its
                    // default. Only RequestId and SubRequestId tie them to pushed records.
                    var result = new List<IYSOrgActivationDetails>();
                    foreach (var item in response.Data)
                    {
                        var detail = new IYSOrgActivationDetails()
                        {
                            RequestId = guid,
                            SubRequestId =  Guid.Parse(item.subRequestId) ,
                            RequestStatus = item.status
                        };
                        
                        detail.RequestStatus = item.status;
                        // failure marks the detail Completed with "E" and reads item.error.code,
                        // which throws if error is null. success marks it Completed with "A", a
                        // parsed creation date and a transaction id. enqueue keeps it OnRemote.
                        // Any other status leaves Status at its default and
                        // ConsentApplicationStatus null.
                        switch (item.status)
                        {
                            case "failure":
                                detail.Status = EAddressListRecipientIYSOrgActivationDetailStatus.Completed;
                                detail.ConsentApplicationStatus = "E";
                                detail.ConsentApplicationResponse = item.error.code;
                                detail.RequestStatus = "failure";

                                break;
                            case "success":
                                detail.Status = EAddressListRecipientIYSOrgActivationDetailStatus.Completed;
                                detail.ConsentApplicationStatus = "A";
                                detail.CreationDate = DateTime.Parse(item.creationDate);
                                detail.TransactionId = item.transactionId;
                                detail.RequestStatus = "success";

                                break;
                            case "enqueue":
                                detail.Status = EAddressListRecipientIYSOrgActivationDetailStatus.OnRemote;
                                detail.RequestStatus = "enqueue";

                                break;
                        }

                        result.Add(detail);
                    }

                    return result;
                }
            }

            // This is also the result when ErrorException is set, so callers cannot tell a
            // transport error from a bad status.
            return null;
        }
        #endregion
        #region _readBulkChanges
        /// <summary>
        /// Returns the raw body of one change-feed page for a user, or null on any error, including
        /// exceptions, which are swallowed.
        /// </summary>
        private string _readBulkChanges(UserSettingsIYSOrgBrands userSettingsIYSOrg, string after, string accessToken)
        {
            string result = null;
            try
            {
                // A non-empty cursor is appended as a query parameter. For example, "xyz" gives
                // "...&limit=999&after=xyz", and without one the request starts with no cursor.
                if (!string.IsNullOrEmpty(after))
                {
                    after = "&after=" + after;
                }
                // The doubled braces leave literal {iysCode} and {brandCode} placeholders in the
                // path, which AddUrlSegment fills below.
                var path = $"/sps/{{iysCode}}/brands/{{brandCode}}/consents/changes?source=IYS&limit=999{after}";
                RestClient restClient = new RestClient(_remoteAddress);
                RestRequest request = new RestRequest(path, Method.GET) { Timeout = int.MaxValue };

                request.AddUrlSegment("iysCode", userSettingsIYSOrg.IYSCode.ToString());
                request.AddUrlSegment("brandCode", userSettingsIYSOrg.BrandCode.ToString());

                restClient.AddDefaultHeader("Authorization", string.Format("Bearer {0}", accessToken));

                // The typed List<String> result is ignored. Only the raw Content is returned.
                IRestResponse<List<String>> response = restClient.Execute<List<String>>(request);
                if (response.ErrorException == null)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        Log.WarnFormat("GetAccessToken, Response error status code {0}. Response Message: \r\n{1}", response.StatusCode, response.ErrorException);
                    }
                    else
                    {
                        result = response.Content;
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
            }

            return result;
        }
        #endregion

        #region _dates
        /// <summary>
        /// Loads every pending record from the push queue procedure. Null columns become defaults:
        /// 0 for the ids, Draft for Status, MANUAL for the source, and null for strings and dates.
        /// </summary>
        private IEnumerable<IYSOrgActivationDetails> _getPushQueue()
        {
            var result = new List<IYSOrgActivationDetails>();

            MainSystem.Context.Databases.AddressBook.ExecuteReader("IYSOrgActivationDetails_GetPushQueue", CommandType.StoredProcedure, CommandBehavior.CloseConnection, null, delegate(SqlDataReader _reader)
            {
                if (_reader.HasRows)
                {
                    while (_reader.Read())
                    {
                        var pushQueue = new IYSOrgActivationDetails();

                        pushQueue.Id = _reader["Id"] == DBNull.Value ? 0 : (int)_reader["Id"];
                        pushQueue.UserId = _reader["UserId"] == DBNull.Value ? 0 : (int)_reader["UserId"];
                        // Enum.Parse takes the column's text, so it accepts either a numeric value
                        // or a member name. Text matching neither throws and stops the whole read.
                        pushQueue.Status = _reader["Status"] == DBNull.Value ? EAddressListRecipientIYSOrgActivationDetailStatus.Draft : (EAddressListRecipientIYSOrgActivationDetailStatus)Enum.Parse(typeof(EAddressListRecipientIYSOrgActivationDetailStatus), _reader["Status"].ToString());
                        pushQueue.ConsentType = _reader["ConsentType"] == DBNull.Value ? null : (String)_reader["ConsentType"];
                        pushQueue.ContactDetail = _reader["ContactDetail"] == DBNull.Value ? null : (String)_reader["ContactDetail"];
                        pushQueue.ConsentRequest = _reader["ConsentRequest"] == DBNull.Value ? null : (String)_reader["ConsentRequest"];
                        pushQueue.ConsentSource = _reader["ConsentSource"] == DBNull.Value ? SMSCenter.SystemClasses.Address.EPermissionSource.MANUAL : (SMSCenter.SystemClasses.Address.EPermissionSource)Enum.Parse(typeof(SMSCenter.SystemClasses.Address.EPermissionSource), _reader["ConsentSource"].ToString());
                        pushQueue.ConsentTimestamp = _reader["ConsentTimestamp"] == DBNull.Value ? (DateTime?)null : DateTime.Parse(_reader["ConsentTimestamp"].ToString());
                        pushQueue.TransactionId = _reader["TransactionId"] == DBNull.Value ? null : (String)_reader["TransactionId"];
                        // RequestId, SubRequestId and CreationDate are cast to String before
                        // parsing, so these columns must come back as text.
                        pushQueue.RequestId = _reader["RequestId"] == DBNull.Value ? (Guid?)null : Guid.Parse((String)_reader["RequestId"]);
                        pushQueue.SubRequestId = _reader["SubRequestId"] == DBNull.Value ? (Guid?)null : Guid.Parse((String)_reader["SubRequestId"]);
                        pushQueue.RequestStatus = _reader["RequestStatus"] == DBNull.Value ? null : (String)_reader["RequestStatus"];
                        pushQueue.CreationDate = _reader["CreationDate"] == DBNull.Value ? (DateTime?)null : DateTime.Parse((String)_reader["CreationDate"]);
                        pushQueue.ListRecipientId = _reader["ListRecipientId"] == DBNull.Value ? 0 : (int)_reader["ListRecipientId"];
                        pushQueue.ConsentApplicationStatus = _reader["ConsentApplicationStatus"] == DBNull.Value ? null : (String)_reader["ConsentApplicationStatus"];
                        pushQueue.ConsentApplicationResponse = _reader["ConsentApplicationResponse"] == DBNull.Value ? null : (String)_reader["ConsentApplicationResponse"];

                        result.Add(pushQueue);
                    }
                }
                return;
            });

            return result;
        }

        /// <summary>
        /// Each row becomes a (RequestId, UserId) pair. Values are parsed from their text form, so
        /// either typed or string columns work.
        /// </summary>
        private IEnumerable<KeyValuePair<Guid?, int?>> _getReadQueue()
        {
            var result = new List<KeyValuePair<Guid?, int?>>();

            MainSystem.Context.Databases.AddressBook.ExecuteReader("IYSOrgActivationDetails_GetReadQueue", CommandType.StoredProcedure, CommandBehavior.CloseConnection, null, delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    result.Add(new KeyValuePair<Guid?, int?>(
                        _reader["RequestId"] != DBNull.Value ? Guid.Parse(_reader["RequestId"].ToString()) : (Guid?)null,
                        _reader["UserId"] != DBNull.Value ? int.Parse(_reader["UserId"].ToString()) : (int?)null));
                }
                return;
            });

            return result;
        }

        /// <summary>
        /// Each row becomes a (user, cursor) pair from the usr and after columns. A null cursor
        /// means the change request is sent without one.
        /// </summary>
        private IEnumerable<KeyValuePair<int?, string>> _getChangeQueue()
        {
            var result = new List<KeyValuePair<int?, string>>();

            MainSystem.Context.Databases.AddressBook.ExecuteReader("master.dbo.IYSOrgActivationDetails_GetChangeQueue", CommandType.StoredProcedure, CommandBehavior.CloseConnection, null, delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    result.Add(new KeyValuePair<int?, string>(
                        _reader["usr"] != DBNull.Value ? int.Parse(_reader["usr"].ToString()) : (int?)null,
                        (_reader["after"] == DBNull.Value ? null : _reader["after"].ToString())));
                }
                return;
            });

            return result;
        }
        #endregion
        #region _writes
        /// <summary>
        /// Copies the item fields into an in-memory table and bulk-inserts it into the given temp
        /// table, for both the push and the status-read phases.
        /// </summary>
        private void _writeResultToSQL(List<IYSOrgActivationDetails> data, String destinationTable)
        {
            var dataTable = new DataTable();

            // Columns added without a type hold strings, so values such as the numeric Status are
            // stored in text form and converted by SqlBulkCopy. Only the two Guid columns are
            // typed.
            dataTable.Columns.Add("DetailId");
            dataTable.Columns.Add("Status");
            dataTable.Columns.Add("TransactionId");
            dataTable.Columns.Add("RequestId", typeof(Guid));
            dataTable.Columns.Add("SubRequestId", typeof(Guid));
            dataTable.Columns.Add("RequestStatus");
            dataTable.Columns.Add("CreationDate");
            dataTable.Columns.Add("ListRecipientId");
            dataTable.Columns.Add("ConsentApplicationStatus");
            dataTable.Columns.Add("ConsentApplicationResponse");

            foreach (var d in data)
            {
                var dataRow = dataTable.NewRow();
                dataRow["DetailId"] = d.Id;
                // The byte cast stores the enum's numeric value, not its name.
                dataRow["Status"] = (byte)d.Status;
                dataRow["TransactionId"] = d.TransactionId ?? (object)DBNull.Value;
                dataRow["RequestId"] = d.RequestId ?? (object)DBNull.Value;
                dataRow["SubRequestId"] = d.SubRequestId ?? (object)DBNull.Value;
                dataRow["RequestStatus"] = d.RequestStatus ?? (object)DBNull.Value;
                dataRow["CreationDate"] = d.CreationDate ?? (object)DBNull.Value;
                dataRow["ListRecipientId"] = d.ListRecipientId;
                dataRow["ConsentApplicationStatus"] = d.ConsentApplicationStatus;
                dataRow["ConsentApplicationResponse"] = d.ConsentApplicationResponse ?? (object)DBNull.Value;

                dataTable.Rows.Add(dataRow);
            }

            // Explicit name mappings make the destination column order irrelevant. A failed copy
            // is logged, not rethrown, so the batch's results are lost without the caller knowing.
            using (var sqlBulkCopy = new SqlBulkCopy(MainSystem.Context.Databases.AddressBook.ConnectionString))
            {
                try
                {

                    sqlBulkCopy.DestinationTableName = destinationTable;
                    sqlBulkCopy.ColumnMappings.Add("DetailId", "DetailId");
                    sqlBulkCopy.ColumnMappings.Add("Status", "Status");
                    sqlBulkCopy.ColumnMappings.Add("TransactionId", "TransactionId");
                    sqlBulkCopy.ColumnMappings.Add("RequestId", "RequestId");
                    sqlBulkCopy.ColumnMappings.Add("SubRequestId", "SubRequestId");
                    sqlBulkCopy.ColumnMappings.Add("RequestStatus", "RequestStatus");
                    sqlBulkCopy.ColumnMappings.Add("CreationDate", "CreationDate");
                    sqlBulkCopy.ColumnMappings.Add("ListRecipientId", "ListRecipientId");
                    sqlBulkCopy.ColumnMappings.Add("ConsentApplicationStatus", "ConsentApplicationStatus");
                    sqlBulkCopy.ColumnMappings.Add("ConsentApplicationResponse", "ConsentApplicationResponse");

                    sqlBulkCopy.WriteToServer(dataTable);
                }
                catch (Exception ex)
                {
                    Log.ErrorFormat("PushBulkPermission, WriteResultToSQL has an exception. Exception: \r\n{0}.",
                           ex.Message);
                }
            }

        }

        /// <summary>
        /// Stores one raw change-feed JSON for a user through a stored procedure and returns the id
        /// from its InputOutput parameter, which starts at -1. The cast throws if the procedure
        /// leaves that parameter null.
        /// </summary>
        public int _writeJsonToSQL(int usr, string json)
        {
            int result = -1;

            var sqlParameters = new List<SqlParameter>();
            sqlParameters.Add(new SqlParameter("@id", result) { Direction = ParameterDirection.InputOutput });
            sqlParameters.Add(new SqlParameter("@usr", usr) { Direction = ParameterDirection.Input });
            sqlParameters.Add(new SqlParameter("@json", json) { Direction = ParameterDirection.Input });
            MainSystem.Context.Databases.AddressBook.ExecuteNonQuery("IYSOrgActivationDetails_InsertTempJson", CommandType.StoredProcedure, sqlParameters.ToArray());
            result = (int)sqlParameters[0].Value;

            return result;
        }
        #endregion
        #region _getAccessToken
        /// <summary>
        /// Requests a token with the password grant type. Every failure path returns an empty
        /// string rather than null or an exception, which is what the callers' retry loops test
        /// for.
        /// </summary>
        private string _getAccessToken()
        {
            RestClient restClient = new RestClient(_remoteAddress);
            RestRequest request = new RestRequest("/oauth2/token", Method.POST);

            JObject body = new JObject();
            body.Add("username", _userName);
            body.Add("password", _password);
            body.Add("grant_type", "password");

            request.AddParameter("application/json", body, ParameterType.RequestBody);

            try
            {
                IRestResponse<IYSOrgAccessTokenResponse> response = restClient.Execute<IYSOrgAccessTokenResponse>(request);
                // A token is returned only when the call completed with no error and status 200.
                // Otherwise the result is "" and no log entry is written.
                if (response.ErrorException == null && response.ResponseStatus == ResponseStatus.Completed)
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        Log.WarnFormat("GetAccessToken, Response error status code {0}. Response Message: \r\n{1}", response.StatusCode, response.ErrorException);
                        return "";
                    }

                    return response.Data.accessToken;
                }

                return "";
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("AccessToken has an exception. Exception: \r\n{0}.", ex.Message);
                return "";
            }
        }
        #endregion
        /// <summary>
        /// Token envelope with message and status alongside a nested Result, which holds the access
        /// and refresh tokens, the expiry value and the token type.
        /// </summary>
        public class AccessTokenResponse
        {
            public String message { get; set; }
            public int status { get; set; }
            public Result result { get; set; }

            public class Result
            {
                public String accessToken { get; set; }
                public String refreshToken { get; set; }
                public int expiresIn { get; set; }
                public String tokenType { get; set; }
            }
        }

        /// <summary>
        /// Holds the same six property names that the push payload sets for each recipient, all as
        /// strings.
        /// </summary>
        public class BulkInsertRequest
        {
            public string recipient { get; set; }
            public string type { get; set; }
            public string source { get; set; }
            public string status { get; set; }
            public string consentDate { get; set; }
            public string recipientType { get; set; }
        }
    }
}
