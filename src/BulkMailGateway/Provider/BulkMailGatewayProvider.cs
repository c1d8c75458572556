/*
 * Runs the bulk mail gateway service. On start it builds gateway objects from an XML file, returns
 * recipients left pending back to the sending queue, and launches two background loops that call
 * stored procedures on the mail database at configured intervals. Both loops and every gateway
 * share one CancellationTokenSource. Stop cancels it, stops the gateways, waits for both loops and
 * clears the gateway table. Start needs a fresh source and fresh tasks after a stop, because a
 * cancelled source stays cancelled and a Task can be started only once.
 */
using System.Collections.Generic;
using System;
using System.Threading;
using System.IO;
using System.Xml;
using System.Threading.Tasks;
using SMSCenter.SystemClasses;
using SMSCenter.SystemClasses.Services;
using SMSCenter.SystemClasses.Management.Consoles;
using SMSCenter.Utils;
using System.Transactions;
using System.Data.SqlClient;
using System.Data;
using System.Reflection;
using SMSCenter.BulkMailGateway.Gateways;
using SMSCenter.Gateway.Messages;

using log4net.Config;

using log4net;
using MySql.Data.MySqlClient;
using SMSCenter.Mail;

namespace SMSCenter.BulkMailGateway.Provider
{
    /// <summary>
    /// Settable properties for one mail message handled by a gateway, with recipient tallies kept
    /// as plain counts; the parameterless constructor leaves every value at its default.
    /// </summary>
    public class BulkMailActiveJob
    {
        public int MailMessageId { get; set; }
        public string GatewayName { get; set; }
        public MessagePriority Priority { get; set; }
        public DateTime LastProcessDate { get; set; }
        public int TotalRecipient { get; set; }
        public int Sendings { get; set; }
        public int Reportings { get; set; }
        public int Processing { get; set; }
        public int Expired { get; set; }
        public BulkMailActiveJob() { }
    }

    public class BulkMailGatewayProvider : Service
    {
        /// <summary>
        /// Holds the wait intervals both loops read (GlobalQueueCheckSecond,
        /// MoveToRecipientReportCheckSecond), loaded from bulkMailGatewayVariables.xml in the
        /// config folder.
        /// </summary>
        private readonly BulkMailGatewayVariables m_variables;
        public BulkMailGatewayVariables Variables { get { return m_variables; } }

        /// <summary>
        /// Gateways keyed by the name attribute from the gateway file. LoadMailGateways fills it on
        /// each start and stop empties it; its key list is what the global job sends to the
        /// database as the registered gateways.
        /// </summary>
        private readonly SerializableDictionary<string, BulkMailGatewayBase> mailGateways;
        public SerializableDictionary<string, BulkMailGatewayBase> MailGateways { get { return mailGateways; } }

        private readonly BulkMailProvider m_Mail;
        public BulkMailProvider Mail { get { return m_Mail; } }

        private readonly string mailGatewaysFile;
        private readonly ILog bulkMailLog;

        /// <summary>
        /// Shared by both loops and handed to every gateway's constructor. Start replaces it only
        /// after it has been cancelled, so gateways loaded afterwards get the live source.
        /// </summary>
        public CancellationTokenSource FThreadCancelationTokenSource;

        public ILog BulkMailLog { get { return bulkMailLog; } }
        public readonly object MailRecipientsLock;

        /// <summary>
        /// Created unstarted in the constructor and again in start after a stop; start calls Start
        /// on it, and stop waits on it.
        /// </summary>
        private Task FGlobalGatewayJob;
        /// <summary>
        /// The global loop sleeps with Monitor.Wait on this object, so a Pulse on it under the lock
        /// cuts the current interval short.
        /// </summary>
        private readonly object FGlobalGatewayJobTaskSynch;

        private Task FRecipientMoverJob;
        private readonly object FRecipientMoverJobTaskSynch;

        #region Init

        public BulkMailGatewayProvider()
        {
            bulkMailLog = SMSCenter.SystemClasses.LogManager.BulkMailLog;

            m_Mail = new BulkMailProvider();
            FGlobalGatewayJobTaskSynch = new object();
            FRecipientMoverJobTaskSynch = new object();
            MailRecipientsLock = new object();
            m_variables = new BulkMailGatewayVariables(Path.Combine(MainSystem.Context.Paths.Config, "bulkMailGatewayVariables.xml"));
            mailGatewaysFile = Path.Combine(MainSystem.Context.Paths.Config, "bulkMailgateways.xml");
            mailGateways = new SerializableDictionary<string, BulkMailGatewayBase>();
            FThreadCancelationTokenSource = new CancellationTokenSource();
            FGlobalGatewayJob = new Task(DoGlobalMailGatewayJob);
            FRecipientMoverJob = new Task(MoveToRecipientReportJob);
        }

