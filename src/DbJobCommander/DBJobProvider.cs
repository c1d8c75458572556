/*
 * Runs the work behind queued database jobs and wraps the persistence calls that job records need.
 * GetDBActiveJobs reads a batch of queued jobs, and each job type has its own handler. One imports
 * spreadsheet rows into address lists, through SqlBulkCopy into temp tables and then a
 * stored-procedure upsert. Others build SMS, MMS or bulk-email messages from a job's recipient
 * sources and publish them, send voice-message numbers, or run TCKN inquiries and confirmations.
 * Handlers report progress by writing codes such as "10001", "R_25%" or "20002_3/10" into the
 * job's status description, and GetJobDescription turns these back into display text. The only
 * state the handlers share is the queue limit and the helper objects built in the constructor.
 */
using CMFNET.CommonLibrary.Misc;
using CMFNET.TurkcellLibrary.VoiceMessage;
using log4net;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using SMSCenter.DatabaseBlock;
using SMSCenter.DbJobCommander.CustomizedRecipient;
using SMSCenter.DbJobCommander.DbJobMessageTemp;
using SMSCenter.DBJob.VoiceMessage;
using SMSCenter.DbJobCommander.TcellServices.Location;
using SMSCenter.DbJobCommander.TcellServices.MobileInfo;
using SMSCenter.DbJobCommander.TcellServices.SmartCapabilities;
using SMSCenter.Gateway.Messages;
using SMSCenter.Ftp;
using SMSCenter.Mail;
using SMSCenter.SystemClasses.Address;
using SMSCenter.SystemClasses.Services;
using SMSCenter.TurkcellServices;
using SMSCenter.Users;
using SMSCenter.Users.Configs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Transactions;

namespace SMSCenter.DbJobCommander
{
    /// <summary>
    /// Handlers and wrappers for database jobs. Apart from the queue limit and the helper objects,
    /// its methods read or write no fields of their own. Databases, users, settings and gateways
    /// are all reached through MainSystem.Context, so any instance can run any job as long as that
    /// context is set up.
    /// </summary>
    public class DBJobProvider : ServiceBase
    {
        CancellationTokenSource FThreadCancelationTokenSource;

        readonly int FQueLimit = 10;
        /// <summary>
        /// The constructor creates these helpers once per provider, and every job this provider
        /// runs reuses them. The voice helper uploads numbers, and the smart-capabilities helper
        /// runs TCKN lookups and confirmations. The public properties below return the same
        /// instances to outside callers.
        /// </summary>
        VoiceMessageHelper voiceMessageHelper;
        Regex rgFieldpattern = new Regex(@"{(\w+)}", RegexOptions.IgnoreCase);
        TcellServices.SmartCapabilities.SmartCapabilitiesHelper smartCapabilitiesHelper;
        TcellServices.Location.LocationSmsHelper locationSmsHelper;
        TcellServices.MobileInfo.MobileInfoHelper mobileInfoHelper;

        /// <summary>
        /// Stores the queue limit and token source and builds the four service helpers. Nothing is
        /// contacted here; each helper is only created, so construction does not depend on any
        /// remote service being reachable.
        /// </summary>
        public DBJobProvider(int QueLimit, CancellationTokenSource FThreadCancelationTokenSource)
        {
            this.FQueLimit = QueLimit;
            this.FThreadCancelationTokenSource = FThreadCancelationTokenSource;
            voiceMessageHelper = new VoiceMessageHelper();
            smartCapabilitiesHelper = new SmartCapabilitiesHelper();
            locationSmsHelper = new LocationSmsHelper();
            mobileInfoHelper = new MobileInfoHelper();
        }

        public VoiceMessageHelper VoiceMessageHelper
        {
            get
            {
                return voiceMessageHelper;
            }
        }

        public SmartCapabilitiesHelper SmartCapabilitiesHelper
        {
            get
            {
                return smartCapabilitiesHelper;
            }
        }

        public LocationSmsHelper LocationSmsHelper
        {
            get
            {
                return locationSmsHelper;
            }
        }

        public MobileInfoHelper MobileInfoHelper
        {
            get
            {
                return mobileInfoHelper;
            }
        }

        /// <summary>
        /// Reads the next batch of queued jobs. The procedure receives the queue limit and the
        /// status pair 100 and 101, and every row it returns becomes one DBJob. An empty result
        /// gives an empty collection, not null.
        /// </summary>
        public Collection<DBJob> GetDBActiveJobs()
        {
            Collection<DBJob> _dbActiveJobs = new Collection<DBJob>();

            MainSystem.Context.Databases.System.ExecuteReader(
                "smscJob_GetDbActiveQueue",
                CommandType.StoredProcedure,
                CommandBehavior.Default,
                new SqlParameter[] {
                    new SqlParameter("@Limit", this.FQueLimit),
                    new SqlParameter("@FromStatus",(byte)100),
                    new SqlParameter("@ToStatus",(byte)101)
                    },
                (SqlDataReader _reader) =>
                {
                    // The rows are consumed inside the callback while the reader is open. Each row
                    // is turned into a fully populated DBJob before the next Read moves the
                    // cursor.
                    while (_reader.Read())
                    {
                        DBJob job = new DBJob();
                        job.ReadParametersFromReader(_reader);
                        _dbActiveJobs.Add(job);
                    }
                });

            return _dbActiveJobs;
        }

        /// <summary>
        /// Asks the database whether an equivalent job was created within the configured duplicate
        /// window. The returned id is nonzero when one was found and 0 when none was. A failure
        /// also gives 0, so callers cannot tell "no duplicate" apart from "check failed".
        /// </summary>
        public int CheckJobDuplicateId(string FromName, string Text, byte RecipientType, string RecipientFromInput, string RecipientFromList, string RecipientFromListRecipient)
        {
            try
            {
                // Empty or null text and recipient fields are sent as DBNull instead of empty
                // strings, so the procedure compares them as missing values. The window length
                // comes from the gateway's DuplicateMinute variable.
                Object res = MainSystem.Context.Databases.System.ExecuteScalar(
                                                        "DbJob_CheckDuplicateId", CommandType.StoredProcedure
                                                        , new SqlParameter("@FromName", FromName)
                                                        , new SqlParameter("@Text", !string.IsNullOrEmpty(Text) ? (Object)Text : System.DBNull.Value)
                                                        , new SqlParameter("@RecipientType", RecipientType)
                                                        , new SqlParameter("@RecipientFromInput", !string.IsNullOrEmpty(RecipientFromInput) ? (Object)RecipientFromInput : System.DBNull.Value)
                                                        , new SqlParameter("@RecipientFromList", !string.IsNullOrEmpty(RecipientFromList) ? (Object)RecipientFromList : System.DBNull.Value)
                                                        , new SqlParameter("@RecipientFromListRecipient", !string.IsNullOrEmpty(RecipientFromListRecipient) ? (Object)RecipientFromListRecipient : System.DBNull.Value)
                                                        , new SqlParameter("@DuplicateMinute", MainSystem.Context.Gateway.Variables.DuplicateMinute)
                                                        );
                // A null scalar becomes 0. A DBNull or a non-int scalar makes the cast throw, and
                // the catch below also turns that into 0.
                return res != null ? (int)res : 0;
            }
            catch (Exception ex)
            {
                // The error is logged together with the sender name and then swallowed, and
                // execution falls through to return 0.
                MainSystem.Context.LogSystemError("DbJob_CheckDuplicateId FromName:" + FromName, ex);
            }
            return 0;
        }

        /// <summary>
        /// Saves a job and its detail as a pair. The order matters: the job must be created first
        /// so that its JobId is known. The detail is then stamped with that id before it is
        /// created, which links the detail row to its job.
        /// </summary>
        public DBJob AddJobToCommanderList(DBJob dbJob, DBJobDetail dbJobDetail)
        {
            dbJob.Create();
            dbJobDetail.JobId = dbJob.JobId;
            dbJobDetail.Create();

            return dbJob;
        }

        /// <summary>
        /// Records a user action as a job row that is already Completed, with normal priority. No
        /// handler ever picks it up; the row exists only as a log entry holding the description and
        /// the client IP.
        /// </summary>
        public DBJob AddActivityLog(int userId, string activityDescription, string userIp)
        {
            DBJob job = new DBJob();
            job.UserId = userId;
            job.JobType = SMSCenter.DbJobCommander.DbJobEnums.EDbJobType.ActivityLog;
            job.JobStatus = SMSCenter.DbJobCommander.DbJobEnums.EDbJobStatus.Completed;
            job.JobStatusDescription = activityDescription;
            job.Priority = SMSCenter.Gateway.Messages.MessagePriority.Normal;
            job.UserIp = userIp;
            // The start, end, create and expire dates are all set to the current local time, so
            // the record has zero duration and is already expired.
            job.JobStartDate = DateTime.Now;
            job.JobEndDate = DateTime.Now;
            job.CreateDate = DateTime.Now;
            job.ExpireDate = DateTime.Now;
            job.Create();

            return job;
        }

        /// <summary>
        /// Returns a new DBJob loaded by id. What happens for a missing id depends on DBJob.Read.
        /// </summary>
        public DBJob DBJob_Read(int jobId)
        {
            DBJob dbJob = new DBJob();
            dbJob.Read(jobId);
            return dbJob;
        }

        public DBJob DBJob_Update(DBJob _act)
        {
            _act.Update();
            return _act;
        }

        /// <summary>
        /// The status change runs through a fresh DBJob instance, and that same instance is
        /// returned. Its other fields are not read from the database here, so callers should not
        /// expect a loaded job back.
        /// </summary>
        public DBJob DBJob_UpdateStatus(int jobId, SMSCenter.DbJobCommander.DbJobEnums.EDbJobStatus status, string statusDecription)
        {
            DBJob _act = new DBJob();
            _act.UpdateStatus(jobId, status, statusDecription);
            return _act;
        }

        /// <summary>
        /// Lists the user's jobs of one type that are in the Prepared status. The status and type
        /// are sent as byte values of their enums.
        /// </summary>
        public DataTable DBJob_GetMessagePrepJobList(int userId, DbJobEnums.EDbJobType jotType)
        {
            return MainSystem.Context.Databases.System.ExecuteDataTable("DBJob_GetMessagePrepJobList", CommandType.StoredProcedure,
                new SqlParameter("@UserId", userId),
                new SqlParameter("@JobStatus", (byte)DbJobEnums.EDbJobStatus.Prepared),
                new SqlParameter("@JobType", (byte)jotType));
        }

        /// <summary>
        /// Builds a map from address-list id to a readable import status for the user's jobs of one
        /// type. Each job row's RecipientFromList holds comma-separated list ids, and each id
        /// becomes one key that carries that row's status text.
        /// </summary>
        public Dictionary<int, string> DBJob_GetUserAddressListImportStatus(int userId, DbJobEnums.EDbJobType jotType)
        {
            Dictionary<int, string> ListJobDict = new Dictionary<int, string>();
            MainSystem.Context.Databases.System.ExecuteReader("DBJob_GetUserAddressListImportStatus", CommandType.StoredProcedure, CommandBehavior.Default, new SqlParameter[]
            {
                new SqlParameter("@UserId",userId),
                new SqlParameter("@JobType", (byte)jotType)

            }, delegate (SqlDataReader _reader)
            {
                while (_reader.Read())
                {
                    // Rows whose list column is DBNull or empty are skipped, so jobs without
                    // target lists add nothing to the map.
                    if (_reader["RecipientFromList"] != DBNull.Value && !string.IsNullOrEmpty((string)_reader["RecipientFromList"]))
                    {
                        foreach (string c in ((string)_reader["RecipientFromList"]).Split(new char[]
                        {
                            ','
                        }))
                        {
                            // The status text is converted by GetJobDescription for each id.
                            // DBNull or empty descriptions become an empty string.
                            string val = (_reader["JobStatusDescription"] == DBNull.Value || string.IsNullOrEmpty((string)_reader["JobStatusDescription"])) ? "" : GetJobDescription((string)_reader["JobStatusDescription"]);
                            // int.Parse throws FormatException on a non-numeric entry.
                            // Dictionary.Add throws ArgumentException if the same list id appears
                            // in two rows, which aborts the whole read.
                            ListJobDict.Add(int.Parse(c), val);
                        }
                    }
                }
            });
            return ListJobDict;
        }

        /// <summary>
        /// Turns a stored progress code into display text. The part before the first underscore
        /// picks a fixed status phrase for 10001, 10002, 10003 or 10005, and the second part, if
        /// any, is appended after a space. For example, "10002_45%" gives the 10002 phrase followed
        /// by " 45%", and "R_40%" falls to the default and gives "R 40%".
        /// </summary>
        private string GetJobDescription(string jobStatusDescription)
        {
            string[] statusStrArray = jobStatusDescription.Split('_');
            string status = "";

            switch (statusStrArray[0])
            {
                case "10001":
                    status = "Alıcılar Sisteme Kaydediliyor"; break;
                case "10002":
                    status = "Alıcı Adresleri Ayarlanıyor"; break;
                case "10003":
                    status = "Mesaj Gönderime Hazırlanıyor"; break;
                case "10005":
                    status = "İzin Güncelleme İşlemi Başlatılıyor"; break;

                default:
                    // Unknown codes pass through unchanged. This lets the "R", "RCF" and "20002"
                    // progress prefixes written elsewhere still display.
                    status = statusStrArray[0]; break;
            }
            // Only the second segment is kept; anything after a second underscore is dropped. For
            // example, "a_b_c" gives "a b".
            status += statusStrArray.Length >= 2 ? " " + statusStrArray[1] : "";

            return status;
        }

        /// <summary>
        /// Lists the user's jobs of one type that finished with errors, using the
        /// CompletedWithError status value.
        /// </summary>
        public DataTable DBJob_GetMessageErrorJobList(int userId, DbJobEnums.EDbJobType jotType)
        {
            return MainSystem.Context.Databases.System.ExecuteDataTable("DBJob_GetMessageErrorJobList", CommandType.StoredProcedure,
                new SqlParameter("@UserId", userId),
                new SqlParameter("@JobStatus", (byte)DbJobEnums.EDbJobStatus.CompletedWithError),
                new SqlParameter("@JobType", (byte)jotType));
        }

        public DataTable DBJob_GetAllErrorJobList(int userId)
        {
            return MainSystem.Context.Databases.System.ExecuteDataTable("DBJob_GetAllErrorJobList", CommandType.StoredProcedure,
                new SqlParameter("@UserId", userId),
                new SqlParameter("@JobStatus", (byte)DbJobEnums.EDbJobStatus.CompletedWithError)
                );
        }

        /// <summary>
        /// This overload takes no job type and calls the "all" procedure, returning prepared jobs
        /// of every type for the user.
        /// </summary>
        public DataTable DBJob_GetMessagePrepJobList(int userId)
        {
            return MainSystem.Context.Databases.System.ExecuteDataTable("DBJob_GetAllMessagePrepJobList", CommandType.StoredProcedure,
                new SqlParameter("@UserId", userId),
                new SqlParameter("@JobStatus", (byte)DbJobEnums.EDbJobStatus.Prepared)
                );
        }

        /// <summary>
        /// Loads the detail row for a job. The detail is keyed by the job's id, not by a separate
        /// detail id.
        /// </summary>
        public DBJobDetail DBJobDetail_Read(int jobId)
        {
            DBJobDetail _dbJobDetail = new DBJobDetail();
            _dbJobDetail.Read(jobId);
            return _dbJobDetail;
        }

        public DBJobDetail DBJobDetail_Update(DBJobDetail _act)
        {
            _act.Update();
            return _act;
        }

        /// <summary>
        /// Like DBJob_UpdateStatus, this works on a fresh instance and returns it without loading
        /// the rest of the detail.
        /// </summary>
        public DBJobDetail DBJobDetail_UpdateDetailStatus(int jobId, SMSCenter.DbJobCommander.DbJobEnums.EDbJobDetailStatus detailStatus)
        {
            DBJobDetail _act = new DBJobDetail();
            _act.UpdateDetailStatus(jobId, detailStatus);
            return _act;
        }

        /// <summary>
        /// Stores the id of the message built from this job. The send handlers call the detail's
        /// own UpdateRelatedMessageId in the same way after creating the gateway or mail message.
        /// </summary>
        public DBJobDetail DBJobDetail_UpdateRelatedMessageId(int jobId, int relatedMessageId)
        {
            DBJobDetail _act = new DBJobDetail();
            _act.UpdateRelatedMessageId(jobId, relatedMessageId);
            return _act;
        }

        public DBJobDetail DBJobDetail_UpdateInteractiveMessageId(int jobId, int interactiveMessageId)
        {
            DBJobDetail _act = new DBJobDetail();
            _act.UpdateInteractiveMessageId(jobId, interactiveMessageId);
            return _act;
        }

        //Mesaj maliyetini tahmine yarar
        public int DBJobDetail_PredictCredit(int userId, int jobId)
        {
            DBJobDetail _act = new DBJobDetail();
            return _act.PredictCredit(userId, jobId);
        }

        /// <summary>
        /// Delegates to DBJobDetail.ListActiveCount for the user and job, and returns its count
        /// unchanged.
        /// </summary>
        public int DBJobDetail_ListActiveCount(int userId, int jobId)
        {
            DBJobDetail _act = new DBJobDetail();
            return _act.ListActiveCount(userId, jobId);
        }

        /// <summary>
        /// Returns the keyword list stored for a job through DBJobMessageKeywords.
        /// </summary>
        public List<MessageKeywords> DBJobMessageKeywords_Read(int jobId)
        {
            DBJobMessageKeywords _act = new DBJobMessageKeywords();
            return _act.Read(jobId);
        }

        /// <summary>
        /// The update is done by calling Create with the whole list, so callers pass the complete
        /// keyword set rather than a change.
        /// </summary>
        public void DBJobMessageKeywords_Update(int jobId, List<MessageKeywords> json)
        {
            DBJobMessageKeywords _act = new DBJobMessageKeywords();
            _act.Create(jobId, json);
        }

        /// <summary>
        /// Looks keywords up by message id instead of job id, for code that only knows the
        /// published message.
        /// </summary>
        public List<MessageKeywords> DBJobMessageKeywords_ReadByMessageId(int messageId)
        {
            DBJobMessageKeywords _act = new DBJobMessageKeywords();
            return _act.ReadByMessageId(messageId);
        }

        /// <summary>
        /// Runs the rollback procedure with no parameters. It then writes one info log line for
        /// each row the procedure returns, using that row's JobId and JobType columns. An empty
        /// result logs nothing.
        /// </summary>
        public void RollbackPendingDbJobs()
        {
            DataTable pendingJobs = MainSystem.Context.Databases.System.ExecuteDataTable("smscDbJob_RollbackPendingDbJobs", CommandType.StoredProcedure, null);

            foreach (DataRow item in pendingJobs.Rows)
            {
                Log.InfoFormat("OK jobprovider: Previously queued jobs are returned in waiting jobs queue back. JobId {0}, JobType {1}", item["JobId"], item["JobType"]);
            }
        }

