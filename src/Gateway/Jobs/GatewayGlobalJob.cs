using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SMSCenter.Gateway.Gateways;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Gateway.Jobs
{
    /// <summary>
    /// The driver of the gateways: every GlobalQueueCheckSecond it takes the active messages and
    /// hands each to its gateway's DoBulkJob, at most GlobalJobThreadCount at a time; every
    /// ReportUpdaterSecond it asks the gateways that can request reports for them.
    /// </summary>
    public class GatewayGlobalJob : Service
    {
        private CancellationTokenSource cancellation;
        private Task[] loops;

        protected override void start()
        {
            GatewayVariables variables = MainSystem.Context.Gateway.Variables;
            cancellation = new CancellationTokenSource();
            List<Task> started = new List<Task>();
            if (variables.IsGatewayBulkSendingActive)
            {
                started.Add(loop(variables.GlobalQueueCheckSecond, sendActiveJobs));
            }
            if (variables.IsGatewayReportingActive)
            {
                started.Add(loop(variables.ReportUpdaterSecond, requestReports));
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
                        Log.Error("GatewayGlobalJob " + work.Method.Name, ex);
                    }
                }
            });
        }

        private void sendActiveJobs()
        {
            GatewayProvider gateway = MainSystem.Context.Gateway;
            List<ActiveJob> jobs = gateway.Messages.GetActiveJobs(gateway.Variables.GlobalJobThreadCount);
            Parallel.ForEach(jobs, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, gateway.Variables.GlobalJobThreadCount) }, job =>
            {
                GatewayBase target;
                if (gateway.GatewayCollection.Gateways.TryGetValue(job.GatewayName ?? string.Empty, out target))
                {
                    target.DoBulkJob(job);
                }
                else
                {
                    Log.WarnFormat("GatewayGlobalJob: gateway '{0}' of message {1} is not loaded.", job.GatewayName, job.MessageId);
                }
            });
        }

        private void requestReports()
        {
            GatewayProvider gateway = MainSystem.Context.Gateway;
            GatewayBase[] reporting = gateway.GatewayCollection.Gateways.Values.Where(g => g.CanRequestReports).ToArray();
            Parallel.ForEach(reporting, new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, gateway.Variables.GlobalReportThreadCount) }, g => g.GetRecipientReport());
        }
    }
}