        protected override void start()
        {
            base.start();
            // A start after a stop gets a new cancellation source for the reloaded gateways and new jobs.
            if (FThreadCancelationTokenSource.IsCancellationRequested)
            {
                FThreadCancelationTokenSource = new CancellationTokenSource();
                FGlobalGatewayJob = new Task(DoGlobalMailGatewayJob);
                FRecipientMoverJob = new Task(MoveToRecipientReportJob);
            }
            // Gateways are loaded and started before the rollback and before the loops run, so the
            // first global pass already sends their names. If the gateway file can't be loaded,
            // the exception leaves start before either loop is started.
            LoadMailGateways();
            RollbackPendingMessages();
            FGlobalGatewayJob.Start(); 
            FRecipientMoverJob.Start();
        }

        protected override void stop()
        {
            // Cancelling first makes both loops leave at their next check. The cancel does not
            // wake a loop sitting in Monitor.Wait, so the waits below can last up to the rest of
            // its interval.
            FThreadCancelationTokenSource.Cancel();
            // Gateways are stopped while the loops may still be finishing their last pass;
            // TryGetValue with the null check skips any entry whose value is null.
            foreach (string key in MailGateways.Keys)
            {
                BulkMailGatewayBase g;
                MailGateways.TryGetValue(key, out g);
                if (g != null)
                {
                    g.Stop();
                }
            }
            Task.WaitAll(new[] { FGlobalGatewayJob });
            Task.WaitAll(new[] { FRecipientMoverJob });
            // Clearing the table after both loops have ended lets the next start add the same
            // names again from the file.
            RemoveMailGateways();
            base.stop();
        }

        /// <summary>
        /// Each gateway built from the file is added under its name and started straight away, in
        /// file order.
        /// </summary>
        private void LoadMailGateways()
        {
            foreach (BulkMailGatewayBase o in GetAllBulkMailGateway(mailGatewaysFile))
            {
                mailGateways.Add(o.Name, o);
                o.Start();
            }
        }

        private void RemoveMailGateways()
        {
            mailGateways.Clear();
        }

        /// <summary>
        /// Reads every /mailGateways/mailGateway node: the name and type attributes, plus one
        /// setting per child node keyed by the child's node name with its inner text as the value.
        /// The type is looked up by full name in the calling assembly and built through its
        /// (string, IDictionary&lt;string,string&gt;, CancellationTokenSource) constructor, which
        /// gets the current shared source. A node that can't be read or built is logged and
        /// skipped, so the result holds only the gateways that succeeded, possibly none.
        /// </summary>
        private BulkMailGatewayBase[] GetAllBulkMailGateway(string mailGatewayFilePath)
        {
            XmlDocument xml = new XmlDocument();
            // Load sits outside the try, so a missing or malformed file throws to the caller
            // instead of yielding an empty array.
            xml.Load(mailGatewayFilePath);
            var gatewayList = new SerializableList<BulkMailGatewayBase>();
            try
            {
                var gatewayNodeList = xml.SelectNodes("/mailGateways/mailGateway");
                foreach (XmlNode gatewayNode in gatewayNodeList)
                {
                    string name = null, typeStr = null;
                    IDictionary<string, string> settings;
                    try
                    {
                        if (gatewayNode.Attributes["name"] != null)
                        {
                            name = gatewayNode.Attributes["name"].Value;
                        }
                        if (gatewayNode.Attributes["type"] != null)
                        {
                            typeStr = gatewayNode.Attributes["type"].Value;
                        }
                        settings = new SerializableDictionary<string, string>();
                        foreach (XmlNode setting in gatewayNode.ChildNodes)
                        {
                            // A repeated child name makes Add throw, which sends the whole node to
                            // the catch below and skips it.
                            settings.Add(setting.Name, setting.InnerText);
                        }
                    }
                    catch (Exception ex)
                    {
                        BulkMailLog.Warn(String.Format("EX BulkMailGatewayprovider: BulkMailGateway configuration couldn't be read from xml node '{0}'.", gatewayNode.InnerXml), ex);
                        continue;
                    }

                    try
                    {
                        // A missing type attribute, a type name not found in that assembly, or a
                        // type without this exact constructor all throw here. The catch logs the
                        // name and type and moves on to the next node.
                        var gateway = (BulkMailGatewayBase)Assembly.GetCallingAssembly()
                                                                  .GetType(typeStr)
                                                                  .GetConstructor(new Type[] { typeof(string), typeof(IDictionary<string, string>), typeof(CancellationTokenSource) })
                                                                  .Invoke(new object[] { name, settings, FThreadCancelationTokenSource });
                        gatewayList.Add(gateway);
                        BulkMailLog.DebugFormat("OK BulkMailGatewayprovider: Gateway '{0}' has been added. Type: {1}.", name, typeStr);
                    }
                    catch (Exception ex)
                    {
                        BulkMailLog.Warn(String.Format("EX BulkMailGatewayprovider: An error occurred while creating gateway '{0}'. Type: '{1}'.", name, typeStr), ex);
                    }
                }
            }
            catch (Exception ex)
            {
                BulkMailLog.Warn("EX BulkMailGatewayprovider: An error occurred while loading gateways.", ex);
            }
            return gatewayList.ToArray();
        }