        /// <summary>
        /// Imports the rows of an uploaded spreadsheet into the job's target address lists. It
        /// counts the rows and reserves a block of recipient ids for them. It then reads the data
        /// with ids already assigned, and runs ImportOleDbData while the lists are locked.
        /// </summary>
        public void ImportAddressList(DBJob dbJob)
        {
            MainSystem.Context.LogSystemInfo("DbJobCommander ImportAddressList started. JobId : " + dbJob.JobId.ToString());

            DBJobDetail _jobDetail = dbJob.DBJobDetail;

            // The count is taken from the same file definer and table that are read later. A file
            // with no rows stops the job with an exception before any id range is reserved or any
            // list is locked.
            int itemCount = ExcelDataProvider.GetCount(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName);
            if (itemCount == 0)
            {
                throw new Exception("Aktarılacak kayıt bulunamadı");
            }

            int recipientStartId, recipientEndId;
            // A contiguous id range sized to the row count is reserved up front. The temp rows,
            // duplicate elimination, upsert and error cleanup all use this same range to find this
            // import's rows.
            AddressListRecipient.GetPrimaryKeyRange(itemCount, out recipientStartId, out recipientEndId);

            // ListRecipientId is filled as an identity column seeded at recipientStartId with step
            // 1. For example, a start of 5000 and three rows gives ids 5000, 5001 and 5002,
            // matching the reserved range.
            DataTable dtRecipients = ExcelDataProvider.GetAllDataWithIdentityKey(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName, "ListRecipientId", recipientStartId, 1);

            // The lists stay locked for the whole import and are unlocked even if
            // ImportOleDbData throws.
            AddressList.UpdateImportLock(_jobDetail.RecipientFromList.ToArray(), true, "");
            try
            {
                // tüm alıcılar tabloya insert edilir
                ImportOleDbData(_jobDetail.RecipientFromList, _jobDetail.AddresslistImportType, dbJob.UserId, dtRecipients, _jobDetail.RecipientFromFileMap, recipientStartId, recipientEndId, dbJob.JobId);
            }
            finally
            {
                AddressList.UpdateImportLock(_jobDetail.RecipientFromList.ToArray(), false, "");
            }

            // Only the in-memory job is changed here; saving the description is left to whoever
            // persists the job after the handler returns.
            dbJob.JobStatusDescription = "Aktarım başarı ile tamamlandı.";
        }

        /// <summary>
        /// A second import path: after confirming the file has rows, the whole import is delegated
        /// to FtpManagement.DoWithoutFTP for the job's owner. No id range, list lock or temp table
        /// from this class is involved.
        /// </summary>
        public void ImportAddressListCustom(DBJob dbJob)
        {
            MainSystem.Context.LogSystemInfo("DbJobCommander ImportAddressListCustom started. JobId : " + dbJob.JobId.ToString());

            DBJobDetail _jobDetail = dbJob.DBJobDetail;

            int itemCount = ExcelDataProvider.GetCount(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName);
            if (itemCount == 0)
            {
                throw new Exception("Aktarılacak kayıt bulunamadı");
            }

            FtpManagement ftpUtil = new FtpManagement(this.Log);
            // The user is looked up from the job, so the import runs under the job owner's account
            // even when a different process runs the handler.
            ftpUtil.DoWithoutFTP(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName, MainSystem.Context.Users.GetUser(dbJob.UserId));
            dbJob.JobStatusDescription = "Aktarım başarı ile tamamlandı.";
        }

        /// <summary>
        /// Moves reserved-range rows through the temp tables into the real lists in a fixed order.
        /// It bulk copies to the temp table, adds custom fields for a single list, removes
        /// duplicates in the range, upserts into the lists, and then recounts active recipients.
        /// Each step depends on the rows the step before it wrote.
        /// </summary>
        public void ImportOleDbData(List<int> ImportAddressListIds, DbJobEnums.EDbJobDetailImportType importType, int userId, DataTable dtRecipients, AddressListRecipientImportMap importMap, int recipientStartId, int recipientEndId, int dbJobId)
        {
            // The first list id labels the temp copy and owns the custom fields. An empty id list
            // makes this indexer throw before anything is written.
            int firstListId = ImportAddressListIds[0];
            // The list ids are sent to the upsert and the recount as one comma-joined string. For
            // example, ids 3 and 7 become "3,7".
            string listIds = string.Join(",", ImportAddressListIds);

            try
            {
                // AddressListRecipient temp tablosuna tüm alıcılar insert edilir
                dtRecipients = BulkImportRecipient_Temp(firstListId, userId, dtRecipients, importMap, dbJobId);

                // liste ve AddressListRecipient arasındaki ilişkiyi kuran AddressListRecipientCustomField tablosuna kayıtlar insert edilir
                if (ImportAddressListIds.Count == 1)
                {
                    // Custom fields belong to one list's schema, so they are imported only when
                    // exactly one target list is given. With several lists, custom values are not
                    // imported. The table passed in is the one the temp import returned, which
                    // includes its added columns.
                    BulkImportRecipientsCustomFields(firstListId, dtRecipients, importMap, dbJobId);
                }

                // інsert edilen alıcılardan 2'den fazla olanı varsa tekrar eliminate edilir.
                AddressListRecipient.EliminateDuplicateAddressListRecordsFromTempTable(recipientStartId, recipientEndId);

                // hedef liste AddressListRecipient tablolarına inser/update edilir
                int td = BulkUpsertRecipient_Temp(listIds, userId, recipientStartId, recipientEndId, importType, dbJobId);

                // aktif alıcı sayısı hesaplanır
                AddressList.UpdateActiveRecipientCount(listIds);
            }
            catch (Exception ex)
            {
                // On any failure, the temp rows in this import's id range are removed so that a
                // retry does not meet half-imported rows. The exception is then logged and
                // rethrown with its original stack.
                AddressListRecipient.DeleteRange(recipientStartId, recipientEndId);
                Log.InfoFormat("DbJobCommander ImportOleDbData DeleteRange cause of an exception. JobId : {0}, rcpStart:{1}, rcpEnd:{2} , ex:{3}", dbJobId, recipientStartId, recipientEndId, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Normalizes the spreadsheet table and bulk copies it into AddressListRecipient_Temp. For
        /// each mapped field it adds a derived column that converts or truncates the source column,
        /// and maps that column to the field's destination. It returns the widened table so the
        /// custom-field step can reuse the same rows and ids.
        /// </summary>
        private DataTable BulkImportRecipient_Temp(int addressListId, int userId, DataTable dtRecipients, AddressListRecipientImportMap importMap, int dbJobId)
        {
            int _totalCount;
            SqlBulkCopy sbc = null;
            try
            {
                // The row count is captured before copying so the progress handler can turn rows
                // copied into a percentage.
                _totalCount = dtRecipients.Rows.Count;

                MainSystem.Context.LogSystemInfo("DbJobCommander BulkImportRecipients started. JobId : " + dbJobId.ToString());

                // sbc is declared outside the try so that the catch block can still inspect the
                // bulk copy's mappings after WriteToServer fails.
                using (sbc = new SqlBulkCopy(MainSystem.Context.Databases.AddressBook.ConnectionString))
                {
                    sbc.DestinationTableName = "dbo.AddressListRecipient_Temp";
                    // Progress is reported every 500 rows, and each report updates the job status
                    // and the list lock text.
                    sbc.NotifyAfter = 500;
                    sbc.SqlRowsCopied += new SqlRowsCopiedEventHandler((object sender, SqlRowsCopiedEventArgs e) =>
                    {
                        BulkImportRecipients_SqlRowsCopied(sender, e, _totalCount, dbJobId, addressListId);
                    });

                    if (!string.IsNullOrEmpty(importMap.MobilePhoneMapValue))
                    {
                        // A column's type can only be changed on an empty table. So the schema is
                        // cloned, the phone column is switched to string, and every row is
                        // imported into the clone, which converts values such as the number
                        // 5001112233 into the text "5001112233".
                        if (dtRecipients.Columns[importMap.MobilePhoneMapValue].DataType != typeof(string))
                        {
                            DataTable dtClone = dtRecipients.Clone();
                            // excelden mobile cep sütunu string olarak işlenemiyordu, cast ediliyor.
                            dtClone.Columns[importMap.MobilePhoneMapValue].DataType = typeof(string);
                            foreach (DataRow dataRow in dtRecipients.Rows)
                            {
                                dtClone.ImportRow(dataRow);
                            }
                            dtRecipients = dtClone;
                        }

                        // cep numarasındaki tüm özel karakterler atılıyor
                        Regex rgx = new Regex(@"[^\d]");
                        // Every non-digit is removed from the phone cell. For example, "+90 (500)
                        // 111-22-33" becomes "905001112233".
                        for (int i = 0; i < dtRecipients.Rows.Count; i++)
                        {
                            dtRecipients.Rows[i][importMap.MobilePhoneMapValue] = rgx.Replace(dtRecipients.Rows[i][importMap.MobilePhoneMapValue].ToString(), "");
                        }
                    }

                    // Constant columns are added as expression columns, so every row gets the job
                    // owner's id without a loop over the rows.
                    DataColumn dcUserId = new DataColumn("_UserId_");
                    dcUserId.DataType = typeof(int);
                    dtRecipients.Columns.Add(dcUserId);
                    dtRecipients.Columns["_UserId_"].Expression = userId.ToString();

                    DataColumn dcCreateDate = new DataColumn("_CreateDate_");
                    dcCreateDate.DataType = typeof(DateTime);
                    dtRecipients.Columns.Add(dcCreateDate);
                    // The date is written as a quoted string literal in the expression and is
                    // converted by the DateTime column, so it must parse in the current culture
                    // format. Every row gets the same import time.
                    dtRecipients.Columns["_CreateDate_"].Expression = "'" + DateTime.Now.ToString() + "'";

                    // TABLE'S requirement logic

                    sbc.BatchSize = 5000;
                    // The bulk copy maps columns by name: derived columns named with underscores
                    // go to the real destination columns, and any table column without a mapping
                    // is not sent.
                    sbc.ColumnMappings.Add("ListRecipientId", "ListRecipientId");
                    sbc.ColumnMappings.Add("_UserId_", "UserId");
                    sbc.ColumnMappings.Add("_CreateDate_", "CreateDate");

                    // Any failure while adding the name expression is swallowed. The column is
                    // then either missing or left without a mapping, so names are not imported
                    // while the rest of the import goes on.
                    if (!string.IsNullOrEmpty(importMap.NameMapValue))
                    {
                        // adı boş kabul etme kapatıldı. API ile ekleme yapılanlar sorun oluşturuyordu. 
                        DataColumn dcName = new DataColumn("_Name_");
                        try
                        {
                            dcName.DataType = typeof(string);
                            dtRecipients.Columns.Add(dcName);
                            // The value is cut to at most 50 characters after it is converted to
                            // string. For example, a 60-character name keeps its first 50
                            // characters, and a 20-character name is left unchanged.
                            dtRecipients.Columns["_Name_"].Expression = "IIF(LEN(CONVERT([" + importMap.NameMapValue + "],'System.String'))>50, SUBSTRING(CONVERT([" + importMap.NameMapValue + "],'System.String'),1,50) , CONVERT([" + importMap.NameMapValue + "],'System.String') )";
                            sbc.ColumnMappings.Add("_Name_", importMap.NameMapKey);
                        }
                        catch (Exception) { }
                    }

                    if (!string.IsNullOrEmpty(importMap.SurnameMapValue))
                    {
                        DataColumn dcSurname = new DataColumn("_Surname_");
                        dcSurname.DataType = typeof(string);
                        dtRecipients.Columns.Add(dcSurname);
                        // The surname follows the same 50-character rule as the name, but without
                        // the guarding try, so a failing expression aborts the import.
                        dtRecipients.Columns["_Surname_"].Expression = "IIF(LEN(CONVERT([" + importMap.SurnameMapValue + "],'System.String'))>50, SUBSTRING(CONVERT([" + importMap.SurnameMapValue + "],'System.String'),1,50) , CONVERT([" + importMap.SurnameMapValue + "],'System.String') )";
                        sbc.ColumnMappings.Add("_Surname_", importMap.SurnameMapKey);
                    }

                    if (!string.IsNullOrEmpty(importMap.MobilePhoneMapValue))
                    {
                        DataColumn dcMobilePhone = new DataColumn("_MobilePhone_");
                        dcMobilePhone.DataType = typeof(string);
                        dtRecipients.Columns.Add(dcMobilePhone);
                        // The phone is cut to 16 characters after the non-digit stripping above.
                        // For example, a 20-digit value keeps its first 16 digits.
                        dtRecipients.Columns["_MobilePhone_"].Expression = "IIF(LEN(CONVERT([" + importMap.MobilePhoneMapValue + "], 'System.String')) > 16, SUBSTRING(CONVERT([" + importMap.MobilePhoneMapValue + "], 'System.String'),1,16) , CONVERT([" + importMap.MobilePhoneMapValue + "], 'System.String') )";
                        sbc.ColumnMappings.Add("_MobilePhone_", importMap.MobilePhoneMapKey);

                        // The same cleaned phone column feeds two destination columns, so both
                        // destination phone fields receive the same cleaned value.
                        sbc.ColumnMappings.Add("_MobilePhone_", importMap.FixedMobilePhoneMapKey);
                    }

                    if (!string.IsNullOrEmpty(importMap.EmailMapValue))
                    {
                        DataColumn dcEmail = new DataColumn("_Email_");
                        dcEmail.DataType = typeof(string);
                        dtRecipients.Columns.Add(dcEmail);
                        // Email addresses longer than 50 characters are cut to their first 50
                        // characters.
                        dtRecipients.Columns["_Email_"].Expression = "IIF(LEN(CONVERT([" + importMap.EmailMapValue + "], 'System.String'))>50, SUBSTRING(CONVERT([" + importMap.EmailMapValue + "], 'System.String'),1,50) , CONVERT([" + importMap.EmailMapValue + "], 'System.String') )";
                        sbc.ColumnMappings.Add("_Email_", importMap.EmailMapKey);
                    }

                    if (!string.IsNullOrEmpty(importMap.TcKimlikMapValue))
                    {
                        DataColumn dcTckn = new DataColumn("_TcKimlik_");
                        dcTckn.DataType = typeof(string);
                        dtRecipients.Columns.Add(dcTckn);
                        // The TCKN value is cut to 11 characters.
                        dtRecipients.Columns["_TcKimlik_"].Expression = "IIF(LEN(CONVERT([" + importMap.TcKimlikMapValue + "], 'System.String'))>11, SUBSTRING(CONVERT([" + importMap.TcKimlikMapValue + "], 'System.String'),1,11) , CONVERT([" + importMap.TcKimlikMapValue + "], 'System.String') )";
                        sbc.ColumnMappings.Add("_TcKimlik_", importMap.TcKimlikMapKey);
                    }

                    if (!string.IsNullOrEmpty(importMap.VergiNoMapValue))
                    {
                        DataColumn dcVergino = new DataColumn("_VergiNo_");
                        dcVergino.DataType = typeof(string);
                        dtRecipients.Columns.Add(dcVergino);
                        // The tax number is cut to 10 characters.
                        dtRecipients.Columns["_VergiNo_"].Expression = "IIF(LEN(CONVERT([" + importMap.VergiNoMapValue + "], 'System.String'))>10, SUBSTRING(CONVERT([" + importMap.VergiNoMapValue + "], 'System.String'),1,10) , CONVERT([" + importMap.VergiNoMapValue + "], 'System.String') )";
                        sbc.ColumnMappings.Add("_VergiNo_", importMap.VergiNoMapKey);
                    }

                    if (!string.IsNullOrEmpty(importMap.BirthdateMapValue))
                    {
                        // The birth date source column is mapped straight through without
                        // conversion, so its values must already be in a form the destination
                        // column accepts.
                        sbc.ColumnMappings.Add(importMap.BirthdateMapValue, importMap.BirthdateMapKey);
                    }

                    // The permission status is first read as a byte, for 1/0 cells. Setting the
                    // expression evaluates it over every row, so an unconvertible cell makes the
                    // assignment throw. In that case the catch tries a boolean column for
                    // true/false cells, and if that also fails every row gets the constant 0.
                    if (!string.IsNullOrEmpty(importMap.PermissionStatusMapValue))
                    {
                        DataColumn dcPermissionStatus = new DataColumn("_PermissionStatus_");

                        dcPermissionStatus.DataType = typeof(byte);
                        dtRecipients.Columns.Add(dcPermissionStatus);

                        // cast işlemi 1-0 alanlar için, true-false alanlar için catch'te işlem yapılıyor
                        try
                        {
                            dtRecipients.Columns["_PermissionStatus_"].Expression = "(CONVERT([" + importMap.PermissionStatusMapValue + "], 'System.Byte') )";
                        }
                        catch
                        {
                            // The byte column is removed and replaced with a bool column of the
                            // same name, because a computed column's type cannot be changed once
                            // it has been added.
                            dtRecipients.Columns.Remove(dcPermissionStatus);
                            DataColumn dcPermissionStatus2 = new DataColumn("_PermissionStatus_");

                            dcPermissionStatus2.DataType = typeof(bool);
                            dtRecipients.Columns.Add(dcPermissionStatus2);

                            // cast işlemi 1-0 alanlar için, true-false alanlar için catch'te işlem yapılıyor
                            try
                            {
                                dtRecipients.Columns["_PermissionStatus_"].Expression = "(CONVERT([" + importMap.PermissionStatusMapValue + "], 'System.Boolean') )";
                            }
                            catch
                            {
                                // The last fallback writes the constant 0, so the file's
                                // permission values are ignored when neither conversion works.
                                dtRecipients.Columns["_PermissionStatus_"].Expression = "0";
                            }
                        }
                        sbc.ColumnMappings.Add("_PermissionStatus_", importMap.PermissionStatusMapKey);
                    }
                    else if (importMap.PermissionStatusMapDefaultValue.HasValue)
                    {
                        DataColumn dcPermissionStatus = new DataColumn("_PermissionStatus_");
                        dcPermissionStatus.DataType = typeof(byte);
                        dtRecipients.Columns.Add(dcPermissionStatus);
                        // With no source column, a configured default applies to every row. The
                        // value is cast to byte and written as a numeric literal, so a default
                        // enum value of 1 gives the expression "1".
                        dtRecipients.Columns["_PermissionStatus_"].Expression = ((byte)importMap.PermissionStatusMapDefaultValue.Value).ToString();
                        sbc.ColumnMappings.Add("_PermissionStatus_", importMap.PermissionStatusMapKey);
                    }

                    // The permission source is read as a byte. If the conversion fails, every row
                    // gets the constant 0 instead.
                    if (!string.IsNullOrEmpty(importMap.PermissionSourceMapValue))
                    {
                        DataColumn dcPermissionSource = new DataColumn("_PermissionSource_");

                        dcPermissionSource.DataType = typeof(byte);
                        dtRecipients.Columns.Add(dcPermissionSource);

                        // cast işlemi İYS - İletişimsag kaynak numeric kolonu için
                        try
                        {
                            dtRecipients.Columns["_PermissionSource_"].Expression = "(CONVERT([" + importMap.PermissionSourceMapValue + "], 'System.Byte') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_PermissionSource_"].Expression = "0";
                        }

                        sbc.ColumnMappings.Add("_PermissionSource_", importMap.PermissionSourceMapKey);
                    }
                    else if (importMap.PermissionSourceMapDefaultValue.HasValue)
                    {
                        DataColumn dcPermissionSource = new DataColumn("_PermissionSource_");
                        dcPermissionSource.DataType = typeof(byte);
                        dtRecipients.Columns.Add(dcPermissionSource);
                        dtRecipients.Columns["_PermissionSource_"].Expression = ((byte)importMap.PermissionSourceMapDefaultValue.Value).ToString();
                        sbc.ColumnMappings.Add("_PermissionSource_", importMap.PermissionSourceMapKey);
                    }

                    // A source column for the process date is mapped straight through. The
                    // default-date branch further down runs only when no such column is
                    // configured.
                    if (!string.IsNullOrEmpty(importMap.PermissionProcessDateMapValue))
                    {
                        sbc.ColumnMappings.Add(importMap.PermissionProcessDateMapValue, importMap.PermissionProcessDateMapKey);
                    }

                    if (!string.IsNullOrEmpty(importMap.PermissionStatusDescriptionMapValue))
                    {
                        DataColumn dcPermissionDescription = new DataColumn("_PermissionDescription_");
                        dcPermissionDescription.DataType = typeof(string);
                        dtRecipients.Columns.Add(dcPermissionDescription);
                        // The description is cut to 250 characters. Unlike the other text fields,
                        // it is used without a string conversion.
                        dtRecipients.Columns["_PermissionDescription_"].Expression = "IIF(LEN([" + importMap.PermissionStatusDescriptionMapValue + "])>250, SUBSTRING([" + importMap.PermissionStatusDescriptionMapValue + "],1,250) , [" + importMap.PermissionStatusDescriptionMapValue + "] )";
                        sbc.ColumnMappings.Add("_PermissionDescription_", importMap.PermissionStatusDescriptionMapKey);
                    }


                    // The KVKK permission status follows the same byte, then bool, then constant-0
                    // fallback as the permission status above.
                    if (!string.IsNullOrEmpty(importMap.KVKKPermissionStatusMapValue))
                    {
                        DataColumn dcKVKKPermissionStatus = new DataColumn("_KVKKPermissionStatus_");

                        dcKVKKPermissionStatus.DataType = typeof(byte);
                        dtRecipients.Columns.Add(dcKVKKPermissionStatus);

                        // cast işlemi 1-0 alanlar için, true-false alanlar için catch'te işlem yapılıyor
                        try
                        {
                            dtRecipients.Columns["_KVKKPermissionStatus_"].Expression = "(CONVERT([" + importMap.KVKKPermissionStatusMapValue + "], 'System.Byte') )";
                        }
                        catch
                        {
                            dtRecipients.Columns.Remove(dcKVKKPermissionStatus);
                            DataColumn dcKVKKPermissionStatus2 = new DataColumn("_KVKKPermissionStatus_");

                            dcKVKKPermissionStatus2.DataType = typeof(bool);
                            dtRecipients.Columns.Add(dcKVKKPermissionStatus2);

                            // cast işlemi 1-0 alanlar için, true-false alanlar için catch'te işlem yapılıyor
                            try
                            {
                                dtRecipients.Columns["_KVKKPermissionStatus_"].Expression = "(CONVERT([" + importMap.KVKKPermissionStatusMapValue + "], 'System.Boolean') )";
                            }
                            catch
                            {
                                dtRecipients.Columns["_KVKKPermissionStatus_"].Expression = "0";
                            }
                        }

                        sbc.ColumnMappings.Add("_KVKKPermissionStatus_", importMap.KVKKPermissionStatusMapKey);
                    }
                    else if (importMap.KVKKPermissionStatusMapDefaultValue.HasValue)
                    {
                        DataColumn dcKVKKPermissionStatus = new DataColumn("_KVKKPermissionStatus_");
                        dcKVKKPermissionStatus.DataType = typeof(byte);
                        dtRecipients.Columns.Add(dcKVKKPermissionStatus);
                        // As with the other defaults, the configured KVKK status is cast to byte
                        // and applied to every row as a literal.
                        dtRecipients.Columns["_KVKKPermissionStatus_"].Expression = ((byte)importMap.KVKKPermissionStatusMapDefaultValue.Value).ToString();
                        sbc.ColumnMappings.Add("_KVKKPermissionStatus_", importMap.KVKKPermissionStatusMapKey);
                    }

                    // The KVKK permission source falls back to the constant 0 when byte conversion
                    // fails.
                    if (!string.IsNullOrEmpty(importMap.KVKKPermissionSourceMapValue))
                    {
                        DataColumn dcKVKKPermissionSource = new DataColumn("_KVKKPermissionSource_");

                        dcKVKKPermissionSource.DataType = typeof(byte);
                        dtRecipients.Columns.Add(dcKVKKPermissionSource);

                        // cast işlemi İYS - İletişimsag kaynak numeric kolonu için
                        try
                        {
                            dtRecipients.Columns["_KVKKPermissionSource_"].Expression = "(CONVERT([" + importMap.KVKKPermissionSourceMapValue + "], 'System.Byte') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_KVKKPermissionSource_"].Expression = "0";
                        }

                        sbc.ColumnMappings.Add("_KVKKPermissionSource_", importMap.KVKKPermissionSourceMapKey);
                    }
                    else if (importMap.KVKKPermissionSourceMapDefaultValue.HasValue)
                    {
                        DataColumn dcKVKKPermissionSource = new DataColumn("_KVKKPermissionSource_");
                        dcKVKKPermissionSource.DataType = typeof(byte);
                        dtRecipients.Columns.Add(dcKVKKPermissionSource);
                        dtRecipients.Columns["_KVKKPermissionSource_"].Expression = ((byte)importMap.KVKKPermissionSourceMapDefaultValue.Value).ToString();
                        sbc.ColumnMappings.Add("_KVKKPermissionSource_", importMap.KVKKPermissionSourceMapKey);
                    }

                    // The KVKK process date column is mapped directly. The default-filling loop
                    // further down is skipped when this is set.
                    if (!string.IsNullOrEmpty(importMap.KVKKPermissionProcessDateMapValue))
                    {
                        sbc.ColumnMappings.Add(importMap.KVKKPermissionProcessDateMapValue, importMap.KVKKPermissionProcessDateMapKey);
                    }

                    if (!string.IsNullOrEmpty(importMap.KVKKPermissionStatusDescriptionMapValue))
                    {
                        DataColumn dcKVKKPermissionDescription = new DataColumn("_KVKKPermissionDescription_");
                        dcKVKKPermissionDescription.DataType = typeof(string);
                        dtRecipients.Columns.Add(dcKVKKPermissionDescription);
                        // The KVKK description is cut to 250 characters, the same as the
                        // permission description.
                        dtRecipients.Columns["_KVKKPermissionDescription_"].Expression = "IIF(LEN([" + importMap.KVKKPermissionStatusDescriptionMapValue + "])>250, SUBSTRING([" + importMap.KVKKPermissionStatusDescriptionMapValue + "],1,250) , [" + importMap.KVKKPermissionStatusDescriptionMapValue + "] )";
                        sbc.ColumnMappings.Add("_KVKKPermissionDescription_", importMap.KVKKPermissionStatusDescriptionMapKey);
                    }

                    // The channel flags are all handled the same way. A mapped source is converted
                    // to boolean. If that fails, the expression becomes "False", which the
                    // expression engine reads as the literal false for every row. With no source,
                    // a configured default is applied to every row.
                    if (!string.IsNullOrEmpty(importMap.IsActiveSmsMapValue))
                    {
                        DataColumn IsActiveSms = new DataColumn("_IsActiveSms_");
                        IsActiveSms.DataType = typeof(bool);
                        dtRecipients.Columns.Add(IsActiveSms);
                        try
                        {
                            dtRecipients.Columns["_IsActiveSms_"].Expression = "(CONVERT([" + importMap.IsActiveSmsMapValue + "], 'System.Boolean') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_IsActiveSms_"].Expression = false.ToString();
                        }
                        sbc.ColumnMappings.Add("_IsActiveSms_", importMap.IsActiveSmsMapKey);
                    }
                    else if (importMap.IsActiveSmsMapDefaultValue.HasValue)
                    {
                        DataColumn dcIsActiveSms = new DataColumn("_IsActiveSms_");
                        dcIsActiveSms.DataType = typeof(bool);
                        dtRecipients.Columns.Add(dcIsActiveSms);
                        // A bool default written with ToString gives "True" or "False", which the
                        // expression engine accepts as boolean literals.
                        dtRecipients.Columns["_IsActiveSms_"].Expression = importMap.IsActiveSmsMapDefaultValue.Value.ToString();
                        sbc.ColumnMappings.Add("_IsActiveSms_", importMap.IsActiveSmsMapKey);
                    }

                    // The mail flag uses the same convert-or-false rule as the SMS flag.
                    if (!string.IsNullOrEmpty(importMap.IsActiveMailMapValue))
                    {
                        DataColumn IsActiveMail = new DataColumn("_IsActiveMail_");
                        IsActiveMail.DataType = typeof(bool);
                        dtRecipients.Columns.Add(IsActiveMail);
                        try
                        {
                            dtRecipients.Columns["_IsActiveMail_"].Expression = "(CONVERT([" + importMap.IsActiveMailMapValue + "], 'System.Boolean') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_IsActiveMail_"].Expression = false.ToString();
                        }
                        sbc.ColumnMappings.Add("_IsActiveMail_", importMap.IsActiveMailMapKey);
                    }
                    else if (importMap.IsActiveMailMapDefaultValue.HasValue)
                    {
                        DataColumn dcIsActiveMail = new DataColumn("_IsActiveMail_");
                        dcIsActiveMail.DataType = typeof(bool);
                        dtRecipients.Columns.Add(dcIsActiveMail);
                        dtRecipients.Columns["_IsActiveMail_"].Expression = importMap.IsActiveMailMapDefaultValue.Value.ToString();
                        sbc.ColumnMappings.Add("_IsActiveMail_", importMap.IsActiveMailMapKey);
                    }

                    // The MMS flag uses the same convert-or-false rule.
                    if (!string.IsNullOrEmpty(importMap.IsActiveMmsMapValue))
                    {
                        DataColumn IsActiveMms = new DataColumn("_IsActiveMms_");
                        IsActiveMms.DataType = typeof(bool);
                        dtRecipients.Columns.Add(IsActiveMms);
                        try
                        {
                            dtRecipients.Columns["_IsActiveMms_"].Expression = "(CONVERT([" + importMap.IsActiveMmsMapValue + "], 'System.Boolean') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_IsActiveMms_"].Expression = false.ToString();
                        }
                        sbc.ColumnMappings.Add("_IsActiveMms_", importMap.IsActiveMmsMapKey);
                    }
                    else if (importMap.IsActiveMmsMapDefaultValue.HasValue)
                    {
                        DataColumn dcIsActiveMms = new DataColumn("_IsActiveMms_");
                        dcIsActiveMms.DataType = typeof(bool);
                        dtRecipients.Columns.Add(dcIsActiveMms);
                        dtRecipients.Columns["_IsActiveMms_"].Expression = importMap.IsActiveMmsMapDefaultValue.Value.ToString();
                        sbc.ColumnMappings.Add("_IsActiveMms_", importMap.IsActiveMmsMapKey);
                    }

                    // The call-center flag uses the same convert-or-false rule.
                    if (!string.IsNullOrEmpty(importMap.IsActiveCallCenterMapValue))
                    {
                        DataColumn IsActiveCallCenter = new DataColumn("_IsActiveCallCenter_");
                        IsActiveCallCenter.DataType = typeof(bool);
                        dtRecipients.Columns.Add(IsActiveCallCenter);
                        try
                        {
                            dtRecipients.Columns["_IsActiveCallCenter_"].Expression = "(CONVERT([" + importMap.IsActiveCallCenterMapValue + "], 'System.Boolean') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_IsActiveCallCenter_"].Expression = false.ToString();
                        }
                        sbc.ColumnMappings.Add("_IsActiveCallCenter_", importMap.IsActiveCallCenterMapKey);
                    }
                    else if (importMap.IsActiveCallCenterMapDefaultValue.HasValue)
                    {
                        DataColumn dcIsActiveCallCenter = new DataColumn("_IsActiveCallCenter_");
                        dcIsActiveCallCenter.DataType = typeof(bool);
                        dtRecipients.Columns.Add(dcIsActiveCallCenter);
                        dtRecipients.Columns["_IsActiveCallCenter_"].Expression = importMap.IsActiveCallCenterMapDefaultValue.Value.ToString();
                        sbc.ColumnMappings.Add("_IsActiveCallCenter_", importMap.IsActiveCallCenterMapKey);
                    }

