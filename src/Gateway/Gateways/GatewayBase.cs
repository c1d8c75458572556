/*
 * Defines the shared base for SMS gateways. It reads batching limits from a gateway's
 * configuration, routes queued jobs to the subclass's abstract send methods, and requeues
 * recipients when a send throws. DoBulkJob decides per job whether to expire, send or archive.
 * Sending goes through DoSendRecipientTask, which fetches the message, splits its recipients into
 * packets and runs each packet on its own task via DoSendRecipientBulk. DoSSJob hands a whole
 * ActiveSSJob to SendRecipientSS. Jobs check the shared cancellation source, and SmppGateway
 * instances must also pass a connection check first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.Gateway.Gateways.Internals;
using SMSCenter.SystemClasses;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Users.Configs;

namespace SMSCenter.Gateway.Gateways
{
    public abstract class GatewayBase : Service
    {
        /// <summary>
        /// Fallback of 1 for a missing or non-integer value: the message limits use this one, and
        /// the report limits use the next.
        /// </summary>
        public const int DEFAULT_MESSAGE_PER_PACKET = 1;
        public const int DEFAULT_REPORT_PER_PACKET = 1;

        /// <summary>
        /// Read once in the constructor and passed to GetRecipients to size recipient packets;
        /// being readonly, a config change takes effect only when the gateway is rebuilt.
        /// </summary>
        protected readonly int messagePerPacket;
        protected readonly int messagePerJob;
        protected readonly int reportPerPacket;
        protected readonly int reportPerJob;
        /// <summary>
        /// Raw key/value pairs from the gateway's XML node; subclasses read their own keys from it.
        /// </summary>
        protected readonly IDictionary<string, string> config;
        /// <summary>
        /// Supplied by the owning collection and shared by every gateway it builds, so one Cancel
        /// stops new work in all of them.
        /// </summary>
        public readonly CancellationTokenSource FThreadCancelationTokenSource;

        public abstract bool CanRequestReports { get; }
        public abstract void SendRecipientBulk(Message message, ICollection<Recipient> recipients);
        public abstract void SendRecipientSS(ActiveSSJob activeJob);
        public abstract void SetCreditResult(UserSettingsTcell userSettingsTcell);
        public abstract void GetRecipientReport();

        public int MessagePerPacket
        {
            get { return messagePerPacket; }
        }
        public int MessagePerJob
        {
            get { return messagePerJob; }
        }

        public int ReportPerPacket
        {
            get { return reportPerPacket; }
        }
        public int ReportPerJob
        {
            get { return reportPerJob; }
        }

        /// <summary>
        /// Each limit is parsed on its own. A missing key or a value int.TryParse rejects leaves 1,
        /// e.g. messageperpacket "abc" gives 1 while messageperjob "50" gives 50.
        /// </summary>
        protected GatewayBase(string name, IDictionary<string, string> config, CancellationTokenSource cancelationTokenSource)
            : base(name, name)
        {
            this.config = config;

            // messagePerPacket
            if (!this.config.ContainsKey("messageperpacket") || !int.TryParse(this.config["messageperpacket"], out messagePerPacket))
            {
                messagePerPacket = DEFAULT_MESSAGE_PER_PACKET;
            }

            // messagePerJob
            if (!this.config.ContainsKey("messageperjob") || !int.TryParse(this.config["messageperjob"], out messagePerJob))
            {
                messagePerJob = DEFAULT_MESSAGE_PER_PACKET;
            }

            // reportPerPacket
            if (!this.config.ContainsKey("reportperpacket") || !int.TryParse(this.config["reportperpacket"], out reportPerPacket))
            {
                reportPerPacket = DEFAULT_REPORT_PER_PACKET;
            }

            // reportPerJob
            if (!this.config.ContainsKey("reportperjob") || !int.TryParse(this.config["reportperjob"], out reportPerJob))
            {
                reportPerJob = DEFAULT_REPORT_PER_PACKET;
            }

            FThreadCancelationTokenSource = cancelationTokenSource;
        }

        /// <summary>
        /// The checks are ordered: an expired job is archived as expired even if sendings remain, a
        /// non-expired job with pending sendings is sent, and one with neither is just archived.
        /// Nothing happens once cancellation is requested.
        /// </summary>
        public void DoBulkJob(object activeJob)
        {
            #region DoJob
            if (!FThreadCancelationTokenSource.IsCancellationRequested)
            {
                ActiveJob _activeJob = activeJob as ActiveJob;

                if (_activeJob.Expired > 0)
                {
                    Log.InfoFormat("GatewayGlobalJob DoBulkJob _activeJob.Expired > 0");
                    MainSystem.Context.Gateway.Messages.UpdateMessageAsExpired(_activeJob.MessageId);
                    MainSystem.Context.Gateway.Messages.UpdateMessageCategory(_activeJob.MessageId,MessageCategory.Archive);
                    return;
                }
                if (_activeJob.Sendings > 0)
                {
                    Log.InfoFormat("GatewayGlobalJob DoBulkJob _activeJob.Sendings > 0");
                    DoSendRecipientTask(_activeJob);
                    return;
                }
                Log.InfoFormat("GatewayGlobalJob DoBulkJob UpdateMessageCategory");
                MainSystem.Context.Gateway.Messages.UpdateMessageCategory(_activeJob.MessageId, MessageCategory.Archive);
            }
           
            #endregion
        }
        /// <summary>
        /// For SmppGateway only, this polls CheckConnection every 30 seconds and blocks the calling
        /// thread until the check succeeds or cancellation is requested. SendRecipientSS is then
        /// called in either case. Exceptions are logged and not rethrown.
        /// </summary>
        public void DoSSJob(object activeJob)
        {
            #region DoJob
            try
            {
                if (GetType() == typeof(SmppGateway))
                {
                    while (!FThreadCancelationTokenSource.IsCancellationRequested)
                    {
                        if (((SmppGateway)this).CheckConnection())
                            break;

                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(30));
                    }
                }

                SendRecipientSS((ActiveSSJob)activeJob);
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("ERROR jobprovider: An error occurred while sending SS messages. MessageId: {0} GatewayName: '{1}'.", 0,
                    ((ActiveSSJob)activeJob).GatewayName), ex);
            }
            #endregion
        }
        public void DoSendRecipientTask(ActiveJob activeJob)
        {
            Message _message;

            // Unlike DoSSJob, an SmppGateway that fails its connection check returns at once,
            // without sending or requeueing.
            if (GetType() == typeof(SmppGateway))
            {
                if (!((SmppGateway)this).CheckConnection()) return;
            }

            try
            {
                _message = MainSystem.Context.Gateway.Messages.GetMessage(activeJob.MessageId);
                Log.InfoFormat("GatewayGlobalJob DoSendRecipientTask GotMessage MsgId: " + activeJob.MessageId.ToString());
                // Recipients come back already split into packets sized by messagePerPacket and
                // messagePerJob.
                ICollection<ICollection<Recipient>> recipientsPackets = MainSystem.Context.Gateway.Messages.GetRecipients(activeJob, _message, 100, 101, messagePerPacket, messagePerJob);
                Log.InfoFormat("GatewayGlobalJob DoSendRecipientTask GotRecipients MsgId: " + activeJob.MessageId.ToString());

                List<Task> taskList = new List<Task>();
                // One task per packet. Once cancellation is requested no further packets are
                // started, but those already running are still awaited below.
                foreach (var _recipientsPacket in recipientsPackets)
                {
                    if (FThreadCancelationTokenSource.IsCancellationRequested)
                        break;
                    Task _task = Task.Factory.StartNew(() => { DoSendRecipientBulk(_message, _recipientsPacket, activeJob.GatewayName); });
                    taskList.Add(_task);
                }

                // Blocks until every started packet finishes; DoSendRecipientBulk catches send
                // errors itself, so one failing packet does not stop the others.
                Task.WaitAll(taskList.ToArray());

            }
            catch (Exception ex)
            {
                Log.Error(string.Format("ERROR jobprovider: An error occurred while sending messages. MessageId: {0} GatewayName: '{1}'.", activeJob.MessageId,
                    activeJob.GatewayName), ex);
            }
        }

        /// <summary>
        /// Whatever SendRecipientBulk throws, the packet goes back to RequeuProcessingMessages
        /// under the same message and gateway name; the three catches differ only in their log
        /// text.
        /// </summary>
        private void DoSendRecipientBulk(Message _message, ICollection<Recipient> _recipientsPacket, string gatewayName)
        {
            try
            {
                SendRecipientBulk(_message, _recipientsPacket);
            }
            catch (SMSCenter.SystemClasses.GatewayException gwEx)
            {
                Log.Warn("Connection cannot be established to send messages", gwEx);
                MainSystem.Context.Gateway.Messages.RequeuProcessingMessages(_message.MessageId, gatewayName, _recipientsPacket);
            }
            catch(SMSCenter.SystemClasses.ItemNotFoundException inf)
            {
                Log.Warn("ItemNotFoundException MessageId:" + _message.MessageId.ToString(), inf);
                MainSystem.Context.Gateway.Messages.RequeuProcessingMessages(_message.MessageId, gatewayName, _recipientsPacket);
            }
            catch (Exception ctEx)
            {
                Log.Warn("Unknown Exception probably connection closed.", ctEx);
                MainSystem.Context.Gateway.Messages.RequeuProcessingMessages(_message.MessageId, gatewayName, _recipientsPacket);
            }
        }

        /// <summary>
        /// Maps a report step to the time of the next status request. Step 3 gives now + 45 minutes
        /// and step 11 gives now + 690 minutes (11.5 hours). Any step above 12 gets the 5-minute
        /// default, the same as step 0.
        /// </summary>
        public DateTime GetRequestReportDate(DateTime _now, byte reportStep)
        {
            switch (reportStep)
            {
                case 0:
                    return _now.AddMinutes(5);
                case 1:
                    return _now.AddMinutes(20);
                case 2:
                    return _now.AddMinutes(20);
                case 3:
                    return _now.AddMinutes(45);
                case 4:
                    return _now.AddMinutes(90);
                case 5:
                    return _now.AddHours(3);
                case 6:
                    return _now.AddHours(6);
                case 7:
                    return _now.AddHours(12);
                case 8:
                    return _now.AddHours(12);
                case 9:
                    return _now.AddHours(12);
                case 10:
                    return _now.AddHours(12);
                case 11:
                    return _now.AddMinutes(690);
                case 12:
                    return _now.AddMinutes(30);
            }
            return _now.AddMinutes(5);
        }
    }
}