        #endregion

        #region Canceled Action

        /// <summary>
        /// Runs the rollback stored procedure once, with no parameters, and logs the message and
        /// recipient ids of each returned row. Start calls it before the loops begin, so it never
        /// overlaps them at startup.
        /// </summary>
        public void RollbackPendingMessages()
        {
            var dataSet = MainSystem.Context.Databases.Mail.ExecuteDataTable("GlobalMailGatewayJob_RollbackPendingMessages", CommandType.StoredProcedure, null);
            foreach (DataRow row in dataSet.Rows)
            {
                BulkMailLog.InfoFormat("OK jobprovider: Previously queued recipients are returned in sending queue back. MessageId {0}, RecipientId {1}",
                    row["MailMessageId"], row["MailRecipientId"]);
            }
        }

        #endregion

        #region GlobalMailGatewayJob Definition

        void DoGlobalMailGatewayJob()
        {
            // The token is checked only here, at the top of each pass.
            while (!FThreadCancelationTokenSource.IsCancellationRequested)
            {
                try
                {
                    BulkMailLog.Info("BulkMailGatewayProvider DoGlobalMailGatewayJob runs");
                    // Names are joined with ',' and the same separator goes in @Splitter. For
                    // gateways A and B the parameter is "A,B"; with no gateways loaded it is an
                    // empty string.
                    var registeredMailGateways = string.Join(",", mailGateways.Keys);
                    var dataSet =
                        MainSystem.Context.Databases.Mail.ExecuteDataTable("GlobalMailGatewayJob_UpdateNoGateways",
                                                                       CommandType.StoredProcedure, new[]
                                                                                                              {
                                                                                                                  new SqlParameter("@RegisteredMailGateways",
                                                                                                                                   registeredMailGateways),
                                                                                                                  new SqlParameter("@Splitter", ","),
                                                                                                                  new SqlParameter("@From",100),
                                                                                                                  new SqlParameter("@StatusId",(int)BulkMailRecipientStatus.Status.PROGRESSING)
                                                                                                              });

                    // Each returned row is logged as a recipient set to the PROGRESSING status id
                    // passed above.
                    foreach (DataRow row in dataSet.Rows)
                    {
                        BulkMailLog.InfoFormat("OK GlobalMailGatewayJob worked. MailRecipientId {0}, Status updated to {1}  ",
                            row["MailRecipientId"],(int)BulkMailRecipientStatus.Status.PROGRESSING);
                    }

                    lock (FGlobalGatewayJobTaskSynch)
                    {
                        // Waits GlobalQueueCheckSecond seconds between passes; when the wait times
                        // out, the loop goes back to its cancellation check.
                        Monitor.Wait(FGlobalGatewayJobTaskSynch, TimeSpan.FromSeconds(Variables.GlobalQueueCheckSecond));
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the loop carries on. An exception thrown before the
                    // wait skips it, so the next pass starts at once.
                    BulkMailLog.Error("Fatal Exception, GlobalMailGatewayJob catches exception", ex);
                }
            }

        }



        #endregion

        #region MoveToRecipientReportJob Definition

        /// <summary>
        /// Same loop shape as the global job. It calls
        /// GlobalMailGatewayJob_MoveToRecipientReportJob with no parameters, logs each
        /// MailMessageId returned, then waits MoveToRecipientReportCheckSecond seconds on its own
        /// lock object. It repeats until cancellation is seen at the top of a pass.
        /// </summary>
        public void MoveToRecipientReportJob()
        {
            while (!FThreadCancelationTokenSource.IsCancellationRequested)
            {
                try
                {
                    BulkMailLog.Info("BulkMailGatewayProvider MoveToRecipientReportJob runs");
                    var dataSet =
                        MainSystem.Context.Databases.Mail.ExecuteDataTable("GlobalMailGatewayJob_MoveToRecipientReportJob",
                                                                       CommandType.StoredProcedure, new SqlParameter[] {});

                    foreach (DataRow row in dataSet.Rows)
                    {
                        BulkMailLog.InfoFormat("OK MoveToRecipientReportJob worked. MailMessageId {0} ",
                            row["MailMessageId"]);
                    }

                    lock (FRecipientMoverJobTaskSynch)
                    {
                        Monitor.Wait(FRecipientMoverJobTaskSynch, TimeSpan.FromSeconds(Variables.MoveToRecipientReportCheckSecond));
                    }
                }
                catch (Exception ex)
                {
                    BulkMailLog.Error("Fatal Exception, MoveToRecipientReportJob catches exception", ex);
                }
            }
        }
        #endregion
    }
}