                    // The IVR flag uses the same convert-or-false rule.
                    if (!string.IsNullOrEmpty(importMap.IsActiveIvrMapValue))
                    {
                        DataColumn IsActiveIvr = new DataColumn("_IsActiveIvr_");
                        IsActiveIvr.DataType = typeof(bool);
                        dtRecipients.Columns.Add(IsActiveIvr);
                        try
                        {
                            dtRecipients.Columns["_IsActiveIvr_"].Expression = "(CONVERT([" + importMap.IsActiveIvrMapValue + "], 'System.Boolean') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_IsActiveIvr_"].Expression = false.ToString();
                        }
                        sbc.ColumnMappings.Add("_IsActiveIvr_", importMap.IsActiveIvrMapKey);
                    }
                    else if (importMap.IsActiveIvrMapDefaultValue.HasValue)
                    {
                        DataColumn dcIsActiveIvr = new DataColumn("_IsActiveIvr_");
                        dcIsActiveIvr.DataType = typeof(bool);
                        dtRecipients.Columns.Add(dcIsActiveIvr);
                        dtRecipients.Columns["_IsActiveIvr_"].Expression = importMap.IsActiveIvrMapDefaultValue.Value.ToString();
                        sbc.ColumnMappings.Add("_IsActiveIvr_", importMap.IsActiveIvrMapKey);
                    }

