/*
 * Runs as a service that polls the database for active jobs and processes each one on a worker
 * queue. Start launches the workers, rolls back pending jobs through DBJobProvider, and then
 * starts a single feeder task. The feeder loops until cancellation, queuing every active job it
 * fetches, or waiting on FJobTaskSynch when it finds none. Each worker marks its job as started,
 * dispatches on JobType to a DBJobProvider method, then marks the job completed and mails the
 * user. Stop cancels the shared token, wakes the feeder and waits for the workers.
 */
using SMSCenter.SystemClasses;
using System;
using SMSCenter.SystemClasses.Services;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using SMSCenter.DbJobCommander.DbJobEnums;
using System.Data.SqlClient;
using SMSCenter.DBJob.InteractiveMessage;
using SMSCenter.DbJobCommander.TcellServices.Location;
using SMSCenter.DbJobCommander.TcellServices.MobileInfo;
using SMSCenter.DbJobCommander.TcellServices.SmartCapabilities;

namespace SMSCenter.DbJobCommander
{
    public class DBJobCommander : Service
    {
        /// <summary>
        /// Checked by the feeder loop and by ProcessDBJob, shared with DBJobProvider, and cancelled
        /// in stop.
        /// </summary>
        private CancellationTokenSource FThreadCancelationTokenSource;
        /// <summary>
        /// Used only so that stop can wake the waiting feeder through Monitor.Pulse.
        /// </summary>
        private Object FJobTaskSynch;
        private Task FDatabaseJobTask;
        private TorvonixProducerConsumerQueue PCQ_JobQue;
        private int FThreadSize;
        private int FJobCommanderCheckSecond;
        /// <summary>
        /// The initial 10 is always replaced by the constructor argument.
        /// </summary>
        private int FQueLimit = 10;

        private DBJobProvider m_dbJobProvider;
        public DBJobProvider DBJobProvider
        {
            get { return m_dbJobProvider; }
        }

        /// <summary>
        /// Each helper is created once in the constructor and exposed through a read-only property.
        /// </summary>
        private readonly InteractiveMessageHelper _interactiveMessage;
        private readonly LocationSmsHelper _locationSms;
        private readonly MobileInfoHelper _mobileInfo;
        private readonly TcellSmartTcknQuery _tcellSmartTcknQuery;

        public TcellSmartTcknQuery TcellSmartTcknQuery
        {
            get { return _tcellSmartTcknQuery; }
        }

        public InteractiveMessageHelper InteractiveMessage
        {
            get { return _interactiveMessage; }
        }

        public LocationSmsHelper LocationSms
        {
            get { return _locationSms; }
        }


        public MobileInfoHelper MobileInfo
        {
            get { return _mobileInfo; }
        }

        /// <summary>
        /// Builds everything but starts nothing. The feeder task is created unstarted and runs only
        /// when start calls Task.Start. A Task made this way can be started only once, so a second
        /// start would throw. The same cancellation source is handed to DBJobProvider.
        /// </summary>
        public DBJobCommander(int threadSize, int JobCommanderCheckSecond, int QueLimit)
        {
            this.FThreadSize = threadSize;
            this.FJobCommanderCheckSecond = JobCommanderCheckSecond;
            this.FQueLimit = QueLimit;

            FThreadCancelationTokenSource = new CancellationTokenSource();

            m_dbJobProvider = new DBJobProvider(QueLimit, FThreadCancelationTokenSource);

            this.FDatabaseJobTask = new Task(FeedDatabaseJobQueue);

            this.PCQ_JobQue = new TorvonixProducerConsumerQueue();

            this._interactiveMessage = new InteractiveMessageHelper();
            this._locationSms = new LocationSmsHelper();
            this._mobileInfo = new MobileInfoHelper();
            this._tcellSmartTcknQuery = new TcellSmartTcknQuery();

            this.FJobTaskSynch = new Object();
        }

        protected override void start()
        {
            base.start();

            // The workers start before the feeder, so jobs it queues have somewhere to run.
            PCQ_JobQue.Start(FThreadSize, FThreadSize);

            MainSystem.Context.LogSystemInfo("Service DbjobCommander started");

            // Runs before the feeder's first poll, so the rollback comes before any new jobs are
            // fetched.
            DBJobProvider.RollbackPendingDbJobs();

            FDatabaseJobTask.Start();

        }

