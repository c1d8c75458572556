/*
 * Runs a background feeder that polls the mail database for this gateway's active bulk-mail jobs
 * and hands each one to a producer-consumer queue. The constructor reads pack size, thread count
 * and credentials from the config dictionary. start() starts the queue and then the FeedQueue
 * task. FeedQueue loops until the shared CancellationTokenSource is cancelled: it fetches up to
 * ThreadSize jobs per pass and enqueues DoJob for each, or waits QueueCheckSecond seconds on
 * FJobTaskSynch when none come back. DoJob picks one action per job from its counters and leaves
 * the actual sending to the subclass's DoSendRecipientTask.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using SMSCenter.Gateway.Messages;
using SMSCenter.Mail;
using SMSCenter.SystemClasses;
using SMSCenter.SystemClasses.Services;
using log4net;
using SMSCenter.BulkMailGateway.Provider;

namespace SMSCenter.BulkMailGateway.Gateways
{
    public abstract class BulkMailGatewayBase : Service
    {
        /// <summary>
        /// Fallback used when config has no parseable "mailperpack" value; the subclass uses
        /// mailPerPack as the pack size when it claims recipients.
        /// </summary>
        public const int DEFAULT_MAIL_PER_PACK = 1000;
        public const int DEFAULT_REPORT_PER_PACKET = 1000;
        /// <summary>
        /// Fallback for "threadSize"; with 1, GetActiveJobs asks the stored procedure for one job
        /// per pass.
        /// </summary>
        public const int DEFAULT_THREAD_SIZE = 1;

        protected readonly int mailPerPack;

        protected readonly int threadSize;

        protected readonly string server;
        protected readonly string username;
        protected readonly string password;

        protected readonly IDictionary<string, string> config;
        
        /// <summary>
        /// Cancelling this token ends FeedQueue's loop and makes DoJob and DoSendRecipientTask skip
        /// their work. It is also what lets stop() finish waiting, because stop() itself never
        /// cancels it.
        /// </summary>
        public readonly CancellationTokenSource FThreadCancelationTokenSource;

        private readonly Task FJobTask;

        /// <summary>
        /// Monitor object that FeedQueue waits on between empty polls; stop() pulses it to cut that
        /// wait short.
        /// </summary>
        private readonly object FJobTaskSynch;

        private readonly TorvonixProducerConsumerQueue PCQ_JobQue;

        /// <summary>
        /// Called by DoJob from a queue action when the job's Sendings count is above zero; the
        /// token is already checked there, but cancellation can arrive in between.
        /// </summary>
        public abstract void DoSendRecipientTask(BulkMailActiveJob activeJob);

        public int MailPerPack
        {
            get { return mailPerPack; }
        }

        public int ThreadSize
        {
            get { return threadSize; }
        }

        public ILog BulkMailLog
        {
            get { return SMSCenter.SystemClasses.LogManager.BulkMailLog; }
        }


        /// <summary>
        /// Leaves every readonly field at its default; only the named constructor creates the
        /// queue, the task and the token that start() and stop() use.
        /// </summary>
        protected BulkMailGatewayBase()
        { }

        /// <summary>
        /// CancelationTokenSource must be sent in order to stop background threads which has been created by all gateways...
        /// </summary>
        protected BulkMailGatewayBase(string name, IDictionary<string, string> config, CancellationTokenSource cancelationTokenSource)
            : base(name, name)
        {
            this.config = config;

            // A missing key, or a value that fails int.TryParse such as "abc", falls back to 1000.
            // Otherwise the value is parsed again with the same result, so "500" gives 500. Zero
            // and negative values are not rejected.
            if (!this.config.ContainsKey("mailperpack") || !int.TryParse(this.config["mailperpack"], out mailPerPack))
            {
                mailPerPack = DEFAULT_MAIL_PER_PACK;
            }
            else
            {
                mailPerPack = int.Parse(this.config["mailperpack"]);
            }

            // Same rule for the thread count: "4" gives 4, while a missing or unparseable value
            // gives 1.
            if (!this.config.ContainsKey("threadSize") || !int.TryParse(this.config["threadSize"], out threadSize))
            {
                threadSize = DEFAULT_THREAD_SIZE;
            }
            else
            {
                threadSize = int.Parse(this.config["threadSize"]);
            }

            // server, username and password stay null when the key is absent or empty; this class
            // only stores them, for subclasses to read.
            if (this.config.ContainsKey("server") && !string.IsNullOrEmpty(this.config["server"]))
            {
                server = this.config["server"];
            }

            if (this.config.ContainsKey("username") && !string.IsNullOrEmpty(this.config["username"]))
            {
                username = this.config["username"];
            }

            if (this.config.ContainsKey("password") && !string.IsNullOrEmpty(this.config["password"]))
            {
                password = this.config["password"];
            }

            FThreadCancelationTokenSource = cancelationTokenSource;
            FJobTaskSynch = new object();
            PCQ_JobQue = new TorvonixProducerConsumerQueue();

            // The task is created but not started here; start() starts it, so FeedQueue cannot run
            // before the queue exists and is started.
            FJobTask = new Task(FeedQueue);
        }

        protected override void start()
        {
            base.start();
            // The queue is started before the feeder task, so actions enqueued by FeedQueue have a
            // running queue to go into.
            PCQ_JobQue.Start(ThreadSize, ThreadSize);
            FJobTask.Start();
        }

        protected override void stop()
        {
            lock (FJobTaskSynch)
            {
                // Wakes FeedQueue if it is inside Monitor.Wait. The loop exits only if
                // cancellation was already requested; otherwise it polls again and WaitAll below
                // keeps blocking.
                Monitor.Pulse(FJobTaskSynch);
            }
            // Blocks until FeedQueue returns. After that no new actions are enqueued, so the queue
            // can be shut down.
            Task.WaitAll(FJobTask);
            PCQ_JobQue.Shutdown(true);
            base.stop();
        }

        void FeedQueue()
        {
            while (!FThreadCancelationTokenSource.IsCancellationRequested)
            {
                try
                {
                    BulkMailLog.InfoFormat("BulkMailGateway FeedQueue runs {0}", Name);
                    Collection<BulkMailActiveJob> _activeJobs = GetActiveJobs();
                    if (_activeJobs.Count <= 0)
                    {
                        // there is no active job in database, check every QueueCheckSecond..
                        lock (FJobTaskSynch)
                        {
                            // Monitor.Wait needs the lock held and releases it while waiting,
                            // which lets stop() take the lock and pulse. With the configured value
                            // of 5, an idle gateway polls every 5 seconds.
                            Monitor.Wait(FJobTaskSynch, TimeSpan.FromSeconds(MainSystem.Context.MailGateway.Variables.QueueCheckSecond));
                        }
                    }
                    else
                    {
                        // When jobs are found, the loop goes straight back to GetActiveJobs
                        // without waiting. A job that is still active can therefore be fetched and
                        // enqueued again on the next pass.
                        foreach (var _activeJob in _activeJobs)
                        {
                            PCQ_JobQue.EnqueueAction(new QueueAction(() => DoJob(_activeJob)));
                            BulkMailLog.InfoFormat("OK BulkMailGateway '{0}' : Jobs queued MailMessageId {1}", _activeJob.GatewayName, _activeJob.MailMessageId);
                            // Admins hear only about a job that has not started yet: for example
                            // Sendings 1500 > NotifyAmount 1000, with Reportings, Processing and
                            // Expired all 0. Every pass that still sees these counts sends the
                            // notice again.
                            if (_activeJob.Sendings > MainSystem.Context.MailGateway.Variables.NotifyAmount
                                && _activeJob.Reportings == 0 && _activeJob.Processing == 0 && _activeJob.Expired == 0)
                            {
                                NotifyAdmins(_activeJob); //if more than NotifyAmount message'll be sent? send info to admin
                            }
                        }
                    }
                }
                catch (Exception _e)
                {
                    // Any failure, including one from GetActiveJobs, is logged and the loop polls
                    // again at once, with no wait.
                    BulkMailLog.Error("BulkMailGateway Fatal Exception, Feed Que catches exception", _e);
                }
            }
        }

        void NotifyAdmins(BulkMailActiveJob _activeJob)
        {
            try
            {
                // The text reports TotalRecipient, while the threshold test in FeedQueue uses
                // Sendings.
                var _message = "BULK MAIL SENDING Sendings:'" + _activeJob.TotalRecipient + "' MailMessageId:'" + _activeJob.MailMessageId + "' Gateway:'" + _activeJob.GatewayName + "'";
                MainSystem.Context.Gateway.Messages.SendAdminNotifyBulkMessage(_message);
            }
            catch (Exception ex)
            {
                // Failures are swallowed, so a failed notification never breaks out of FeedQueue's
                // loop.
                BulkMailLog.Error("BulkMail NotifyAdmins error", ex);
            }
        }

        public Collection<BulkMailActiveJob> GetActiveJobs()
        {
            Collection<BulkMailActiveJob> _activeJobs = new Collection<BulkMailActiveJob>();
            // Passes the gateway Name and ThreadSize as @Count to the stored procedure and maps
            // each row to a BulkMailActiveJob. A null LastProcessDate becomes DateTime.MinValue; a
            // null in any other column fails its cast.
            MainSystem.Context.Databases.Mail.ExecuteReaderTimeoutless("MailJob_GetActiveJobs",
                System.Data.CommandType.StoredProcedure,
                System.Data.CommandBehavior.Default,
                new System.Data.SqlClient.SqlParameter[] 
                {
                    new System.Data.SqlClient.SqlParameter("@GatewayName", Name),
                    new System.Data.SqlClient.SqlParameter("@Count", ThreadSize)
                }, (_reader) =>
                    {
                        while (_reader.Read())
                        {
                            BulkMailActiveJob a = new BulkMailActiveJob
                            {
                                MailMessageId = (int)_reader["MailMessageId"],
                                GatewayName = (string)_reader["GatewayName"],
                                Priority = (MessagePriority)_reader["Priority"],
                                LastProcessDate = _reader["LastProcessDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)_reader["LastProcessDate"],
                                TotalRecipient = (int)_reader["TotalRecipient"],
                                Sendings = (int)_reader["Sendings"],
                                Reportings = (int)_reader["Reportings"],
                                Processing = (int)_reader["Processing"],
                                Expired = (int)_reader["Expired"]
                            };
                            _activeJobs.Add(a);
                        }
                    }
                );
            return _activeJobs;
        }

        /// <summary>
        /// Only the first matching branch runs, checked in order: Expired &gt; 0 marks the message
        /// expired; otherwise Sendings &gt; 0 sends a pack; otherwise Processing == 0 moves the
        /// message to SentAndWaitReport. For example Expired 0, Sendings 0, Processing 3 only
        /// stamps LastProcessDate.
        /// </summary>
        public void DoJob(Object activeJob)
        {
            if (FThreadCancelationTokenSource.IsCancellationRequested == false)
            {
                // activeJob must be a BulkMailActiveJob; any other object gives null, and the next
                // line then throws.
                var jb = activeJob as BulkMailActiveJob;
                // The date is stamped before any branch, including the case where nothing else
                // happens.
                BulkMailMessage.UpdateLastProcessDate(jb.MailMessageId);

                if (jb.Expired > 0)
                {
                    BulkMailLog.InfoFormat("DoJob _activeJob.Expired>0 {0}, will be set expired mailmessageID:{1}", jb.Expired, jb.MailMessageId);
                    MainSystem.Context.MailGateway.Mail.UpdateMessageAsExpired(jb.MailMessageId);
                    MainSystem.Context.MailGateway.Mail.UpdateMessageCategory(jb.MailMessageId, MessageCategory.Expired);
                }
                else if (jb.Sendings > 0)
                {
                    BulkMailLog.InfoFormat("DoJob _activeJob.Sendings>0 {0}, will SendRecipientTask mailmessageID:{1}", jb.Sendings, jb.MailMessageId);
                    DoSendRecipientTask(jb);
                }
                else if (jb.Processing == 0)
                {
                    BulkMailLog.InfoFormat("DoJob _activeJob.Processing=0 {0}, will UpdateMessageCategory mailmessageID:{1}", jb.Sendings, jb.MailMessageId);
                    MainSystem.Context.MailGateway.Mail.UpdateMessageCategory(jb.MailMessageId, MessageCategory.SentAndWaitReport);
                }
            }
        }
    }
}