                    // The push flag uses the same convert-or-false rule.
                    if (!string.IsNullOrEmpty(importMap.IsActivePushMapValue))
                    {
                        DataColumn IsActivePush = new DataColumn("_IsActivePush_");
                        IsActivePush.DataType = typeof(bool);
                        dtRecipients.Columns.Add(IsActivePush);
                        try
                        {
                            dtRecipients.Columns["_IsActivePush_"].Expression = "(CONVERT([" + importMap.IsActivePushMapValue + "], 'System.Boolean') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_IsActivePush_"].Expression = false.ToString();
                        }
                        sbc.ColumnMappings.Add("_IsActivePush_", importMap.IsActivePushMapKey);
                    }
                    else if (importMap.IsActivePushMapDefaultValue.HasValue)
                    {
                        DataColumn dcIsActivePush = new DataColumn("_IsActivePush_");
                        dcIsActivePush.DataType = typeof(bool);
                        dtRecipients.Columns.Add(dcIsActivePush);
                        dtRecipients.Columns["_IsActivePush_"].Expression = importMap.IsActivePushMapDefaultValue.Value.ToString();
                        sbc.ColumnMappings.Add("_IsActivePush_", importMap.IsActivePushMapKey);
                    }

                    // The WhatsApp flag uses the same convert-or-false rule.
                    if (!string.IsNullOrEmpty(importMap.IsActiveWhatsappMapValue))
                    {
                        DataColumn IsActiveWhatsapp = new DataColumn("_IsActiveWhatsapp_");
                        IsActiveWhatsapp.DataType = typeof(bool);
                        dtRecipients.Columns.Add(IsActiveWhatsapp);
                        try
                        {
                            dtRecipients.Columns["_IsActiveWhatsapp_"].Expression = "(CONVERT([" + importMap.IsActiveWhatsappMapValue + "], 'System.Boolean') )";
                        }
                        catch
                        {
                            dtRecipients.Columns["_IsActiveWhatsapp_"].Expression = false.ToString();
                        }
                        sbc.ColumnMappings.Add("_IsActiveWhatsapp_", importMap.IsActiveWhatsappMapKey);
                    }
                    else if (importMap.IsActiveWhatsappMapDefaultValue.HasValue)
                    {
                        DataColumn dcIsActiveWhatsapp = new DataColumn("_IsActiveWhatsapp_");
                        dcIsActiveWhatsapp.DataType = typeof(bool);
                        dtRecipients.Columns.Add(dcIsActiveWhatsapp);
                        dtRecipients.Columns["_IsActiveWhatsapp_"].Expression = importMap.IsActiveWhatsappMapDefaultValue.Value.ToString();
                        sbc.ColumnMappings.Add("_IsActiveWhatsapp_", importMap.IsActiveWhatsappMapKey);
                    }

                    if (!string.IsNullOrEmpty(importMap.DescriptionMapValue))
                    {
                        DataColumn dcDescription = new DataColumn("_Description_");
                        dcDescription.DataType = typeof(string);
                        dtRecipients.Columns.Add(dcDescription);
                        // Descriptions are converted to string and cut to 50 characters.
                        dtRecipients.Columns["_Description_"].Expression = "IIF(LEN(CONVERT([" + importMap.DescriptionMapValue + "],'System.String'))>50, SUBSTRING(CONVERT([" + importMap.DescriptionMapValue + "],'System.String'),1,50) , CONVERT([" + importMap.DescriptionMapValue + "],'System.String') )";
                        sbc.ColumnMappings.Add("_Description_", importMap.DescriptionMapKey);
                    }

                    // datetime column done with this way, because expression could not work with nullable columns
                    if (string.IsNullOrEmpty(importMap.PermissionProcessDateMapValue))
                    {
                        // The default date is used only when no source column is mapped and a
                        // default is configured. Each row is filled in a loop because, as noted
                        // above, expressions do not work here.
                        if (importMap.PermissionProcessDateMapDefaultValue.HasValue)
                        {
                            DataColumn dcPermissionProcessDate = new DataColumn("_PermissionProcessDate_");
                            dcPermissionProcessDate.DataType = typeof(DateTime);
                            dtRecipients.Columns.Add(dcPermissionProcessDate);
                            sbc.ColumnMappings.Add("_PermissionProcessDate_", importMap.PermissionProcessDateMapKey);
                            foreach (DataRow dataRow in dtRecipients.Rows)
                            {
                                // The default is written as its string form, and the DateTime
                                // column parses it back. Every row gets the same value.
                                dataRow["_PermissionProcessDate_"] = importMap.PermissionProcessDateMapDefaultValue.ToString();
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(importMap.KVKKPermissionProcessDateMapValue))
                    {
                        // The KVKK process date default is applied row by row under the same
                        // conditions.
                        if (importMap.KVKKPermissionProcessDateMapDefaultValue.HasValue)
                        {
                            DataColumn dcKVKKPermissionProcessDate = new DataColumn("_KVKKPermissionProcessDate_");
                            dcKVKKPermissionProcessDate.DataType = typeof(DateTime);
                            dtRecipients.Columns.Add(dcKVKKPermissionProcessDate);
                            sbc.ColumnMappings.Add("_KVKKPermissionProcessDate_", importMap.KVKKPermissionProcessDateMapKey);
                            foreach (DataRow dataRow in dtRecipients.Rows)
                            {
                                dataRow["_KVKKPermissionProcessDate_"] = importMap.KVKKPermissionProcessDateMapDefaultValue.ToString();
                            }
                        }
                    }

                    // All mapped columns are sent in batches of 5000 rows. Progress events fire
                    // every 500 rows during the copy.
                    sbc.WriteToServer(dtRecipients);
                }

                MainSystem.Context.LogSystemInfo("DbJobCommander BulkImportRecipients ended. JobId : " + dbJobId.ToString());
                // The widened table is returned. It now carries the cleaned phone column and every
                // derived column, which the custom-field step later copies with Clone.
                return dtRecipients;
            }
            catch (Exception ex)
            {
                // This error text comes from a server-side length overflow. The first digit run in
                // the message is read as the 1-based column id; for example, "colid 5" gives index
                // 4. Reflection then reads SqlBulkCopy's private sorted mappings to find that
                // column's name and length. This relies on private SqlClient fields, so it can
                // break with a different client library.
                if (ex.Message.Contains("Received an invalid column length from the bcp client for colid"))
                {
                    // Regex to grab out the colid
                    string pattern = @"\d+";
                    // Get the integer value from the SqlException message
                    int idx = Convert.ToInt32(Regex.Match(ex.Message.ToString(), pattern).Value) - 1;
                    // Get the private variable _sortedColumnMappings from the SqlBulkCopy object instance using reflection
                    Object _sortedColumnMappings = typeof(SqlBulkCopy).GetField("_sortedColumnMappings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sbc);
                    // Get the _items array object from the _sorted ColumnMappings object using reflection
                    Object[] _items = (Object[])_sortedColumnMappings.GetType().GetField("_items", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_sortedColumnMappings);
                    // Get each item value as object (_metadata value) from the above array
                    Object _metadata = _items[idx].GetType().GetField("_metadata", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_items[idx]);
                    // Get the _column and _length values from the object !
                    var _column = _metadata.GetType().GetField("column", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_metadata);
                    // The caller gets a FormatException naming the overflowing destination column
                    // and its allowed length, instead of the raw bulk copy error.
                    var _length = _metadata.GetType().GetField("length", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(_metadata);
                    // Throw a custom exception
                    throw new FormatException(string.Format("Column: {0} contains data with a length greater than: {1}", _column, _length));
                }
                // Otherwise rethrow the same
                throw;
            }
        }

        /// <summary>
        /// Bulk copies custom field values for a single list. For each custom field defined on the
        /// list that also appears in the import map, the rows with a non-null value are copied into
        /// the custom-field temp table together with the field id and the list id.
        /// </summary>
        private void BulkImportRecipientsCustomFields(int addressListId, DataTable dtRecipients, AddressListRecipientImportMap importMap, int dbJobId)
        {
            AddressList _addressList = new AddressList();
            _addressList.ListId = addressListId;
            // The list's own custom field definitions drive the loop, so map entries for fields
            // the list does not have are ignored.
            List<AddressListCustomField> customFields = _addressList.GetCustomFieldList();

            int _totalCount = dtRecipients.Rows.Count;

            int customFieldIndex = 0;

            foreach (AddressListCustomField listCustomField in customFields)
            {
                // Only fields present in the map are imported. Unmapped list fields get no rows.
                if (importMap.CustomFieldsMap.Keys.Contains(listCustomField.CustomFieldId))
                {
                    // Each imported field gets a uniquely named constant column, so the first
                    // mapped field uses CustomField0, the next CustomField1, and so on.
                    var customFieldName = "CustomField" + customFieldIndex.ToString();
                    var _customFieldValueColumnName = importMap.CustomFieldsMap[listCustomField.CustomFieldId];

                    DataTable dtRecipientsCustomFields = dtRecipients.Clone();
                    // Rows whose value cell is DBNull are left out, so a recipient with no value
                    // for this field gets no row in the custom-field table. Clone keeps the
                    // derived-column expressions, so the copied rows recompute them.
                    dtRecipients.AsEnumerable().Where(x => (x[_customFieldValueColumnName] != System.DBNull.Value)).CopyToDataTable(dtRecipientsCustomFields, LoadOption.OverwriteChanges);


                    DataColumn dcCustomFieldId = new DataColumn(customFieldName);
                    dcCustomFieldId.DataType = typeof(int);
                    dtRecipientsCustomFields.Columns.Add(dcCustomFieldId);
                    // The field id is added as a constant expression, so every copied row carries
                    // the same id.
                    dtRecipientsCustomFields.Columns[customFieldName].Expression = listCustomField.CustomFieldId.ToString();

                    if (!string.IsNullOrEmpty(_customFieldValueColumnName))
                    {
                        DataColumn dcCustomFieldValue = new DataColumn("_CustomValue_");
                        dcCustomFieldValue.DataType = typeof(string);
                        dtRecipientsCustomFields.Columns.Add(dcCustomFieldValue);
                        // Custom values are converted to string and cut to 250 characters.
                        dtRecipientsCustomFields.Columns["_CustomValue_"].Expression = "IIF(LEN(CONVERT([" + _customFieldValueColumnName + "], 'System.String')) > 250, SUBSTRING(CONVERT([" + _customFieldValueColumnName + "], 'System.String'), 1, 250) , CONVERT([" + _customFieldValueColumnName + "], 'System.String') )";
                    }

                    DataColumn dcListId = new DataColumn("_ListId_");
                    dcListId.DataType = typeof(int);
                    dtRecipientsCustomFields.Columns.Add(dcListId);
                    // The list id is also added as a constant column, because the custom-field
                    // temp table is keyed by list and recipient.
                    dtRecipientsCustomFields.Columns["_ListId_"].Expression = addressListId.ToString();


                    Log.InfoFormat("DbJobCommander BulkImportRecipientsCustomFields started. JobId : {0}, _listcustomFieldIs:{1}"
                        , dbJobId
                        , listCustomField.CustomFieldId
                        );
                    // A separate bulk copy runs for each custom field. A failure in one field
                    // stops the loop and fails the import, and ImportOleDbData then deletes the
                    // reserved range.
                    using (SqlBulkCopy sbc = new SqlBulkCopy(MainSystem.Context.Databases.AddressBook.ConnectionString))
                    {
                        sbc.NotifyAfter = 5000;
                        sbc.SqlRowsCopied += new SqlRowsCopiedEventHandler((object sender, SqlRowsCopiedEventArgs e) =>
                        {
                            BulkImportRecipientsCustomField_SqlRowsCopied(sender, e, _totalCount, dbJobId, addressListId);
                        });

                        sbc.DestinationTableName = "dbo.AddressListRecipientCustomField_Temp";
                        sbc.BatchSize = 5000;
                        sbc.ColumnMappings.Add("ListRecipientId", "IdenticalId");   // AddressListRecipient temptable identical key olarak eklenmişti, gerçk recipientId bilgisi yoktu. ImportOleDbData()'da düzenlendi.
                        sbc.ColumnMappings.Add(customFieldName, "CustomFieldId");
                        sbc.ColumnMappings.Add("_ListId_", "ListId");
                        sbc.ColumnMappings.Add("_CustomValue_", "CustomFieldValue");

                        sbc.WriteToServer(dtRecipientsCustomFields);
                    }

                    // The index only advances after a mapped field has been copied, keeping the
                    // column names in sequence.
                    customFieldIndex = customFieldIndex + 1;
                    Log.InfoFormat("DbJobCommander BulkImportRecipientsCustomFields ended. JobId : {0}"
                        , dbJobId
                        );
                }
            }
        }

        /// <summary>
        /// Moves the reserved temp rows into the target lists with one stored procedure call. The
        /// call gets the list ids, the owner, the id range, the import type byte and the job id.
        /// The return value is the affected row count that ExecuteNonQuery reports.
        /// </summary>
        private int BulkUpsertRecipient_Temp(string listIds, int userId, int startIdx, int endIdx, DbJobEnums.EDbJobDetailImportType importType, int dbJobId)
        {
            Log.InfoFormat("DbJobCommander BulkUpsertRecipient_Temp started. firstlistId : {0}, startIdx:{1}, endIdx:{2}, importType:{3}"
                , listIds
                , startIdx
                , endIdx
                , importType
                );

            List<SqlParameter> prms = new List<SqlParameter>();
            prms.Add(new SqlParameter("@ListIds", listIds) { Direction = ParameterDirection.Input });
            prms.Add(new SqlParameter("@UserId", userId) { Direction = ParameterDirection.Input });
            prms.Add(new SqlParameter("@StartIdx", startIdx) { Direction = ParameterDirection.Input });
            prms.Add(new SqlParameter("@EndIdx", endIdx) { Direction = ParameterDirection.Input });
            prms.Add(new SqlParameter("@ImportType", (byte)importType) { Direction = ParameterDirection.Input });
            prms.Add(new SqlParameter("@DbJobId", dbJobId) { Direction = ParameterDirection.Input });

            // A timeoutless call is used because the upsert covers the whole import range in one
            // statement.
            int ret = MainSystem.Context.Databases.AddressBook.ExecuteNonQueryTimeoutless("AddressListRecipient_ImportUpsert", CommandType.StoredProcedure, prms.ToArray());

            Log.InfoFormat("DbJobCommander BulkUpsertRecipients ended. firstlistId : {0}, startIdx:{1}, endIdx:{2}, dbjobId:{3}"
                , listIds
                , startIdx
                , endIdx
                , dbJobId
                );
            return ret;
        }

        /// <summary>
        /// Progress handler for the main temp import. The percentage is rows copied × 100 ÷ total,
        /// cast to int. For example, 1500 of 6000 rows stores "R_25%" as the job status and "R_1500
        /// / 6000" on the list's import lock.
        /// </summary>
        public void BulkImportRecipients_SqlRowsCopied(object sender, SqlRowsCopiedEventArgs e, int totalCount, int dbJobId, int addressListId)
        {
            DBJob job = new DBJob();
            job.JobId = dbJobId;
            job.JobStatus = DbJobEnums.EDbJobStatus.Processing;
            job.JobStatusDescription = "R_" + ((int)((e.RowsCopied * 100) / totalCount)).ToString() + "%";
            job.UpdateDate = DateTime.Now;
            // UpdateStatus is called on a new DBJob that carries only the id, status, description
            // and date, so other columns of the job are not reloaded.
            job.UpdateStatus(0);
            AddressList.UpdateImportLock(addressListId, true, "R_" + e.RowsCopied.ToString() + " / " + totalCount.ToString());
        }

        /// <summary>
        /// Progress handler for custom fields. The total passed in is the full row count, not the
        /// filtered row count for the field. For example, 5000 of 20000 gives "RCF_25%".
        /// </summary>
        public void BulkImportRecipientsCustomField_SqlRowsCopied(object sender, SqlRowsCopiedEventArgs e, int totalCount, int dbJobId, int addressListId)
        {
            DBJob job = new DBJob();
            job.JobId = dbJobId;
            job.JobStatus = DbJobEnums.EDbJobStatus.Processing;
            job.JobStatusDescription = "RCF_" + ((int)((e.RowsCopied * 100) / totalCount)).ToString() + "%";
            job.UpdateDate = DateTime.Now;
            job.UpdateStatus(0);
            AddressList.UpdateImportLock(addressListId, true, "RCF_" + e.RowsCopied.ToString() + " / " + totalCount.ToString());
        }

        /// <summary>
        /// Progress handler for bulk copies from files into message or query tables. It writes
        /// "10001_" plus the raw counts, such as "10001_5000 / 20000", which GetJobDescription
        /// shows as the 10001 phrase followed by " 5000 / 20000".
        /// </summary>
        public void BulkImportRecipientsFromFile_SqlRowsCopied(object sender, SqlRowsCopiedEventArgs e, int totalCount, int dbJobId)
        {
            DBJob job = new DBJob();
            job.JobId = dbJobId;
            job.JobStatus = DbJobEnums.EDbJobStatus.Processing;
            job.JobStatusDescription = "10001_" + e.RowsCopied.ToString() + " / " + totalCount.ToString();
            job.UpdateDate = DateTime.Now;
            job.UpdateStatus(0);
        }

        /// <summary>
        /// Reads the voice project and uploads numbers from each recipient source the job has: the
        /// input text, the address lists and the file. The three checks are independent, so one job
        /// can send from all three, each in its own batches.
        /// </summary>
        public void CreateVoiceMessage(DBJob dbJob)
        {
            DBJobDetail _jobDetail = dbJob.DBJobDetail;
            ClsTcellVoiceMessage _voiceMessage = new ClsTcellVoiceMessage();
            _voiceMessage.Read(_jobDetail.VoiceProjectId);
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromInput))
            {
                ProcessVoiceMessageInputList(dbJob, _voiceMessage);
            }
            if (_jobDetail.RecipientFromList.Count > 0)
            {
                ProcessVoiceMessageAddressList(dbJob, _voiceMessage);
            }
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromFilePath))
            {
                ProcessVoiceMessageFileList(dbJob, _voiceMessage);
            }
        }

        /// <summary>
        /// Splits the input text on commas, semicolons, CR and LF, and drops empty pieces. Each
        /// piece is normalized, and numbers that fail normalization are skipped.
        /// </summary>
        private void ProcessVoiceMessageInputList(DBJob dbJob, ClsTcellVoiceMessage _voiceMessage)
        {
            string[] recipientStrList = dbJob.DBJobDetail.RecipientFromInput.Split(",;\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            List<string> tempMsisdnList = new List<string>();
            foreach (string recipientStr in recipientStrList)
            {
                // Duplicates are removed only within the current batch. After a flush the list
                // starts empty, so the same number can be sent again in a later batch.
                string msisdn = FormatRecipientNumberString(recipientStr);
                if (!string.IsNullOrEmpty(msisdn) && !tempMsisdnList.Contains(msisdn))
                {
                    tempMsisdnList.Add(msisdn);
                }
                //Sms Center ile uyumlu
                if (tempMsisdnList.Count == 1000)
                {
                    // A full batch of 1000 numbers is sent at once and a new list is started. For
                    // example, 2500 valid numbers go out as 1000, 1000 and then 500 from the final
                    // flush.
                    SendVoiceMsisdnListToTurkcell(dbJob, _voiceMessage, tempMsisdnList);
                    tempMsisdnList = new List<string>();
                }
            }
            // Whatever is left below 1000 after the loop is sent as a final batch.
            if (tempMsisdnList.Count > 0)
            {
                SendVoiceMsisdnListToTurkcell(dbJob, _voiceMessage, tempMsisdnList);
            }
        }

        /// <summary>
        /// Each address list is read and batched separately, so batches never mix lists and
        /// duplicates across lists are not removed.
        /// </summary>
        private void ProcessVoiceMessageAddressList(DBJob dbJob, ClsTcellVoiceMessage _voiceMessage)
        {
            foreach (int listId in dbJob.DBJobDetail.RecipientFromList)
            {
                // Recipients are read by list id and owner id, so only the job owner's list
                // entries are used.
                List<AddressListRecipient> recipientlist = AddressListRecipient.GetListByListId(listId, dbJob.UserId);
                List<string> tempMsisdnList = new List<string>();
                foreach (AddressListRecipient listRecipient in recipientlist)
                {
                    string msisdn = FormatRecipientNumberString(listRecipient.MobilePhone);
                    if (!string.IsNullOrEmpty(msisdn) && !tempMsisdnList.Contains(msisdn))
                    {
                        tempMsisdnList.Add(msisdn);
                    }
                    //Sms Center ile uyumlu
                    if (tempMsisdnList.Count == 1000)
                    {
                        SendVoiceMsisdnListToTurkcell(dbJob, _voiceMessage, tempMsisdnList);
                        tempMsisdnList = new List<string>();
                    }
                }
                if (tempMsisdnList.Count > 0)
                {
                    SendVoiceMsisdnListToTurkcell(dbJob, _voiceMessage, tempMsisdnList);
                }
            }
        }

        /// <summary>
        /// Reads every row of the job's file and takes the mapped mobile column, then batches the
        /// numbers the same way as the input list.
        /// </summary>
        private void ProcessVoiceMessageFileList(DBJob dbJob, ClsTcellVoiceMessage _voiceMessage)
        {
            DBJobDetail _jobDetail = dbJob.DBJobDetail;
            DataTable dt = ExcelDataProvider.GetAllData(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName);
            List<string> tempMsisdnList = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                // The mobile cell is converted to text; a numeric cell gives its digits and a
                // DBNull cell gives an empty string, which is skipped.
                string msisdn = FormatRecipientNumberString(Convert.ToString(dr[_jobDetail.RecipientFromFileMap.MobilePhoneMapValue]));
                if (!string.IsNullOrEmpty(msisdn) && !tempMsisdnList.Contains(msisdn))
                {
                    tempMsisdnList.Add(msisdn);
                }
                //Sms Center ile uyumlu
                if (tempMsisdnList.Count == 1000)
                {
                    SendVoiceMsisdnListToTurkcell(dbJob, _voiceMessage, tempMsisdnList);
                    tempMsisdnList = new List<string>();
                }
            }
            if (tempMsisdnList.Count > 0)
            {
                SendVoiceMsisdnListToTurkcell(dbJob, _voiceMessage, tempMsisdnList);
            }
        }

        /// <summary>
        /// Brings a number into an 11-digit form that starts with 0. "+905001112233" (13
        /// characters) drops the first two characters to give "05001112233". "905001112233" (12)
        /// drops the first character, "05001112233" is kept as is, and "5001112233" (10) gets a
        /// leading 0. Any other length or prefix gives an empty string, which callers skip.
        /// </summary>
        private string FormatRecipientNumberString(string tel)
        {
            if (tel.StartsWith("+90") && tel.Length == 13)
            {
                return tel.Substring(2, tel.Length - 2);
            }
            else if (tel.StartsWith("90") && tel.Length == 12)
            {
                return tel.Substring(1, tel.Length - 1);
            }
            else if (tel.StartsWith("0") && tel.Length == 11)
            {
                return tel;
            }
            else if (tel.Length == 10)
            {
                return "0" + tel;
            }
            return "";
        }

        /// <summary>
        /// Uploads one batch to the voice project using the job owner's operator credentials. It
        /// records each number locally only when the service reports success.
        /// </summary>
        private void SendVoiceMsisdnListToTurkcell(DBJob dbJob, ClsTcellVoiceMessage _voiceMessage, List<string> _msisdnList)
        {
            DBJobDetail _jobDetail = dbJob.DBJobDetail; // no need

            UserSettingsTcell settingsTcell = MainSystem.Context.Users.SettingsProvider.GetUserSettingsTcell(dbJob.UserId);

            VoiceMessageResult result = voiceMessageHelper.AddMsisdnToProject(_voiceMessage.TurkcellId, _msisdnList, "", settingsTcell.VoiceMessage_UserName, settingsTcell.VoiceMessage_Password);

            // Only a Result of 0 saves recipient rows. Any other result leaves the batch
            // unrecorded and raises no error, and the loop goes on with the next batch.
            if (result.Result == 0)
            {
                foreach (string _msisdn in _msisdnList)
                {
                    ClsTcellVoiceMessageRecipient _record = new ClsTcellVoiceMessageRecipient();
                    _record.ProjectId = _voiceMessage.ProjectId;
                    _record.MSISDN = _msisdn;
                    _record.Create();
                }
            }
        }

        /// <summary>
        /// Builds and publishes an SMS or MMS message for a job. It creates a temporary message,
        /// fills the recipient temp table from every recipient source the detail has, and applies
        /// the recipient settings. It then turns the temporary message into a gateway draft, links
        /// it to the job, publishes it and deletes the temp data.
        /// </summary>
        public void SendSMS(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);

            int loopCount = 0;
            // While the detail's ExpireDate is in the past, the detail is logged and reread, up to
            // 19 times. Processing then goes on whatever the last read returned, so an expired
            // detail still gets sent.
            while (_jobDetail.ExpireDate < DateTime.Now && loopCount < 19)
            {
                try
                {
                    MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger FailedGetJob dbActiveJob.JobId: " + dbActiveJob.JobId.ToString()
                    + " dbActiveJob.UserId: " + dbActiveJob.UserId.ToString()
                    + " _jobDetail.JobDetailType: (" + _jobDetail.JobDetailType.ToString()
                    + " _jobDetail.FromName:" + _jobDetail.FromName
                    + " _jobDetail.ExpireDate:" + _jobDetail.ExpireDate.ToString());
                }
                catch (Exception)
                {
                }

                _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
                loopCount++;
            }

            UserSettings settings = MainSystem.Context.Users.GetUser(dbActiveJob.UserId).Settings;

            MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger dbActiveJob.JobId: " + dbActiveJob.JobId.ToString()
                       + " dbActiveJob.UserId: " + dbActiveJob.UserId.ToString()
                       + " dbActiveJob.UserIp:" + dbActiveJob.UserIp
                       + " dbActiveJob.UtilName :" + dbActiveJob.UtilName
                       + " dbActiveJob.Priority:" + dbActiveJob.Priority.ToString()
                       + " _jobDetail.ExpireDate:" + _jobDetail.ExpireDate.ToString()
                       + " _jobDetail.FromName:" + _jobDetail.FromName
                       + " _jobDetail.JobDetailType:" + _jobDetail.JobDetailType.ToString()
                       + " _jobDetail.SendDate: " + _jobDetail.SendDate.ToString()
                       + " _jobDetail.Subject: " + _jobDetail.Subject
                       + " _jobDetail.Text: " + _jobDetail.Text
                       + " _jobDetail.IsPersonalized:" + _jobDetail.IsPersonalized.ToString()
                       + " _settings.Operator:" + settings.Operator.ToString()
                       );

            // Create assigns the MessageId that every later recipient insert uses to attach its
            // rows to this message.
            DBJobMessageTemp _messageTemp = GetMessageTempFromJob(dbActiveJob, _jobDetail, settings);
            _messageTemp.Create();

            // The nine text parts are indexed 0 through 8 below, so GetMessageTextParts must
            // return at least nine entries.
            string[] textParts = DBJobMessageTemp.GetMessageTextParts(_messageTemp);

            // The job status becomes "10001", so users see the 10001 phrase while the recipients
            // are being written.
            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10001");

            string messageTextWhenMms = string.Empty;
            // For MMS, the recipient rows get an empty text, because the content travels in the
            // message headers. For every other type they get the message text.
            messageTextWhenMms = _messageTemp.MessageType.Key.ToLower().Equals("mms") ? "" : _messageTemp.Text;

            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromFilePath))
            {
                MainSystem.Context.LogSystemInfo("DBJobProvider InsertTempRecipientsFromFile JobId:" + dbActiveJob.JobId.ToString());
                // File recipients are bulk copied with PackId numbering. For personalized
                // messages, SplitCustomizedText then processes the per-row texts the copy
                // produced.
                InsertTempRecipientsFromFile(_messageTemp, _jobDetail, dbActiveJob.JobId, textParts);

                if (_jobDetail.IsPersonalized)
                {
                    DBJobRecipientTemp.SplitCustomizedText(_messageTemp.MessageId);
                }
            }

            if (_jobDetail.RecipientFromList != null && _jobDetail.RecipientFromList.Count > 0)
            {
                // Address-list recipients are inserted with the list ids as a string, the
                // personalization flag and the text parts.
                DBJobRecipientTemp.BulkInsertFromAddressList(dbActiveJob.JobId, _messageTemp.MessageId, _jobDetail.RecipientFromListStr, _messageTemp.IsPersonalized, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);
            }

            if (_jobDetail.RecipientFromListRecipient != null && _jobDetail.RecipientFromListRecipient.Count > 0)
            {
                // Individually chosen list recipients are inserted from their id string.
                DBJobRecipientTemp.BulkInsertFromRecipientIdString(_messageTemp.MessageId, _jobDetail.RecipientFromListRecipientStr, _messageTemp.IsPersonalized, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);
            }

            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromInput))
            {
                // The input text is reformatted before the bulk insert, and the formatted value
                // replaces the detail's field in memory.
                _jobDetail.RecipientFromInput = DBJobRecipientTemp.GetFormattedRecipientInput(_jobDetail.RecipientFromInput);
                DBJobRecipientTemp.BulkInsertFromInputString(_messageTemp.MessageId, _jobDetail.RecipientFromInput, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);
            }

            if (_jobDetail.RecipientFromInputCustomized != null)
            {
                // Customized XML recipients each carry their own text. They are copied and then
                // split in the same way as personalized file rows.
                InsertTempRecipientsFromCustomizedXml(_messageTemp, _jobDetail, dbActiveJob.JobId);
                DBJobRecipientTemp.SplitCustomizedText(_messageTemp.MessageId);
            }

            if (_jobDetail.RecipientType == DbJobEnums.EDbJobDetailRecipientType.LargeRecipient)
            {
                // Large-recipient jobs read their recipients from the rows that
                // BulkInsertLargeRecipients stored for the job.
                DBJobRecipientTemp.BulkInsertFromLargeRecipient(_messageTemp.MessageId, dbActiveJob.JobId, dbActiveJob.UserId
                    , _messageTemp.IsPersonalized, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);
            }

            // Recipient settings are applied only after every source has been inserted. They
            // include the permission and KVKK permission status, the bulk annoy settings and the
            // message type, so they cover all rows.
            DBJobMessageTemp.UpdateRecipientSettings(dbActiveJob.JobId, _messageTemp.UserId, _messageTemp.MessageId, _messageTemp.MessageType.Key
                , _messageTemp.MessageType.Id, _messageTemp.Priority
                , _jobDetail.PermissionStatus, _jobDetail.KVKKPermissionStatus, _jobDetail.DiscardBulkAnnoySettings, _jobDetail.BulkAnnoyPeriod);

            // The temporary message is reread to pick up values the database changed during the
            // recipient steps, before the gateway message is created from it.
            _messageTemp.Read();
            // The gateway message id is stored on the job detail before publishing, so the job
            // points at the draft even if publishing fails.
            int RelatedMessageId = DBJobMessageTemp.CreateGatewayMessage(_messageTemp.MessageId, dbActiveJob.JobId);
            _jobDetail.UpdateRelatedMessageId(_jobDetail.JobId, RelatedMessageId);
            MainSystem.Context.Gateway.Messages.PublishDraftMessageUser(RelatedMessageId, dbActiveJob);
            // The temp message and its rows are deleted last, once the gateway draft exists and
            // has been published.
            _messageTemp.Delete(_jobDetail.JobId, _messageTemp.MessageId);
        }

        /// <summary>
        /// Builds the temporary message from the job. The detail type picks the message type key,
        /// and the sender fields, dates and priority are copied from the job. For MMS, the text is
        /// taken from XML. For the first operator branch, line breaks are normalized. The message
        /// starts out as a draft.
        /// </summary>
        private DBJobMessageTemp GetMessageTempFromJob(DBJob dbActiveJob, DBJobDetail jobDetail, UserSettings settings)
        {
            MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger 1");
            string messageTypeKey = "";
            switch (jobDetail.JobDetailType)
            {
                case DbJobEnums.EDbJobDetailType.MSG_SMS:
                    messageTypeKey = "sms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_SMS_UNICODE:
                    messageTypeKey = "unicodesms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_SMS_TURKCE:
                    messageTypeKey = "turkcesms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_SMS_VODAFONE:
                    messageTypeKey = "vodafonesms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_TCKIMLIK:
                    messageTypeKey = "tckimliksms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_TCKIMLIK_UNICODE:
                    messageTypeKey = "tckimlikunicodesms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_TCKIMLIK_TURKCE:
                    messageTypeKey = "tckimlikturkcesms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_TCKIMLIK_VODAFONE:
                    messageTypeKey = "vodafonetckimliksms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_VERGINO:
                    messageTypeKey = "verginosms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_VERGINO_UNICODE:
                    messageTypeKey = "verginounicodesms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_VERGINO_TURKCE:
                    messageTypeKey = "verginoturkcesms"; break;
                case DbJobEnums.EDbJobDetailType.MSG_MMS:
                case DbJobEnums.EDbJobDetailType.MSG_MMS_XML:
                    messageTypeKey = "mms"; break;
                // Any detail type not listed becomes plain "sms", and both MMS detail types share
                // the "mms" key.
                default:
                    messageTypeKey = "sms"; break;
            }
            MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger 2");
            DBJobMessageTemp _messageTemp = new DBJobMessageTemp(dbActiveJob.UserId, messageTypeKey);
            _messageTemp.SenderHost = dbActiveJob.UserIp;
            // An empty UtilName is replaced with "DbJobProvider" so every message records its
            // source.
            _messageTemp.UtilName = string.IsNullOrEmpty(dbActiveJob.UtilName) ? "DbJobProvider" : dbActiveJob.UtilName;
            _messageTemp.SendDate = jobDetail.SendDate;
            // A detail with no expiry (DateTime.MinValue) expires one day after its send date. For
            // example, a send at 10:00 on one day expires at 10:00 the next day.
            _messageTemp.ExpireDate = (jobDetail.ExpireDate == DateTime.MinValue) ? _messageTemp.SendDate.AddDays(1) : jobDetail.ExpireDate;
            // The priority is carried across by enum name, so the job's priority name must also
            // exist in MessagePriority; otherwise Enum.Parse throws.
            _messageTemp.Priority = (MessagePriority)Enum.Parse(typeof(MessagePriority), dbActiveJob.Priority.ToString());
            _messageTemp.FromName = jobDetail.FromName;

            MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger 3");

            // For MMS, jobDetail.Text holds XML. The SMIL part becomes the message text, and the
            // file path, Telvirix slide and subject go into headers. Adding a header key that already
            // exists would throw.
            if (messageTypeKey == "mms")
            {
                MmsTextParts mmsParts = MmsTextParts.FromXml(jobDetail.Text);
                _messageTemp.Text = mmsParts.MmsSmilText;

                string mmsFilePath = mmsParts.MmsFilePathText;
                _messageTemp.Header.Add("MmsFilePath", mmsFilePath);
                _messageTemp.Header.Add("TelvirixSlide", mmsParts.MmsTelvirixText);
                _messageTemp.Header.Add("Subject", jobDetail.Subject);
            }
            else if (settings.Operator == EGatewayOperator.TURKCELL)
            {
                // For this operator, CRLF pairs are replaced with LF. For example, "a\r\nb"
                // becomes "a\nb" where Environment.NewLine is CRLF.
                _messageTemp.Text = jobDetail.Text.Replace(Environment.NewLine, "\n");
            }
            else
            {
                _messageTemp.Text = jobDetail.Text;
            }
            MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger 4");
            // A null subject becomes an empty string, and other subjects are trimmed.
            _messageTemp.Subject = jobDetail.Subject != null ? jobDetail.Subject.Trim() : "";
            _messageTemp.IsPersonalized = jobDetail.IsPersonalized;
            // first set as waiting draft 
            _messageTemp.MessageCategory = MessageCategory.Draft;
            // The creation time is stored in UTC, while the send and expire dates come from the
            // detail unchanged.
            _messageTemp.CreateDate = DateTime.UtcNow;
            MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger 5");
            return _messageTemp;
        }

        /// <summary>
        /// Bulk copies the job's file rows into DBJobRecipientTemp. Constant columns are added for
        /// message id, status 100 and part count, along with a non-null address and a Text column.
        /// For personalized messages, the text is built per row from the row's own columns.
        /// </summary>
        private void InsertTempRecipientsFromFile(DBJobMessageTemp _messageTemp, DBJobDetail _jobDetail, int dbJobId, string[] textParts)
        {
            // Missing entries become empty strings, so an array shorter than nine still gives nine
            // values. SendSMS_Email depends on this by passing nine empty parts.
            string TextPart1 = textParts.Length >= 1 ? textParts[0] : "";
            string TextPart2 = textParts.Length >= 2 ? textParts[1] : "";
            string TextPart3 = textParts.Length >= 3 ? textParts[2] : "";
            string TextPart4 = textParts.Length >= 4 ? textParts[3] : "";
            string TextPart5 = textParts.Length >= 5 ? textParts[4] : "";
            string TextPart6 = textParts.Length >= 6 ? textParts[5] : "";
            string TextPart7 = textParts.Length >= 7 ? textParts[6] : "";
            string TextPart8 = textParts.Length >= 8 ? textParts[7] : "";
            string TextPart9 = textParts.Length >= 9 ? textParts[8] : "";

            // The part count is the position of the last non-empty part, counting back from the
            // ninth. For example, parts "a", "b", "c" followed by empties give 3, and all-empty
            // parts still give 1.
            int partCount = !string.IsNullOrEmpty(TextPart9) ? 9 : !string.IsNullOrEmpty(TextPart8) ? 8 : !string.IsNullOrEmpty(TextPart7) ? 7 : !string.IsNullOrEmpty(TextPart6)
                        ? 6 : !string.IsNullOrEmpty(TextPart5) ? 5 : !string.IsNullOrEmpty(TextPart4) ? 4 : !string.IsNullOrEmpty(TextPart3) ? 3 : !string.IsNullOrEmpty(TextPart2)
                        ? 2 : 1;

            // Rows are numbered from 1 in PackId, and a permission link is computed from the
            // mobile column for each row.
            DataTable dt = ExcelDataProvider.GetAllDataWithIdentityKeyAndPermDbLink(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName, "PackId", 1, 1, _messageTemp.UserId, _jobDetail.RecipientFromFileMap.MobilePhoneMapValue);
            int _totalCount = dt.Rows.Count;

            using (SqlBulkCopy sbc = new SqlBulkCopy(MainSystem.Context.Databases.System.ConnectionString))
            {
                sbc.DestinationTableName = "dbo.DBJobRecipientTemp";
                sbc.NotifyAfter = 5000;
                sbc.SqlRowsCopied += new SqlRowsCopiedEventHandler((object sender, SqlRowsCopiedEventArgs e) =>
                {
                    BulkImportRecipientsFromFile_SqlRowsCopied(sender, e, _totalCount, dbJobId);
                });

                DataColumn dcMessageId = new DataColumn("MessageId");
                dcMessageId.DataType = typeof(int);
                dt.Columns.Add(dcMessageId);
                dt.Columns["MessageId"].Expression = _messageTemp.MessageId.ToString();

                DataColumn dcStatusId = new DataColumn("StatusId");
                dcStatusId.DataType = typeof(int);
                dt.Columns.Add(dcStatusId);
                // The status is written as the string literal '100', which the int column converts
                // to 100.
                dt.Columns["StatusId"].Expression = "'100'";

                DataColumn dcPartCount = new DataColumn("PartCount");
                dcPartCount.DataType = typeof(int);
                dt.Columns.Add(dcPartCount);
                dt.Columns["PartCount"].Expression = partCount.ToString();

                //NULL degeri olmasın diye eklendi
                DataColumn dcAddress = new DataColumn("MobileAddress");
                dcAddress.DataType = typeof(string);
                dt.Columns.Add(dcAddress);
                // A null mobile cell becomes "0", so every row has an address; the "0" entries are
                // still written.
                dt.Columns["MobileAddress"].Expression = "ISNULL([" + _jobDetail.RecipientFromFileMap.MobilePhoneMapValue + "], '0')";

                // The template becomes a string-concatenation expression. "Hi {Name}, it's"
                // becomes "'Hi {Name}, it''s'" once quotes are doubled and the whole is wrapped,
                // and then "'Hi '+Name+', it''s'". Each row's Text then contains that row's Name
                // value. A brace inside the text that is not a column name breaks the expression.
                if (_messageTemp.IsPersonalized)
                {
                    string expression = _messageTemp.Text.Replace("'", "''");
                    expression = "'" + expression + "'";
                    expression = expression.Replace("{", "'+");
                    expression = expression.Replace("}", "+'");

                    DataColumn dcText = new DataColumn("Text");
                    dcText.DataType = typeof(string);
                    dt.Columns.Add(dcText);
                    dt.Columns["Text"].Expression = expression;
                }
                else
                {
                    DataColumn dcText = new DataColumn("Text");
                    dcText.DataType = typeof(string);
                    dt.Columns.Add(dcText);
                    // Non-personalized rows all share one literal text, or an empty text for MMS.
                    // Single quotes are doubled so the literal parses.
                    dt.Columns["Text"].Expression = (_messageTemp.MessageType.Key.ToLower().Equals("mms")) ? "" : "'" + _messageTemp.Text.Replace("'", "''") + "'";

                    DataColumn dcTextPart1 = new DataColumn("TextPart1");
                    dcTextPart1.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart1);
                    // Each text part is a quoted constant with quotes doubled. For example, "it's"
                    // becomes "'it''s'".
                    dt.Columns["TextPart1"].Expression = "'" + TextPart1.Replace("'", "''") + "'";

                    DataColumn dcTextPart2 = new DataColumn("TextPart2");
                    dcTextPart2.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart2);
                    dt.Columns["TextPart2"].Expression = "'" + TextPart2.Replace("'", "''") + "'";

                    DataColumn dcTextPart3 = new DataColumn("TextPart3");
                    dcTextPart3.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart3);
                    dt.Columns["TextPart3"].Expression = "'" + TextPart3.Replace("'", "''") + "'";

                    DataColumn dcTextPart4 = new DataColumn("TextPart4");
                    dcTextPart4.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart4);
                    dt.Columns["TextPart4"].Expression = "'" + TextPart4.Replace("'", "''") + "'";

                    DataColumn dcTextPart5 = new DataColumn("TextPart5");
                    dcTextPart5.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart5);
                    dt.Columns["TextPart5"].Expression = "'" + TextPart5.Replace("'", "''") + "'";

                    DataColumn dcTextPart6 = new DataColumn("TextPart6");
                    dcTextPart6.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart6);
                    dt.Columns["TextPart6"].Expression = "'" + TextPart6.Replace("'", "''") + "'";

                    DataColumn dcTextPart7 = new DataColumn("TextPart7");
                    dcTextPart7.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart7);
                    dt.Columns["TextPart7"].Expression = "'" + TextPart7.Replace("'", "''") + "'";

                    DataColumn dcTextPart8 = new DataColumn("TextPart8");
                    dcTextPart8.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart8);
                    dt.Columns["TextPart8"].Expression = "'" + TextPart8.Replace("'", "''") + "'";

                    DataColumn dcTextPart9 = new DataColumn("TextPart9");
                    dcTextPart9.DataType = typeof(string);
                    dt.Columns.Add(dcTextPart9);
                    dt.Columns["TextPart9"].Expression = "'" + TextPart9.Replace("'", "''") + "'";

                    // The nine part columns are mapped only in the non-personalized branch;
                    // personalized rows leave them unset.
                    sbc.ColumnMappings.Add("TextPart1", "TextPart1");
                    sbc.ColumnMappings.Add("TextPart2", "TextPart2");
                    sbc.ColumnMappings.Add("TextPart3", "TextPart3");
                    sbc.ColumnMappings.Add("TextPart4", "TextPart4");
                    sbc.ColumnMappings.Add("TextPart5", "TextPart5");
                    sbc.ColumnMappings.Add("TextPart6", "TextPart6");
                    sbc.ColumnMappings.Add("TextPart7", "TextPart7");
                    sbc.ColumnMappings.Add("TextPart8", "TextPart8");
                    sbc.ColumnMappings.Add("TextPart9", "TextPart9");
                }

                sbc.BatchSize = 5000;
                sbc.ColumnMappings.Add("MessageId", "MessageId");
                sbc.ColumnMappings.Add("Text", "Text");
                sbc.ColumnMappings.Add("StatusId", "StatusId");
                // PackId numbers the rows in file order from 1.
                sbc.ColumnMappings.Add("PackId", "PackId");
                sbc.ColumnMappings.Add("PartCount", "PartCount");
                sbc.ColumnMappings.Add("MobileAddress", "Address");
                string expr = dt.Rows[0]["Text"].ToString();

                sbc.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Copies customized recipients from the detail into the same temp table. Their address and
        /// text come from each item, and every row gets part count 1 and status 100.
        /// </summary>
        private void InsertTempRecipientsFromCustomizedXml(DBJobMessageTemp _messageTemp, DBJobDetail _jobDetail, int dbJobId)
        {
            DataTable dt = GetCustomizedXmlDataWithIdentityKeyAndPermDbLink(_jobDetail.RecipientFromInputCustomized, "PackId", 1, 1, _messageTemp.UserId);
            int _totalCount = dt.Rows.Count;

            using (SqlBulkCopy sbc = new SqlBulkCopy(MainSystem.Context.Databases.System.ConnectionString))
            {
                sbc.DestinationTableName = "dbo.DBJobRecipientTemp";
                sbc.NotifyAfter = 5000;
                sbc.SqlRowsCopied += new SqlRowsCopiedEventHandler((object sender, SqlRowsCopiedEventArgs e) =>
                {
                    BulkImportRecipientsFromFile_SqlRowsCopied(sender, e, _totalCount, dbJobId);
                });

                DataColumn dcMessageId = new DataColumn("MessageId");
                dcMessageId.DataType = typeof(int);
                dt.Columns.Add(dcMessageId);
                dt.Columns["MessageId"].Expression = _messageTemp.MessageId.ToString();

                DataColumn dcStatusId = new DataColumn("StatusId");
                dcStatusId.DataType = typeof(int);
                dt.Columns.Add(dcStatusId);
                dt.Columns["StatusId"].Expression = "'100'";

                DataColumn dcPartCount = new DataColumn("PartCount");
                dcPartCount.DataType = typeof(int);
                dt.Columns.Add(dcPartCount);
                dt.Columns["PartCount"].Expression = "1";

                DataColumn dcAddress = new DataColumn("MobileAddress");
                dcAddress.DataType = typeof(string);
                dt.Columns.Add(dcAddress);
                // Missing numbers become "0" and missing texts become an empty string, so no
                // mapped column receives null.
                dt.Columns["MobileAddress"].Expression = "ISNULL([MobileNumber], '0')";

                DataColumn dcText = new DataColumn("Text");
                dcText.DataType = typeof(string);
                dt.Columns.Add(dcText);
                dt.Columns["Text"].Expression = "ISNULL([MessageText], '')";

                sbc.BatchSize = 5000;
                sbc.ColumnMappings.Add("MessageId", "MessageId");
                sbc.ColumnMappings.Add("Text", "Text");
                sbc.ColumnMappings.Add("StatusId", "StatusId");
                sbc.ColumnMappings.Add("PackId", "PackId");
                sbc.ColumnMappings.Add("PartCount", "PartCount");
                sbc.ColumnMappings.Add("MobileAddress", "Address");

                sbc.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Builds an in-memory table from customized recipients, with a number, a text, a
        /// permission link and an auto-increment identity column. The identity column uses the
        /// given name, seed and step.
        /// </summary>
        static public DataTable GetCustomizedXmlDataWithIdentityKeyAndPermDbLink(CustomizedRecipientCollection recipientColl, string identityColName, int IdentitySeed, int IdentityStep, int userId)
        {
            DataTable dataTable = new DataTable();

            DataColumn dcMobileNumber = new DataColumn("MobileNumber");
            dcMobileNumber.DataType = typeof(string);
            dataTable.Columns.Add(dcMobileNumber);

            DataColumn dcMessageText = new DataColumn("MessageText");
            dcMessageText.DataType = typeof(string);
            dataTable.Columns.Add(dcMessageText);

            DataColumn dcDemoDbLink = new DataColumn("PermDbLink");
            dcDemoDbLink.DataType = typeof(string);
            dataTable.Columns.Add(dcDemoDbLink);

            DataColumn identityColumn = new DataColumn(identityColName);
            identityColumn.AutoIncrement = true;
            identityColumn.AutoIncrementSeed = IdentitySeed;
            identityColumn.AutoIncrementStep = IdentityStep;
            identityColumn.DataType = typeof(int);
            dataTable.Columns.Add(identityColumn);


            // Every row's link starts with the configured permission web address, followed by a
            // slash, the compressed user id and a dash.
            string RecipientPermDbWebAddress = MainSystem.Context.Variables.PermissionDbWebAddress;
            Regex rgx = new Regex(@"[^\d]");
            foreach (CustomizedRecipient.CustomizedRecipient recipient in recipientColl)
            {
                DataRow dataRow = dataTable.NewRow();

                // All non-digits are removed before the number is stored. For example, "+90 500
                // 111 22 33" is stored as "905001112233".
                string address = rgx.Replace(recipient.Address, "");
                dataRow["MobileNumber"] = address;
                if (address.Length >= 10)
                {
                    // For the link, only the last ten digits are kept. For example, "905001112233"
                    // becomes "5001112233".
                    address = address.Substring(address.Length - 10);
                }
                Int64 number = 0;
                if (address.Length == 10 && Int64.TryParse(address, out number))
                {
                    // A ten-digit number is compressed as an Int64. Shorter numbers are put into
                    // the link as raw digits.
                    dataRow["PermDbLink"] = RecipientPermDbWebAddress + "/" + CryptographyUtils.CompressInt(userId) + "-" + CryptographyUtils.CompressInt(number);
                }
                else
                {
                    dataRow["PermDbLink"] = RecipientPermDbWebAddress + "/" + CryptographyUtils.CompressInt(userId) + "-" + address;
                }

                // The recipient's own content becomes the row text, so each row can have a
                // different message.
                dataRow["MessageText"] = recipient.Content;
                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }

        /// <summary>
        /// Estimates how many message parts a send needs. The count of input entries and the active
        /// recipient counts of each list are added together and multiplied by the number of parts
        /// in the text. For example, 3 inputs plus a list of 100 active recipients, with a 2-part
        /// text, gives 206.
        /// </summary>
        private int CalculateTotalRecipientAmount(Message message, DBJobDetail _jobDetail)
        {
            int summaryInput = 0;
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromInput))
            {
                // The input is split on commas and semicolons without removing empty entries. For
                // example, "a,b," counts as 3.
                summaryInput = summaryInput + (_jobDetail.RecipientFromInput.Split(',', ';').Length);
            }

            if (_jobDetail.RecipientFromList.Count > 0)
            {
                foreach (int addressListId in _jobDetail.RecipientFromList)
                {
                    AddressList list = new AddressList();
                    list.Read(addressListId);
                    summaryInput = summaryInput + list.ActiveRecipientCount;
                }
            }

            // The part count comes from the message type's own splitting of the text, so it
            // depends on the type's encoding and length rules.
            int textPartCount = message.MessageType.GetMessageParts(message.Text).Length;
            int TotalRecipientAmount = summaryInput * textPartCount;
            return TotalRecipientAmount;
        }

        /// <summary>
        /// Returns true when any character is above code 255. For example, 'ş' (351) gives true,
        /// while 'é' (233) does not.
        /// </summary>
        public bool ContainsUnicodeCharacter(string input)
        {
            return input.ToCharArray().Any(c => c > 255);
        }

        /// <summary>
        /// Runs a TCKN lookup job. It creates a query record, sets status 20001, fills query items
        /// from the file, lists, chosen recipients and input text, processes every item
        /// synchronously, and then marks the job completed.
        /// </summary>
        public void TcknInquiry(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            User user = MainSystem.Context.Users.GetUser(dbActiveJob.UserId);

            // The query record is created before any items are inserted, because every item is
            // keyed by its QueryId.
            TcellSmartTcknQuery query = CreateTcknQuery(dbActiveJob, ETcellSmartTcknServiceType.SearchMsisdn);
            // TcellSmartTcknQueryItem class'ı için gerekli veriler hazırlanıyor
            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "20001");
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromFilePath))
            {
                InsertTcknQueryItemsFromFile(query, _jobDetail);
            }
            if (_jobDetail.RecipientFromList != null && _jobDetail.RecipientFromList.Count > 0)
            {
                foreach (int addressListId in _jobDetail.RecipientFromList)
                {
                    TcellSmartTcknQueryItem.BulkInsertTcknQueryItemFromAddressList(query.QueryId, addressListId, dbActiveJob.UserId);
                }
            }
            if (_jobDetail.RecipientFromListRecipient != null && _jobDetail.RecipientFromListRecipient.Count > 0)
            {
                TcellSmartTcknQueryItem.BulkInsertTcknQueryItemFromRecipientIdString(query.QueryId, _jobDetail.RecipientFromListRecipientStr);
            }
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromInput))
            {
                _jobDetail.RecipientFromInput = DBJobRecipientTemp.GetFormattedRecipientInput(_jobDetail.RecipientFromInput);
                TcellSmartTcknQueryItem.BulkInsertTcknQueryItemFromInputString(query.QueryId, _jobDetail.RecipientFromInput);
            }
            // sms servisinden farklı olarak işlemler asenkron başlatılmıyor, bunun için zaman kısıtlaması var
            DoTcknQuery(user, query, dbActiveJob);
            // The job is marked completed after DoTcknQuery returns. For an unsupported operator,
            // the query itself is saved as CompletedWithError, but the job is still marked
            // completed.
            dbActiveJob.UpdateJobCompletedStatus();
        }

        /// <summary>
        /// Processes each query item one by one through the operator matching the user's settings.
        /// After every item it saves the item, the job progress and the running success and failure
        /// counts. At the end the query becomes Completed, or CompletedWithError when the operator
        /// has no handler.
        /// </summary>
        private void DoTcknQuery(User _user, TcellSmartTcknQuery query, DBJob dbActiveJob)
        {
            List<TcellSmartTcknQueryItem> items = TcellSmartTcknQueryItem.GetListByQueryId(query.QueryId);

            // The total is set from the items actually inserted, so duplicates or rejected rows
            // from the bulk inserts count as the database stored them.
            query.TotalCount = items.Count;
            query.QueryCategory = ETcellSmartTcknQueryCategory.Query;
            query.Update();
            UserSettings settings = _user.Settings;
            UserSettingsTcell settingsTcell = _user.SettingsTcell;

            if (settings.Operator == EGatewayOperator.TURKCELL)
            {
                // One session is opened and reused for every item in this query.
                string sessionId = SmartCapabilitiesHelper.GetNewSessionId(settingsTcell.SmartCapabilities_UserId, settingsTcell.SmartCapabilities_Password, settingsTcell.SmartCapabilities_VariantId);
                int _count = 0;
                foreach (TcellSmartTcknQueryItem item in items)
                {
                    SmartCapabilitiesHelper.GetMsisdnListForTCKN(item, sessionId);
                    item.Update();
                    _count++;
                    // The progress code "20002_" plus done and total, such as "20002_3/10", is
                    // written after each item. GetJobDescription shows it as "20002 3/10".
                    dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "20002_" + _count.ToString() + "/" + items.Count.ToString());
                    // An ErrorCode of 0 counts as success and any other value as failure. The
                    // counts are saved with every item, so an interrupted run keeps partial
                    // totals.
                    query.SuccessCount += item.ErrorCode == 0 ? 1 : 0;
                    query.FailCount += item.ErrorCode != 0 ? 1 : 0;
                    query.Update();
                }
                query.QueryCategory = ETcellSmartTcknQueryCategory.Completed;
            }
            else if (settings.Operator == EGatewayOperator.TURKTELEKOM)
            {
                int _count = 0;
                foreach (TcellSmartTcknQueryItem item in items)
                {
                    // The second operator branch needs no session. It passes only the user's
                    // configured username to the helper for each item.
                    SmartCapabilitiesHelper.GetMsisdnListForTCKN_Telekom(item, settingsTcell.SmartCapabilities_Telvirix_Username);
                    item.Update();
                    _count++;
                    dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "20002_" + _count.ToString() + "/" + items.Count.ToString());
                    query.SuccessCount += item.ErrorCode == 0 ? 1 : 0;
                    query.FailCount += item.ErrorCode != 0 ? 1 : 0;
                    query.Update();
                }
                query.QueryCategory = ETcellSmartTcknQueryCategory.Completed;
            }
            else
            {
                // For any other operator no item is processed, and the query is saved with the
                // error category.
                query.QueryCategory = ETcellSmartTcknQueryCategory.CompletedWithError;
            }

            query.Update();
        }

        /// <summary>
        /// Creates and saves a query record in the Wait category with zero counts. Its saved
        /// QueryId is then used by the item inserts.
        /// </summary>
        private TcellSmartTcknQuery CreateTcknQuery(DBJob dbActiveJob, ETcellSmartTcknServiceType serviceType)
        {
            TcellSmartTcknQuery query = new TcellSmartTcknQuery();
            query.UserId = dbActiveJob.UserId;
            query.ServiceType = serviceType;
            query.QueryDate = System.DateTime.Now;
            query.QueryCategory = ETcellSmartTcknQueryCategory.Wait;
            query.SuccessCount = 0; query.FailCount = 0; query.TotalCount = 0;
            query.Create();
            return query;
        }

        /// <summary>
        /// Bulk copies the file's TCKN column into query items under this query's id. Only the
        /// query id and TCKN are mapped, so other file columns are not sent.
        /// </summary>
        private void InsertTcknQueryItemsFromFile(TcellSmartTcknQuery _query, DBJobDetail _jobDetail)
        {
            DataTable dt = ExcelDataProvider.GetAllData(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName);
            int _totalCount = dt.Rows.Count;

            using (SqlBulkCopy sbc = new SqlBulkCopy(MainSystem.Context.Databases.System.ConnectionString))
            {
                sbc.DestinationTableName = "dbo.TcellSmartTcknQueryItem";
                sbc.NotifyAfter = 5000;

                DataColumn dcqueryId = new DataColumn("QueryId");
                dcqueryId.DataType = typeof(int);
                dt.Columns.Add(dcqueryId);
                dt.Columns["QueryId"].Expression = _query.QueryId.ToString();

                sbc.BatchSize = 5000;
                sbc.ColumnMappings.Add("QueryId", "QueryId");
                // The TCKN source column comes from the file map. If the map has no TCKN column,
                // the mapping does not match a table column.
                sbc.ColumnMappings.Add(_jobDetail.RecipientFromFileMap.TcKimlikMapValue, "TCKN");

                sbc.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Runs a TCKN confirmation job with the same flow as TcknInquiry, but items are inserted
        /// by the confirm procedures. Free-text input is not used as a source.
        /// </summary>
        public void TcknConfirm(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            User user = MainSystem.Context.Users.GetUser(dbActiveJob.UserId);

            TcellSmartTcknQuery query = CreateTcknQuery(dbActiveJob, ETcellSmartTcknServiceType.ConfirmMsisdn);
            // TcellSmartTcknQueryItem class'ı için gerekli veriler hazırlanıyor
            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "20001");
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromFilePath))
            {
                InsertTcknConfirmItemsFromFile(query, _jobDetail);
            }
            if (_jobDetail.RecipientFromList != null && _jobDetail.RecipientFromList.Count > 0)
            {
                foreach (int addressListId in _jobDetail.RecipientFromList)
                {
                    TcellSmartTcknQueryItem.BulkInsertTcknConfirmItemFromAddressList(query.QueryId, addressListId, dbActiveJob.UserId);
                }
            }
            if (_jobDetail.RecipientFromListRecipient != null && _jobDetail.RecipientFromListRecipient.Count > 0)
            {
                TcellSmartTcknQueryItem.BulkInsertTcknConfirmItemFromRecipientIdString(query.QueryId, _jobDetail.RecipientFromListRecipientStr);
            }

            // sms servisinden farklı olarak işlemler asenkron başlatılmıyor, bunun için zaman kısıtlaması var
            DoTcknConfirm(user, query, dbActiveJob);
            dbActiveJob.UpdateJobCompletedStatus();
        }

        /// <summary>
        /// Uses the same per-item loop, progress codes and count rules as DoTcknQuery, but calls
        /// the confirm methods of the helper.
        /// </summary>
        private void DoTcknConfirm(User _user, TcellSmartTcknQuery query, DBJob dbActiveJob)
        {
            List<TcellSmartTcknQueryItem> items = TcellSmartTcknQueryItem.GetListByQueryId(query.QueryId);

            query.TotalCount = items.Count;
            query.QueryCategory = ETcellSmartTcknQueryCategory.Query;
            query.Update();

            UserSettings settings = _user.Settings;
            UserSettingsTcell settingsTcell = _user.SettingsTcell;
            if (settings.Operator == EGatewayOperator.TURKCELL)
            {
                string sessionId = SmartCapabilitiesHelper.GetNewSessionId(settingsTcell.SmartCapabilities_UserId, settingsTcell.SmartCapabilities_Password, settingsTcell.SmartCapabilities_VariantId);
                int _count = 0;
                foreach (TcellSmartTcknQueryItem item in items)
                {
                    SmartCapabilitiesHelper.ConfirmMsisdnTckn(item, sessionId);
                    item.Update();
                    _count++;
                    dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "20002_" + _count.ToString() + "/" + items.Count.ToString());
                    query.SuccessCount += item.ErrorCode == 0 ? 1 : 0;
                    query.FailCount += item.ErrorCode != 0 ? 1 : 0;
                    query.Update();
                }
                query.QueryCategory = ETcellSmartTcknQueryCategory.Completed;
            }
            else if (settings.Operator == EGatewayOperator.TURKTELEKOM)
            {
                int _count = 0;
                foreach (TcellSmartTcknQueryItem item in items)
                {
                    SmartCapabilitiesHelper.ConfirmMsisdnTckn_Telekom(item, settingsTcell.SmartCapabilities_Telvirix_Username);
                    item.Update();
                    _count++;
                    dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "20002_" + _count.ToString() + "/" + items.Count.ToString());
                    query.SuccessCount += item.ErrorCode == 0 ? 1 : 0;
                    query.FailCount += item.ErrorCode != 0 ? 1 : 0;
                    query.Update();
                }
                query.QueryCategory = ETcellSmartTcknQueryCategory.Completed;
            }
            else
            {
                query.QueryCategory = ETcellSmartTcknQueryCategory.CompletedWithError;
            }

            query.Update();
        }

        /// <summary>
        /// Like the inquiry import, but both the TCKN and the mobile column are mapped, because a
        /// confirmation checks a number against an identity number.
        /// </summary>
        private void InsertTcknConfirmItemsFromFile(TcellSmartTcknQuery _query, DBJobDetail _jobDetail)
        {
            DataTable dt = ExcelDataProvider.GetAllData(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName);
            int _totalCount = dt.Rows.Count;

            using (SqlBulkCopy sbc = new SqlBulkCopy(MainSystem.Context.Databases.System.ConnectionString))
            {
                sbc.DestinationTableName = "dbo.TcellSmartTcknQueryItem";
                sbc.NotifyAfter = 5000;

                DataColumn dcqueryId = new DataColumn("QueryId");
                dcqueryId.DataType = typeof(int);
                dt.Columns.Add(dcqueryId);
                dt.Columns["QueryId"].Expression = _query.QueryId.ToString();

                sbc.BatchSize = 5000;
                sbc.ColumnMappings.Add("QueryId", "QueryId");
                sbc.ColumnMappings.Add(_jobDetail.RecipientFromFileMap.TcKimlikMapValue, "TCKN");
                // The mobile column is copied as the raw file value, without the normalization
                // used elsewhere.
                sbc.ColumnMappings.Add(_jobDetail.RecipientFromFileMap.MobilePhoneMapValue, "MSISDN");

                sbc.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Bulk copies caller-built rows into the large-recipient table that SendSMS later reads.
        /// The table must contain columns named JobId, UserId, Address, FriendlyName and Text.
        /// </summary>
        public void BulkInsertLargeRecipients(int jobId, DataTable dtRecipients)
        {
            Log.InfoFormat("DbJobCommander BulkInsertLargeRecipients started. JobId : {0}"
                , jobId
                );

            using (SqlBulkCopy sbc = new SqlBulkCopy(MainSystem.Context.Databases.System.ConnectionString))
            {
                sbc.NotifyAfter = 5000;
                sbc.DestinationTableName = "dbo.DBJobLargeRecipient";
                sbc.BatchSize = 5000;
                sbc.ColumnMappings.Add("JobId", "JobId");
                sbc.ColumnMappings.Add("UserId", "UserId");
                sbc.ColumnMappings.Add("Address", "Address");
                sbc.ColumnMappings.Add("FriendlyName", "FriendlyName");
                sbc.ColumnMappings.Add("Text", "Text");
                sbc.WriteToServer(dtRecipients);
            }

            Log.InfoFormat("DbJobCommander BulkInsertLargeRecipients ended. JobId : {0}"
                , jobId
                );
        }

        /// <summary>
        /// Returns the user's jobs that are waiting for approval, as the procedure defines them.
        /// </summary>
        public DataTable DBJob_GetWaitToApproveList(int userId)
        {
            return MainSystem.Context.Databases.System.ExecuteDataTable("DBJob_GetWaitToApproveList", CommandType.StoredProcedure,
                new SqlParameter("@UserId", userId));
        }

        public void DeleteAddressList(DBJob dbActiveJob)
        {
        }

        /// <summary>
        /// The email counterpart of SendSMS. The detail read, the retry loop, the temp message and
        /// the publish order are the same. The text parts are always empty, the email-specific
        /// insert and settings procedures are used, and the draft is published through the email
        /// gateway path.
        /// </summary>
        public void SendSMS_Email(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);

            int loopCount = 0;
            while (_jobDetail.ExpireDate < DateTime.Now && loopCount < 19)
            {
                try
                {
                    MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger FailedGetJob dbActiveJob.JobId: " + dbActiveJob.JobId.ToString()
                    + " dbActiveJob.UserId: " + dbActiveJob.UserId.ToString()
                    + " _jobDetail.JobDetailType: (" + _jobDetail.JobDetailType.ToString()
                    + " _jobDetail.FromName:" + _jobDetail.FromName
                    + " _jobDetail.ExpireDate:" + _jobDetail.ExpireDate.ToString());
                }
                catch (Exception)
                {
                }

                _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
                loopCount++;
            }

            UserSettings settings = MainSystem.Context.Users.GetUser(dbActiveJob.UserId).Settings;

            MainSystem.Context.LogSystemInfo("GetMessageTempFromJob Exception Loger dbActiveJob.JobId: " + dbActiveJob.JobId.ToString()
                       + " dbActiveJob.UserId: " + dbActiveJob.UserId.ToString()
                       + " dbActiveJob.UserIp:" + dbActiveJob.UserIp
                       + " dbActiveJob.UtilName :" + dbActiveJob.UtilName
                       + " dbActiveJob.Priority:" + dbActiveJob.Priority.ToString()
                       + " _jobDetail.ExpireDate:" + _jobDetail.ExpireDate.ToString()
                       + " _jobDetail.FromName:" + _jobDetail.FromName
                       + " _jobDetail.JobDetailType:" + _jobDetail.JobDetailType.ToString()
                       + " _jobDetail.SendDate: " + _jobDetail.SendDate.ToString()
                       + " _jobDetail.Subject: " + _jobDetail.Subject
                       + " _jobDetail.Text: " + _jobDetail.Text
                       + " _jobDetail.IsPersonalized:" + _jobDetail.IsPersonalized.ToString()
                       + " _settings.Operator:" + settings.Operator.ToString()
                       );

            DBJobMessageTemp _messageTemp = GetMessageTempFromJob(dbActiveJob, _jobDetail, settings);
            _messageTemp.Create();

            // Nine empty parts make the file insert compute a part count of 1 and write empty part
            // columns.
            string[] textParts = new string[] { "", "", "", "", "", "", "", "", "" };

            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10001");

            string messageTextWhenMms = string.Empty;
            messageTextWhenMms = _messageTemp.MessageType.Key.ToLower().Equals("mms") ? "" : _messageTemp.Text;


            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromFilePath))
            {
                MainSystem.Context.LogSystemInfo("DBJobProvider InsertTempRecipientsFromFile JobId:" + dbActiveJob.JobId.ToString());
                InsertTempRecipientsFromFile(_messageTemp, _jobDetail, dbActiveJob.JobId, textParts);

                if (_jobDetail.IsPersonalized)
                {
                    DBJobRecipientTemp.SplitCustomizedText(_messageTemp.MessageId);
                }
            }
            if (_jobDetail.RecipientFromList != null && _jobDetail.RecipientFromList.Count > 0)
            {
                // The email variant selects recipients by their list entries for email; the
                // id-string and large-recipient inserts below use the same procedures as SMS.
                DBJobRecipientTemp.BulkInsertFromAddressList_ForEmail(dbActiveJob.JobId, _messageTemp.MessageId, _jobDetail.RecipientFromListStr, _messageTemp.IsPersonalized, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);
            }

            if (_jobDetail.RecipientFromListRecipient != null && _jobDetail.RecipientFromListRecipient.Count > 0)
            {
                DBJobRecipientTemp.BulkInsertFromRecipientIdString(_messageTemp.MessageId, _jobDetail.RecipientFromListRecipientStr, _messageTemp.IsPersonalized, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);
            }
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromInput))
            {
                _jobDetail.RecipientFromInput = DBJobRecipientTemp.GetFormattedRecipientInput(_jobDetail.RecipientFromInput);
                DBJobRecipientTemp.BulkInsertFromInputString_ForEmail(_messageTemp.MessageId, _jobDetail.RecipientFromInput, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);
            }
            if (_jobDetail.RecipientFromInputCustomized != null)
            {
                InsertTempRecipientsFromCustomizedXml(_messageTemp, _jobDetail, dbActiveJob.JobId);
                DBJobRecipientTemp.SplitCustomizedText(_messageTemp.MessageId);
            }

            if (_jobDetail.RecipientType == DbJobEnums.EDbJobDetailRecipientType.LargeRecipient)
            {
                DBJobRecipientTemp.BulkInsertFromLargeRecipient(_messageTemp.MessageId, dbActiveJob.JobId, dbActiveJob.UserId
                    , _messageTemp.IsPersonalized, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);
            }

            DBJobMessageTemp.UpdateRecipientSettings_ForEmail(dbActiveJob.JobId, _messageTemp.UserId, _messageTemp.MessageId, _messageTemp.MessageType.Key
                , _messageTemp.MessageType.Id, _messageTemp.Priority
                , _jobDetail.PermissionStatus, _jobDetail.KVKKPermissionStatus, _jobDetail.DiscardBulkAnnoySettings, _jobDetail.BulkAnnoyPeriod);

            _messageTemp.Read();
            // The gateway message is built by the email procedure and published with
            // PublishDraftMessageUserEmail, then the temp data is deleted.
            int RelatedMessageId = DBJobMessageTemp.CreateGatewayMessageEmail(_messageTemp.MessageId, dbActiveJob.JobId);
            _jobDetail.UpdateRelatedMessageId(_jobDetail.JobId, RelatedMessageId);
            MainSystem.Context.Gateway.Messages.PublishDraftMessageUserEmail(RelatedMessageId, dbActiveJob);
            _messageTemp.Delete(_jobDetail.JobId, _messageTemp.MessageId);
        }

        /// <summary>
        /// Sets the KVKK permission status, with source and description, on the job's lists and
        /// chosen recipients. The progress code is 10005 while it runs, and the job is marked
        /// completed at the end.
        /// </summary>
        public void ActivateAddressListKVKKPermissionStatus(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            User user = MainSystem.Context.Users.GetUser(dbActiveJob.UserId);

            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10005");
            // The detail's Subject holds the source enum name. Empty means NONE, and an unknown
            // name makes Enum.Parse throw before anything is changed.
            EKVKKPermissionSource eKVKKPermissionSource = string.IsNullOrEmpty(_jobDetail.Subject) ? EKVKKPermissionSource.NONE : (EKVKKPermissionSource)Enum.Parse(typeof(EKVKKPermissionSource), _jobDetail.Subject);
            if (_jobDetail.RecipientFromList != null && _jobDetail.RecipientFromList.Count > 0)
            {
                // Whole lists are updated under the job id, which the history procedure receives
                // along with the list id string.
                AddressListKVKKPermissionActivationHistory.ActivateAddressList(dbActiveJob.JobId, _jobDetail.RecipientFromListStr, dbActiveJob.UserId, _jobDetail.KVKKPermissionStatus, eKVKKPermissionSource, _jobDetail.Text);
            }
            if (_jobDetail.RecipientFromListRecipient != null && _jobDetail.RecipientFromListRecipient.Count > 0)
            {
                AddressListKVKKPermissionActivationHistory.ActivateAddressListRecipient(user.UserId, _jobDetail.RecipientFromListRecipientStr, _jobDetail.KVKKPermissionStatus, eKVKKPermissionSource, _jobDetail.Text);
            }

            dbActiveJob.UpdateJobCompletedStatus();
        }

        /// <summary>
        /// Sends a KVKK opt-in message to the input recipients only. Otherwise it uses the SMS flow
        /// of temp message, recipient settings, gateway draft, publish and delete.
        /// </summary>
        public void SendKVKKOptInMessage(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            UserSettings settings = MainSystem.Context.Users.GetUser(dbActiveJob.UserId).Settings;

            DBJobMessageTemp _messageTemp = GetMessageTempFromJob(dbActiveJob, _jobDetail, settings);
            _messageTemp.Create();

            string[] textParts = DBJobMessageTemp.GetMessageTextParts(_messageTemp);

            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10001");

            string messageTextWhenMms = string.Empty;
            messageTextWhenMms = _messageTemp.MessageType.Key.ToLower().Equals("mms") ? "" : _messageTemp.Text;

            // The input is reformatted without a prior empty check, so this job type relies on
            // RecipientFromInput being filled.
            _jobDetail.RecipientFromInput = DBJobRecipientTemp.GetFormattedRecipientInput(_jobDetail.RecipientFromInput);
            DBJobRecipientTemp.BulkInsertFromInputString(_messageTemp.MessageId, _jobDetail.RecipientFromInput, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);

            DBJobMessageTemp.UpdateRecipientSettings(dbActiveJob.JobId, _messageTemp.UserId, _messageTemp.MessageId, _messageTemp.MessageType.Key
                , _messageTemp.MessageType.Id, _messageTemp.Priority
                , _jobDetail.PermissionStatus, _jobDetail.KVKKPermissionStatus, _jobDetail.DiscardBulkAnnoySettings, _jobDetail.BulkAnnoyPeriod);

            _messageTemp.Read();
            int RelatedMessageId = DBJobMessageTemp.CreateGatewayMessage(_messageTemp.MessageId, dbActiveJob.JobId);
            _jobDetail.UpdateRelatedMessageId(_jobDetail.JobId, RelatedMessageId);
            MainSystem.Context.Gateway.Messages.PublishDraftMessageUser(RelatedMessageId, dbActiveJob);
            _messageTemp.Delete(_jobDetail.JobId, _messageTemp.MessageId);
        }

        /// <summary>
        /// Sends a job-completion notice email to the user's admin and staff addresses, each only
        /// if that alert is on and the address is not blank. If neither applies, no message is
        /// built.
        /// </summary>
        public void SendUserMessageSendInfoMail(DBJob dbActiveJob, bool isSuccess)
        {
            User user = MainSystem.Context.Users.GetUser(dbActiveJob.UserId);
            UserSettingsAlert alertSettings = user.SettingsAlert;
            UserSettingsContact userContact = user.SettingsContact;
            string toAdminEmail = userContact.AdminEmail;
            string toStuffEmail = userContact.StuffEmail;
            if ((alertSettings.MessageSendAdmin && !string.IsNullOrEmpty(toAdminEmail.Trim())) || (alertSettings.MessageSendStuff && !string.IsNullOrEmpty(toStuffEmail.Trim())))
            {
                string templatePath = GetJobCompleteInfoMailTemplatePath(dbActiveJob, isSuccess);
                // A message id, or list names, is added only for a successful job. Failure notices
                // get no MessageId header.
                string messageId = isSuccess ? GetJobCompleteInfoMailMessageId(dbActiveJob) : "";

                // The mail is sent as the system admin user, flagged as automated and priceless,
                // so the user is not charged for it.
                Message mailMessage = new Message(MainSystem.Context.Authorize.SystemAdminUser, "email");
                mailMessage.IsPriceless = true;
                mailMessage.IsAutomated = true;
                mailMessage.MessageCategory = MessageCategory.Active;
                mailMessage.Priority = MessagePriority.Normal;
                mailMessage.Header["ResellerId"] = user.ResellerId.ToString();
                mailMessage.Header["UserName"] = user.UserName;
                // The user's display title is the company name when the personal name is empty,
                // and otherwise the name and surname separated by a space.
                mailMessage.Header["UserTitle"] = string.IsNullOrEmpty(user.Name) ? user.Company : user.Name + ' ' + user.Surname;
                mailMessage.Header["JobId"] = dbActiveJob.JobId.ToString();
                if (!string.IsNullOrEmpty(messageId))
                {
                    mailMessage.Header["MessageId"] = messageId;
                }
                // The template path and the user's culture go into headers, which lets the email
                // gateway render the body; the Text is left empty.
                mailMessage.Header["egp:templatepath"] = templatePath;
                mailMessage.Header["egp:templateculture"] = user.Culture;
                mailMessage.Text = string.Empty;

                if (alertSettings.MessageSendAdmin && !string.IsNullOrEmpty(toAdminEmail.Trim()))
                {
                    // Each recipient gets the same title header as its display name, so both
                    // notices address the account and not the person.
                    mailMessage.AddRecipient(toAdminEmail, mailMessage.Header["UserTitle"], null, 0, null);
                }
                if (alertSettings.MessageSendStuff && !string.IsNullOrEmpty(toStuffEmail.Trim()))
                {
                    mailMessage.AddRecipient(toStuffEmail, mailMessage.Header["UserTitle"], null, 0, null);
                }

                // SaveMessage hands the message to the gateway; nothing here waits for delivery.
                MainSystem.Context.Gateway.Messages.SaveMessage(mailMessage);
            }
        }

        /// <summary>
        /// Picks the reference shown in the completion mail. Import jobs get their list names, send
        /// jobs the report message id, and voice jobs the project id. TCKN jobs and other types get
        /// an empty string.
        /// </summary>
        private string GetJobCompleteInfoMailMessageId(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            string jotStatDesc = "";

            switch (dbActiveJob.JobType)
            {
                case DbJobEnums.EDbJobType.ImportAddressList:
                    foreach (int listId in _jobDetail.RecipientFromList)
                    {
                        // The names are joined with a leading space and a trailing comma, and the
                        // last comma is then trimmed. For example, lists "A" and "B" give " A, B".
                        jotStatDesc += " " + MainSystem.Context.AddressListManager.AddressList_Read(listId).ListName + ",";
                    }
                    jotStatDesc = jotStatDesc.TrimEnd(',');
                    break;
                case DbJobEnums.EDbJobType.SendSMS:
                case DbJobEnums.EDbJobType.SendTcKimlik:
                case DbJobEnums.EDbJobType.SendVergiNoSms:
                case DbJobEnums.EDbJobType.SendMMS:
                    jotStatDesc = _jobDetail.ReportMessageId.ToString();
                    break;
                case DbJobEnums.EDbJobType.SendVoiceMessage:
                    jotStatDesc = _jobDetail.VoiceProjectId.ToString();
                    break;
                case DbJobEnums.EDbJobType.TcknInquiry:
                case DbJobEnums.EDbJobType.TcknConfirm:
                    jotStatDesc = "";
                    break;
                default:
                    break;
            }
            return jotStatDesc;
        }

        /// <summary>
        /// Returns the success or failure template under the data path for the job's type. Types
        /// not listed return an empty path.
        /// </summary>
        public string GetJobCompleteInfoMailTemplatePath(DBJob dbActiveJob, bool isSuccess)
        {
            string templatePath = "";
            switch (dbActiveJob.JobType)
            {
                case DbJobEnums.EDbJobType.ImportAddressList:
                    templatePath = isSuccess ? Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\jobSuccessImportAddressList\\template.xml") : Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\jobFailImportAddressList\\template.xml");
                    break;
                case DbJobEnums.EDbJobType.SendSMS:
                case DbJobEnums.EDbJobType.SendTcKimlik:
                case DbJobEnums.EDbJobType.SendVergiNoSms:
                case DbJobEnums.EDbJobType.SendMMS:
                    templatePath = isSuccess ? Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\jobSuccessMessageSend\\template.xml") : Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\jobFailMessageSend\\template.xml");
                    break;
                case DbJobEnums.EDbJobType.SendVoiceMessage:
                    templatePath = isSuccess ? Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\jobSuccessVoiceMessage\\template.xml") : Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\jobFailVoiceMessage\\template.xml");
                    break;
                case DbJobEnums.EDbJobType.TcknInquiry:
                case DbJobEnums.EDbJobType.TcknConfirm:
                    templatePath = isSuccess ? Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\jobSuccessTcknMessage\\template.xml") : Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\jobFailTcknMessage\\template.xml");
                    break;
                default:
                    break;
            }
            return templatePath;
        }

        /// <summary>
        /// Creates a bulk-mail draft from the job and fills its recipients with status 100 from the
        /// file, lists, chosen recipients and input text. It then removes duplicate addresses and
        /// updates the recipient total. Publishing the draft and completing the job happen together
        /// in one transaction.
        /// </summary>
        public void SendBulkEmail(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            User user = MainSystem.Context.Users.GetUser(dbActiveJob.UserId);
            BulkMailUser _mailUser = MainSystem.Context.MailGateway.Mail.BulkMailUser_Read(user.BulkMailUserId);

            BulkMailMessage _mailMessage = GetMailMessageFromJob(dbActiveJob, _jobDetail, _mailUser, false);
            _mailMessage.Create();
            // The mail message id is stored on the job detail right after the message is created,
            // before any recipients exist.
            _jobDetail.UpdateRelatedMessageId(_jobDetail.JobId, _mailMessage.MailMessageId);

            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10001");

            // Every recipient source inserts with status 100, so recipients from different sources
            // look the same to the later steps.
            int statusId = 100;
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromFilePath))
            {
                MainSystem.Context.LogSystemInfo("DBJobProvider Insert MailMessage RecipientsFromFile JobId:" + dbActiveJob.JobId.ToString());
                InsertMailMessageRecipientsFromFile(_mailMessage, _jobDetail, dbActiveJob.JobId, statusId);
            }
            if (_jobDetail.RecipientFromList != null && _jobDetail.RecipientFromList.Count > 0)
            {
                InsertMailMessageRecipientsFromAddressList(_mailMessage.MailMessageId, _mailMessage.MailUserId, _mailMessage.SmscUserId, statusId, _mailMessage.MessageIsCustomized, _jobDetail.RecipientFromListStr);
            }

            if (_jobDetail.RecipientFromListRecipient != null && _jobDetail.RecipientFromListRecipient.Count > 0)
            {
                InsertMailMessageRecipientsFromRecipientIdString(_mailMessage.MailMessageId, _mailMessage.MailUserId, _mailMessage.SmscUserId, statusId, _jobDetail.RecipientFromListRecipientStr);
            }

            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromInput))
            {
                _jobDetail.RecipientFromInput = DBJobRecipientTemp.GetFormattedRecipientInput(_jobDetail.RecipientFromInput);
                InsertMailMessageRecipientsFromInputString(_mailMessage.MailMessageId, _mailMessage.MailUserId, _mailMessage.SmscUserId, statusId, _jobDetail.RecipientFromInput);
            }

            // The progress code "10002_20%" is shown as the 10002 phrase followed by " 20%" while
            // duplicates are removed.
            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10002_20%");
            // Duplicates are removed before the total is counted, so the stored total counts each
            // address once.
            EliminateDuplicateAddress(_mailMessage.MailMessageId);

            UpdateMessageTotalRecipient(_mailMessage.MailMessageId);

            // Publishing and completing the job share one TransactionScope. If either call throws,
            // Complete is not reached and the work enlisted in the scope is rolled back, so a
            // published draft never sits on an unfinished job.
            using (TransactionScope scope = new TransactionScope())
            {
                _mailMessage.PublishDraftMail(_mailMessage.MailMessageId);
                dbActiveJob.UpdateJobCompletedStatus();
                scope.Complete();
            }
        }

        /// <summary>
        /// Builds an unsaved draft bulk-mail message from the job. The title, mail path, link and
        /// customized column names are read as named values from the parameters parsed from the
        /// detail's text.
        /// </summary>
        private BulkMailMessage GetMailMessageFromJob(DBJob dbActiveJob, DBJobDetail _jobDetail, BulkMailUser _mailUser, bool isTest)
        {
            User user = MainSystem.Context.Users.GetUser(dbActiveJob.UserId);

            BulkMailMessage _mailMessage = new BulkMailMessage();
            _mailMessage.MailUserId = user.BulkMailUserId;
            _mailMessage.SmscUserId = dbActiveJob.UserId;
            // The parameters are parsed again for each of the four values, and each value is cast
            // to string, so a non-string value makes the cast throw.
            _mailMessage.Title = (string)_jobDetail.GetMailParamsFromJobText(_jobDetail.Text)["title"];
            _mailMessage.Subject = _jobDetail.Subject;
            // A subject is treated as personalized whenever it contains a '%'. For example, "Hello
            // %name%" is personalized and "Hello" is not.
            _mailMessage.SubjectIsPersonalized = _jobDetail.Subject.Contains("%");
            _mailMessage.SenderAddress = _jobDetail.FromName;
            _mailMessage.SendDate = _jobDetail.SendDate;
            _mailMessage.MailPath = (string)_jobDetail.GetMailParamsFromJobText(_jobDetail.Text)["mailPath"];
            _mailMessage.MailLink = (string)_jobDetail.GetMailParamsFromJobText(_jobDetail.Text)["mailLink"];
            _mailMessage.MessageIsCustomized = _jobDetail.IsPersonalized;
            _mailMessage.MessageCategory = MessageCategory.Draft;
            _mailMessage.GatewayName = _mailUser.MailGatewayName;
            _mailMessage.CustomizedColumnNames = (string)_jobDetail.GetMailParamsFromJobText(_jobDetail.Text)["customizedColumnNames"];
            _mailMessage.Priority = dbActiveJob.Priority;
            _mailMessage.LastProcessDate = DateTime.UtcNow;
            _mailMessage.IsTest = isTest;
            // A test send uses the job's input text as its test addresses; a real send uses the
            // global test address from the mail gateway variables.
            _mailMessage.testAddresses = isTest ? _jobDetail.RecipientFromInput : MainSystem.Context.MailGateway.Variables.GlobalTestAddress;

            return _mailMessage;
        }

        /// <summary>
        /// Bulk copies the file's email column into BulkMailRecipient. Constant message, user and
        /// status columns are added, and PackId numbering is applied. Progress codes use the file
        /// handler format.
        /// </summary>
        private void InsertMailMessageRecipientsFromFile(BulkMailMessage _mailMessage, DBJobDetail _jobDetail, int dbJobId, int statusId)
        {
            DataTable dt = ExcelDataProvider.GetAllDataWithIdentityKey(_jobDetail.RecipientFromFileDefiner, _jobDetail.RecipientFromFileDefiner.TableName, "PackId", 1, 1);
            int _totalCount = dt.Rows.Count;

            using (SqlBulkCopy sbc = new SqlBulkCopy(MainSystem.Context.Databases.Mail.ConnectionString))
            {
                sbc.DestinationTableName = "dbo.BulkMailRecipient";
                sbc.NotifyAfter = 5000;
                sbc.SqlRowsCopied += new SqlRowsCopiedEventHandler((object sender, SqlRowsCopiedEventArgs e) =>
                {
                    BulkImportRecipientsFromFile_SqlRowsCopied(sender, e, _totalCount, dbJobId);
                });

                DataColumn dcMailMessageId = new DataColumn("MailMessageId");
                dcMailMessageId.DataType = typeof(int);
                dt.Columns.Add(dcMailMessageId);
                dt.Columns["MailMessageId"].Expression = _mailMessage.MailMessageId.ToString();

                DataColumn dcMailUserId = new DataColumn("MailUserId");
                dcMailUserId.DataType = typeof(int);
                dt.Columns.Add(dcMailUserId);
                dt.Columns["MailUserId"].Expression = _mailMessage.MailUserId.ToString();

                DataColumn dcSmscUserId = new DataColumn("SmscUserId");
                dcSmscUserId.DataType = typeof(int);
                dt.Columns.Add(dcSmscUserId);
                dt.Columns["SmscUserId"].Expression = _mailMessage.SmscUserId.ToString();

                DataColumn dcStatusId = new DataColumn("StatusId");
                dcStatusId.DataType = typeof(int);
                dt.Columns.Add(dcStatusId);
                dt.Columns["StatusId"].Expression = "'" + statusId.ToString() + "'";

                DataColumn dcEmail = new DataColumn("Email");
                dcEmail.DataType = typeof(string);
                dt.Columns.Add(dcEmail);
                // A null email cell becomes "0" rather than null, so every file row is inserted
                // with some address.
                dt.Columns["Email"].Expression = "ISNULL([" + _jobDetail.RecipientFromFileMap.EmailMapValue + "], '0')";

                sbc.BatchSize = 5000;
                sbc.ColumnMappings.Add("MailMessageId", "MailMessageId");
                sbc.ColumnMappings.Add("MailUserId", "MailUserId");
                sbc.ColumnMappings.Add("SmscUserId", "SmscUserId");
                sbc.ColumnMappings.Add("StatusId", "StatusId");
                sbc.ColumnMappings.Add("Email", "Email");

                sbc.WriteToServer(dt);
            }
        }

        /// <summary>
        /// Inserts the recipients of the given lists through a procedure and returns how many rows
        /// it reports in its output parameter. A DBNull output gives 0.
        /// </summary>
        public int InsertMailMessageRecipientsFromAddressList(int mailMessageId, int mailUserId, int smscUserId, int statusId, bool isPersonalized, string addressListIdStr)
        {
            SqlParameter totalInserted = new SqlParameter("@TotalInserted", SqlDbType.Int);
            totalInserted.Direction = ParameterDirection.Output;

            List<SqlParameter> prms = new List<SqlParameter>() {
                    new SqlParameter("@MailMessageId", mailMessageId),
                    new SqlParameter("@MailUserId",mailUserId),
                    new SqlParameter("@SmscUserId",smscUserId),
                    new SqlParameter("@StatusId",statusId),
                    new SqlParameter("@IsPersonalized",isPersonalized),
                    new SqlParameter("@AddressListIdStr",addressListIdStr),
                    totalInserted
                    };

            MainSystem.Context.Databases.Mail.ExecuteNonQueryTimeoutless("DBJobProvider_InsertMailMessageRecipientsFromAddressList", CommandType.StoredProcedure, prms.ToArray());
            // The output parameter is read after the call completes, and the cast assumes the
            // procedure sets an int.
            return totalInserted.Value == DBNull.Value ? 0 : (int)totalInserted.Value;
        }

        /// <summary>
        /// Inserts recipients chosen by id from a comma-separated string. The splitter is sent as a
        /// parameter, so the procedure splits on ",".
        /// </summary>
        public int InsertMailMessageRecipientsFromRecipientIdString(int mailMessageId, int mailUserId, int smscUserId, int statusId, string recipientFromListRecipientStr)
        {
            List<SqlParameter> prms = new List<SqlParameter>() {
                new SqlParameter("@MailMessageId", mailMessageId),
                new SqlParameter("@MailUserId",mailUserId),
                new SqlParameter("@SmscUserId",smscUserId),
                new SqlParameter("@StatusId",statusId),
                new SqlParameter("@InputStr",recipientFromListRecipientStr),
                new SqlParameter("@Splitter",",")
                };

            return MainSystem.Context.Databases.Mail.ExecuteNonQueryTimeoutless("DBJobProvider_InsertMailMessageRecipientsFromRecipientIdString", CommandType.StoredProcedure, prms.ToArray());
        }

        /// <summary>
        /// Inserts typed-in addresses. The splitter sent is ";", so the input must already be
        /// formatted with semicolons, which is why callers run GetFormattedRecipientInput first.
        /// </summary>
        public int InsertMailMessageRecipientsFromInputString(int mailMessageId, int mailUserId, int smscUserId, int statusId, string inputStr)
        {
            List<SqlParameter> prms = new List<SqlParameter>() {
                new SqlParameter("@MailMessageId", mailMessageId),
                new SqlParameter("@MailUserId",mailUserId),
                new SqlParameter("@SmscUserId",smscUserId),
                new SqlParameter("@StatusId",statusId),
                new SqlParameter("@InputStr",inputStr),
                new SqlParameter("@Splitter",";")
                };

            return MainSystem.Context.Databases.Mail.ExecuteNonQueryTimeoutless("DBJobProvider_InsertMailMessageRecipientsFromInputStr", CommandType.StoredProcedure, prms.ToArray());
        }

        /// <summary>
        /// Removes repeated addresses within one mail message and returns the affected row count
        /// from the procedure.
        /// </summary>
        public int EliminateDuplicateAddress(int mailMessageId)
        {
            List<SqlParameter> prms = new List<SqlParameter>() {
                new SqlParameter("@MailMessageId", mailMessageId)
                };

            return MainSystem.Context.Databases.Mail.ExecuteNonQueryTimeoutless("DBJobProvider_EliminateDuplicateAddress", CommandType.StoredProcedure, prms.ToArray());
        }

        /// <summary>
        /// Recalculates the stored recipient total for one mail message and returns the procedure's
        /// affected row count.
        /// </summary>
        public int UpdateMessageTotalRecipient(int mailMessageId)
        {
            List<SqlParameter> prms = new List<SqlParameter>() {
                new SqlParameter("@MailMessageId", mailMessageId)
                };

            return MainSystem.Context.Databases.Mail.ExecuteNonQueryTimeoutless("DBJobProvider_UpdateMessageTotalRecipient", CommandType.StoredProcedure, prms.ToArray());
        }

        /// <summary>
        /// A test version of SendBulkEmail. The draft is built with isTest set, and only the input
        /// addresses are inserted. Duplicate removal, the total update and the transactional
        /// publish and complete are the same.
        /// </summary>
        public void SendBulkEmailTest(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            User user = MainSystem.Context.Users.GetUser(dbActiveJob.UserId);
            BulkMailUser _mailUser = MainSystem.Context.MailGateway.Mail.BulkMailUser_Read(user.BulkMailUserId);

            BulkMailMessage _mailMessage = GetMailMessageFromJob(dbActiveJob, _jobDetail, _mailUser, true);
            _mailMessage.Create();
            _jobDetail.UpdateRelatedMessageId(_jobDetail.JobId, _mailMessage.MailMessageId);

            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10001");

            int statusId = 100;
            if (!string.IsNullOrEmpty(_jobDetail.RecipientFromInput))
            {
                _jobDetail.RecipientFromInput = DBJobRecipientTemp.GetFormattedRecipientInput(_jobDetail.RecipientFromInput);
                InsertMailMessageRecipientsFromInputString(_mailMessage.MailMessageId, _mailMessage.MailUserId, _mailMessage.SmscUserId, statusId, _jobDetail.RecipientFromInput);
            }

            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10002_20%");
            EliminateDuplicateAddress(_mailMessage.MailMessageId);

            UpdateMessageTotalRecipient(_mailMessage.MailMessageId);

            using (TransactionScope scope = new TransactionScope())
            {
                _mailMessage.PublishDraftMail(_mailMessage.MailMessageId);
                dbActiveJob.UpdateJobCompletedStatus();
                scope.Complete();
            }
        }

        /// <summary>
        /// The general-permission counterpart of the KVKK activation above. It parses
        /// EPermissionSource from the Subject and applies PermissionStatus to the lists and chosen
        /// recipients.
        /// </summary>
        public void ActivateAddressListPermissionStatus(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            User user = MainSystem.Context.Users.GetUser(dbActiveJob.UserId);

            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10005");
            EPermissionSource ePermissionSource = string.IsNullOrEmpty(_jobDetail.Subject) ? EPermissionSource.NONE : (EPermissionSource)Enum.Parse(typeof(EPermissionSource), _jobDetail.Subject);
            if (_jobDetail.RecipientFromList != null && _jobDetail.RecipientFromList.Count > 0)
            {
                AddressListPermissionActivationHistory.ActivateAddressList(dbActiveJob.JobId, _jobDetail.RecipientFromListStr, dbActiveJob.UserId, _jobDetail.PermissionStatus, ePermissionSource, _jobDetail.Text);
            }
            if (_jobDetail.RecipientFromListRecipient != null && _jobDetail.RecipientFromListRecipient.Count > 0)
            {
                AddressListPermissionActivationHistory.ActivateAddressListRecipient(user.UserId, _jobDetail.RecipientFromListRecipientStr, _jobDetail.PermissionStatus, ePermissionSource, _jobDetail.Text);
            }

            dbActiveJob.UpdateJobCompletedStatus();
        }

        /// <summary>
        /// Sends an opt-in message to the input recipients, with the same steps as
        /// SendKVKKOptInMessage.
        /// </summary>
        public void SendOptInMessage(DBJob dbActiveJob)
        {
            DBJobDetail _jobDetail = MainSystem.Context.DbJobCommander.DBJobProvider.DBJobDetail_Read(dbActiveJob.JobId);
            UserSettings settings = MainSystem.Context.Users.GetUser(dbActiveJob.UserId).Settings;

            DBJobMessageTemp _messageTemp = GetMessageTempFromJob(dbActiveJob, _jobDetail, settings);
            _messageTemp.Create();

            string[] textParts = DBJobMessageTemp.GetMessageTextParts(_messageTemp);

            dbActiveJob.UpdateStatus(dbActiveJob.JobId, dbActiveJob.JobStatus, "10001");

            string messageTextWhenMms = string.Empty;
            messageTextWhenMms = _messageTemp.MessageType.Key.ToLower().Equals("mms") ? "" : _messageTemp.Text;

            _jobDetail.RecipientFromInput = DBJobRecipientTemp.GetFormattedRecipientInput(_jobDetail.RecipientFromInput);
            DBJobRecipientTemp.BulkInsertFromInputString(_messageTemp.MessageId, _jobDetail.RecipientFromInput, messageTextWhenMms, textParts[0], textParts[1], textParts[2], textParts[3], textParts[4], textParts[5], textParts[6], textParts[7], textParts[8]);

            DBJobMessageTemp.UpdateRecipientSettings(dbActiveJob.JobId, _messageTemp.UserId, _messageTemp.MessageId, _messageTemp.MessageType.Key
                , _messageTemp.MessageType.Id, _messageTemp.Priority
                , _jobDetail.PermissionStatus, _jobDetail.KVKKPermissionStatus, _jobDetail.DiscardBulkAnnoySettings, _jobDetail.BulkAnnoyPeriod);

            _messageTemp.Read();
            int RelatedMessageId = DBJobMessageTemp.CreateGatewayMessage(_messageTemp.MessageId, dbActiveJob.JobId);
            _jobDetail.UpdateRelatedMessageId(_jobDetail.JobId, RelatedMessageId);
            MainSystem.Context.Gateway.Messages.PublishDraftMessageUser(RelatedMessageId, dbActiveJob);
            _messageTemp.Delete(_jobDetail.JobId, _messageTemp.MessageId);
        }
    }
}