        protected override void stop()
        {
            // Cancels first so the feeder's loop condition fails. The Pulse then wakes the feeder
            // if it is in Monitor.Wait, so it does not sleep for the full interval. Monitor
            // requires the lock to be held when pulsing.
            FThreadCancelationTokenSource.Cancel();
            MainSystem.Context.LogSystemInfo("MainSystem stops - 4 : DbJobCommander stopping, cancellationtoken is cancelled, pulse thread");

            lock (FJobTaskSynch)
            {
                Monitor.Pulse(this.FJobTaskSynch);
            }

            MainSystem.Context.LogSystemInfo("MainSystem stops - 4 : DbJobCommander stopping, waiting the jobque shutdown");

            // ProcessDBJob checks the token on entry, so jobs still queued after cancellation skip
            // their work while the workers drain.
            PCQ_JobQue.Shutdown(waitForWorkers: true);

            MainSystem.Context.LogSystemInfo("MainSystem stops - 4 : DbJobCommander stopped succeess");

            base.stop();
        }

        /// <summary>
        /// Runs on FDatabaseJobTask until cancellation. After queuing jobs it polls again at once
        /// with no wait, so a job is queued once for each poll that returns it. Exceptions are
        /// logged, and the loop carries on without pausing.
        /// </summary>
        private void FeedDatabaseJobQueue()
        {
            while (!FThreadCancelationTokenSource.IsCancellationRequested)
            {
                try
                {
                    MainSystem.Context.LogSystemInfo("DbJobCommander FeedDatabaseJobQueue runs");

                    Collection<DBJob> _dbActiveJobs = DBJobProvider.GetDBActiveJobs();
                    //If there no actives jobs, the thread waits
                    if (_dbActiveJobs.Count <= 0)
                    {
                        lock (FJobTaskSynch)
                        {
                            // Waits up to FJobCommanderCheckSecond seconds, or less if stop
                            // pulses. For example, with 30 the next poll comes at most 30 s later.
                            Monitor.Wait(FJobTaskSynch, TimeSpan.FromSeconds(FJobCommanderCheckSecond));
                        }
                    }
                    else
                    {
                        foreach (DBJob _dbActiveJob in _dbActiveJobs)
                        {
                            // In C# 5 and later, the foreach variable is new on each pass, so each
                            // lambda captures its own job.
                            PCQ_JobQue.EnqueueAction(new QueueAction(() => ProcessDBJob(_dbActiveJob)));
                            MainSystem.Context.LogSystemInfoFormat("DbJobCommander Active Job is queued MessageId jobId" + _dbActiveJob.JobId);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("DbJobCommander Fatal Exception catched, FeedDatabaseJobQueue catches exception", ex);
                }
            }
        }

        /// <summary>
        /// Does nothing once cancellation is requested. Otherwise it sets Processing before the
        /// dispatch, and sets Completed and sends a success mail after it. Any exception skips both
        /// of those and goes to the handlers below.
        /// </summary>
        public void ProcessDBJob(DBJob dbActiveJob)
        {
            if (!FThreadCancelationTokenSource.IsCancellationRequested)
            {
                try
                {
                    dbActiveJob.UpdateJobStartStatus();
                    // Many send types share SendSMS. CreateMessageReport and SendPopupMessage do
                    // no work, and a type with no case falls out of the switch. All of these are
                    // still marked completed and mailed.
                    switch (dbActiveJob.JobType)
                    {
                        #region "Adres Listesi Yükleme"
                        case EDbJobType.ImportAddressList:
                            DBJobProvider.ImportAddressList(dbActiveJob);
                            break;
                        case EDbJobType.ImportAddressListCustom:
                            DBJobProvider.ImportAddressListCustom(dbActiveJob);
                            break;
                        #endregion

                        #region "Sms Gönderimi"
                        case EDbJobType.SendSMS:
                            DBJobProvider.SendSMS(dbActiveJob);
                            break;
                        case EDbJobType.MailToSms:
                            DBJobProvider.SendSMS(dbActiveJob);
                            break;

                        case EDbJobType.SendVodafoneSMS:
                            DBJobProvider.SendSMS(dbActiveJob); // Vodafone gönderimi de yapiliyor
                            break;
                        case EDbJobType.SendTcKimlik:
                            DBJobProvider.SendSMS(dbActiveJob);
                            break;
                        case EDbJobType.SendVodafoneTcKimlik:
                            DBJobProvider.SendSMS(dbActiveJob);
                            break;
                        case EDbJobType.SendVergiNoSms:
                            DBJobProvider.SendSMS(dbActiveJob);
                            break;
                        case EDbJobType.SendMMS:
                            DBJobProvider.SendSMS(dbActiveJob);
                            break;
                        case EDbJobType.SendVoiceMessage:
                            DBJobProvider.CreateVoiceMessage(dbActiveJob);
                            break;
                        #endregion

                        #region "Tckn Sorgulama"
                        case EDbJobType.TcknInquiry:
                            DBJobProvider.TcknInquiry(dbActiveJob);
                            break;

                        case EDbJobType.TcknConfirm:
                            DBJobProvider.TcknConfirm(dbActiveJob);
                            break;
                        #endregion

                        #region "Email Gönderimi"
                        case EDbJobType.SendBulkEmailTest:
                            DBJobProvider.SendSMS_Email(dbActiveJob);
                            break;
                        case EDbJobType.SendBulkEmail:
                            DBJobProvider.SendBulkEmail(dbActiveJob);
                            break;
                        #endregion

                        #region "Adres Durum Aktifleştirme"
                        case EDbJobType.ActivateAddressListPermissionStatus:
                            DBJobProvider.ActivateAddressListPermissionStatus(dbActiveJob);
                            break;
                        case EDbJobType.ActivateAddressListKVKKPermissionStatus:
                            DBJobProvider.ActivateAddressListKVKKPermissionStatus(dbActiveJob);
                            break;
                        #endregion

                        #region "OPT-IN Mesajı Gönderimi"
                        case EDbJobType.SendOptInMessage:
                            DBJobProvider.SendOptInMessage(dbActiveJob);
                            break;
                        case EDbJobType.SendKVKKOptInMessage:
                            DBJobProvider.SendKVKKOptInMessage(dbActiveJob);
                            break;
                        #endregion

                        #region "Adres Silme"
                        case EDbJobType.DeleteAddressList:
                            DBJobProvider.DeleteAddressList(dbActiveJob);
                            break;
                        #endregion

                        #region "MessageReports Oluşturma"
                        case EDbJobType.CreateMessageReport:
                            break;
                        #endregion

                        #region "Popup Send Message"
                        case EDbJobType.SendPopupMessage:
                            break;
                        #endregion

                    }

                    dbActiveJob.UpdateJobCompletedStatus();
                    DBJobProvider.SendUserMessageSendInfoMail(dbActiveJob, true);
                }
                catch (SqlException ex)
                {
                    switch (ex.Number)
                    {
                        // Timeouts and deadlocks rerun the whole job, status update included, by
                        // queuing it again from another task, which waits until this worker has
                        // freed its queue slot. This repeats for as long as the error recurs. No
                        // failure mail is sent for a rerun.
                        case -2:
                        case 11: // Timeout
                            MainSystem.Context.LogSystemError("DbJobCommander Timeout catched. Job will rerun; JobId: " + dbActiveJob.JobId, ex);
                            Task.Run(() => PCQ_JobQue.EnqueueAction(new QueueAction(() => ProcessDBJob(dbActiveJob))));
                            break;
                        case 1205:
                            MainSystem.Context.LogSystemError("DbJobCommander Deadlock catched. Job will rerun; JobId: " + dbActiveJob.JobId, ex);
                            Task.Run(() => PCQ_JobQue.EnqueueAction(new QueueAction(() => ProcessDBJob(dbActiveJob))));
                            break;
                        // Other SQL errors store the message and stack trace as the description,
                        // write the Error status through UpdateStatus with its retries, and send
                        // the failure mail.
                        default:
                            MainSystem.Context.LogSystemError("DbJobCommander DoJob Exception, Job will NOT rerun; JobId: " + dbActiveJob.JobId + "  JobType: " + dbActiveJob.JobType, ex);
                            dbActiveJob.JobStatus = EDbJobStatus.Error;
                            dbActiveJob.JobStatusDescription = ex.Message + " " + ex.StackTrace;
                            dbActiveJob.UpdateDate = DateTime.Now;
                            dbActiveJob.UpdateStatus();
                            DBJobProvider.SendUserMessageSendInfoMail(dbActiveJob, false);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    MainSystem.Context.LogSystemError("DbJobCommander DoJob Exception, Job will NOT rerun; JobId: " + dbActiveJob.JobId + "  JobType: " + dbActiveJob.JobType + " " + ex.Message + " " + ex.StackTrace, ex);

                    // If UpdateStatus keeps failing it returns -1 without throwing, so the failure
                    // mail below is still attempted.
                    dbActiveJob.JobStatus = EDbJobStatus.Error;
                    dbActiveJob.JobStatusDescription = ex.Message + " " + ex.StackTrace;
                    dbActiveJob.UpdateDate = DateTime.Now;
                    dbActiveJob.UpdateStatus();
                    DBJobProvider.SendUserMessageSendInfoMail(dbActiveJob, false);
                }
            }
        }


    }
}
