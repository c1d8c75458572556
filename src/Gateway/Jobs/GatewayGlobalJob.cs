using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SMSCenter.Gateway.Gateways;
using SMSCenter.IYSOrg;
using SMSCenter.NotificationManager;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Gateway.Jobs
{
    /// <summary>
    /// The driver of the gateways: every GlobalQueueCheckSecond it takes the active messages and
    /// hands them to their gateways (DoBulkJob, DoSSJob), at most GlobalJobThreadCount at a time;
    /// every ReportUpdaterSecond it has every gateway pull its reports (GetRecipientReport, empty
    /// in the gateways that pull none; CanRequestReports is false in those that pull them). While
    /// their switches are on, it also runs the address-list push and İYS jobs every
    /// GlobalQueueCheckSecond.
    /// </summary>
    public class GatewayGlobalJob : Service
    {
        private CancellationTokenSource cancellation;
        private Task[] loops;
        private readonly object iysOrgManagerJobTaskSynch = new object();

        protected override void start()
        {
            GatewayVariables variables = MainSystem.Context.Gateway.Variables;
            cancellation = new CancellationTokenSource();
            List<Task> started = new List<Task>();
            started.Add(loop(variables.GlobalQueueCheckSecond, sendActiveJobs));
            if (variables.IsGatewayReportingActive)
            {
                started.Add(loop(variables.ReportUpdaterSecond, requestReports));
            }
            if (variables.IsPushNotificationActive)
            {
                started.Add(loop(variables.GlobalQueueCheckSecond, new PushAddressListUpdates(Log).DoWork));
            }
            if (variables.IsIYSOrgActive)
            {
                started.Add(loop(variables.GlobalQueueCheckSecond, new IYSOrgManagement(Log, iysOrgManagerJobTaskSynch).DoWork));
            }
            loops = started.ToArray();
            base.start();
        }

        protected override void stop()
        {
            cancellation.Cancel();
            Task.WaitAll(loops);
            base.stop();
        }

        private Task loop(int seconds, Action work)
        {
            CancellationToken token = cancellation.Token;
            return Task.Run(() =>
            {
                while (!token.WaitHandle.WaitOne(TimeSpan.FromSeconds(seconds)))
                {
                    try
                    {
                        work();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("GatewayGlobalJob " + work.Method.DeclaringType.Name + "." + work.Method.Name, ex);
                    }
                }
            });
        }

        /// <summary>
        /// Very high priority messages (notifications, one-time passwords) go to their gateway as
        /// one single-shot job per gateway; the others go one bulk job per message while bulk
        /// sending is on. Expired and finished messages go through DoBulkJob, which archives them.
        /// </summary>
        private void sendActiveJobs()
        {
            GatewayProvider gateway = MainSystem.Context.Gateway;
            List<ActiveJob> jobs = gateway.Messages.GetActiveJobs(gateway.Variables.GlobalJobThreadCount);
            Func<ActiveJob, bool> finished = j => j.Expired > 0 || j.Sendings == 0;
            List<Action> work = new List<Action>();
            foreach (ActiveJob job in jobs.Where(j => finished(j) || (j.Priority != Messages.MessagePriority.VeryHigh && gateway.Variables.IsGatewayBulkSendingActive)))
            {
                GatewayBase target = gatewayOf(job.GatewayName, job.MessageId);
                if (target != null)
                {
                    work.Add(() => target.DoBulkJob(job));
                }
            }
            foreach (IGrouping<string, ActiveJob> group in jobs.Where(j => !finished(j) && j.Priority == Messages.MessagePriority.VeryHigh).GroupBy(j => j.GatewayName))
            {
                GatewayBase target = gatewayOf(group.Key, group.First().MessageId);
                if (target != null)
                {
                    ActiveSSJob singleShot = new ActiveSSJob { GatewayName = group.Key, ItemList = group.Select(j => takeAll(gateway, j)).ToList() };
                    work.Add(() => target.DoSSJob(singleShot));
                }
            }
            Parallel.Invoke(new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, gateway.Variables.GlobalJobThreadCount) }, work.ToArray());
        }

        private static ActiveSSJobItem takeAll(GatewayProvider gateway, ActiveJob job)
        {
            Messages.Message message = gateway.Messages.GetMessage(job.MessageId);
            return new ActiveSSJobItem { Messg = message, RecpList = gateway.Messages.GetRecipients(job, message, 100, 101, int.MaxValue, int.MaxValue).SelectMany(p => p).ToList() };
        }

        private GatewayBase gatewayOf(string name, int messageId)
        {
            GatewayBase target;
            if (!MainSystem.Context.Gateway.GatewayCollection.Gateways.TryGetValue(name ?? string.Empty, out target))
            {
                Log.WarnFormat("GatewayGlobalJob: gateway '{0}' of message {1} is not loaded.", name, messageId);
            }
            return target;
        }

        private void requestReports()
        {
            GatewayProvider gateway = MainSystem.Context.Gateway;
            GatewayBase[] reporting = gateway.GatewayCollection.Gateways.Values.ToArray();
            Parallel.ForEach(reporting, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, gateway.Variables.GlobalReportThreadCount) }, g => g.GetRecipientReport());
        }
    }
}
