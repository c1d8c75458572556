/*
 * Pushes bulk-mail recipients from the local mail database into a remote MySQL outbox. For each
 * active job, DoSendRecipientTask makes sure the message exists remotely once
 * (CreateRemoteMessage) and that its test recipients are inserted once. It then claims a pack of
 * recipients under a new Guid, writes the pack to a file under the BulkMail path, bulk-loads that
 * file into the outbox and marks the pack OnRemote. Shared locks on the Mail context serialize
 * each stage across jobs that run at the same time. On failure, a claimed pack is reset to Wait or
 * to ErrorOnSending depending on the exception type.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MySql.Data.MySqlClient;
using SMSCenter.Gateway.Messages;
using SMSCenter.Mail;
using SMSCenter.SystemClasses;
using MySql.Data;
using SMSCenter.BulkMailGateway.Provider;


namespace SMSCenter.BulkMailGateway.Gateways.GarterixMailGateway
{
    public class GarterixBulkMailGateway : BulkMailGatewayBase
    {
        public GarterixBulkMailGateway(string name,
                                    System.Collections.Generic.IDictionary<string, string> config,
                                    CancellationTokenSource cancellationTokenSource)
            : base(name, config, cancellationTokenSource)
        { }

        /// <summary>
        /// Inserts the message row remotely, then reads its MessageID back by RefID, which holds
        /// the local MailMessageId as text. Returns 0 when no row matches or MessageID is null, and
        /// callers treat 0 as failure. If several rows share the RefID, the first row the reader
        /// returns wins.
        /// </summary>
        public int CreateRemoteMessage(BulkMailMessage message)
        {
            // The remote account id comes from the local bulk mail user record of the message's
            // MailUserId.
            int _remoteClientAccountId = MainSystem.Context.MailGateway.Mail.BulkMailUser_Read(message.MailUserId).RemoteAccountId;
            int _remoteMessageId = 0;

            int _affectedCount = MainSystem.Context.Databases.GarterixMail.ExecuteNonQuery(
                @" INSERT INTO clients.1395_messages (MsgFrom,MsgSubject,HTMLLink, AccountId, RefID) 
                   VALUES (@MessageFrom, @MessageSubject, @HtmlLink, @AccountId, @RefId);",
            System.Data.CommandType.Text,
            new MySqlParameter[]
            {
                new MySqlParameter("@MessageFrom", message.SenderAddress),
                new MySqlParameter("@MessageSubject",  message.Subject),
                new MySqlParameter("@HtmlLink",message.MailLink),
                new MySqlParameter("@AccountId",  _remoteClientAccountId),
                new MySqlParameter("@RefId",  message.MailMessageId.ToString())
            });


            BulkMailLog.InfoFormat("GarterixBulkMailGateway CreateRemoteMessage _affectedCount:{0}", _affectedCount);

            // The new id is fetched with a separate SELECT keyed on RefID, not taken from the
            // INSERT.
            MainSystem.Context.Databases.GarterixMail.ExecuteReader("SELECT MessageID FROM clients.1395_messages WHERE RefID = @RefId",
                System.Data.CommandType.Text,
                System.Data.CommandBehavior.CloseConnection,
                 new MySqlParameter[] 
                {
                    new MySqlParameter("@RefId", message.MailMessageId.ToString())
                }, (_reader) =>
                {
                    if (_reader.Read())
                    {
                        // The (int) cast unboxes, so it succeeds only if the provider returns the
                        // column as a boxed Int32.
                        _remoteMessageId = _reader["MessageID"] == DBNull.Value ? 0 : (int)_reader["MessageID"];
                    }
                }
             );

            BulkMailLog.InfoFormat("GarterixBulkMailGateway CreateRemoteMessage remoteMsgId:{0}", _remoteMessageId);

            return _remoteMessageId;
        }

        /// <summary>
        /// Moves one pack through two local stored procedures. The first copies the pack's
        /// WaitSending recipients to the remote message; the second moves the same pack from
        /// WaitSending to OnRemote.
        /// </summary>
        public void SendRecipients(int remoteMessageId, BulkMailMessage message, Guid packGuid)
        {
            BulkMailLog.InfoFormat("GarterixBulkMailGateway SendRecipients start Pack :{0}", packGuid);
            int _affectedCount = MainSystem.Context.Databases.Mail.ExecuteNonQueryTimeoutless("BulkMailRecipient_InsertPackToRemote",
                System.Data.CommandType.StoredProcedure,
                new System.Data.SqlClient.SqlParameter[] 
                {
                    new System.Data.SqlClient.SqlParameter("@RemoteMessageId", remoteMessageId),
                    new System.Data.SqlClient.SqlParameter("@PackGuid", packGuid),
                    new System.Data.SqlClient.SqlParameter("@FromStatus", RecipientStatus.WaitSending)
                });

            BulkMailLog.InfoFormat("GarterixBulkMailGateway SendRecipients end Pack :{0}", packGuid);

            // Runs only after the copy returns; if the copy throws, the pack stays in WaitSending.
            _affectedCount = MainSystem.Context.Databases.Mail.ExecuteNonQueryTimeoutless("BulkMailRecipient_UpdatePackOnRemote",
                System.Data.CommandType.StoredProcedure,
                new System.Data.SqlClient.SqlParameter[] 
                {
                    new System.Data.SqlClient.SqlParameter("@PackGuid", packGuid),
                    new System.Data.SqlClient.SqlParameter("@FromStatus", RecipientStatus.WaitSending),
                    new System.Data.SqlClient.SqlParameter("@ToStatus",RecipientStatus.OnRemote)
                });

            BulkMailLog.InfoFormat("GarterixBulkMailGateway SendRecipients update Pack OnRemote :{0}", packGuid);
        }

        public override void DoSendRecipientTask(BulkMailActiveJob activeJob)
        {
            if (FThreadCancelationTokenSource.IsCancellationRequested == false)
            {
                // Stays Empty until a pack is claimed, so the catch blocks reset recipient
                // statuses only when a pack exists.
                Guid packGuid = Guid.Empty;

                try
                {
                    BulkMailMessage _message = MainSystem.Context.MailGateway.Mail.BulkMailMessage_Read(activeJob.MailMessageId);
                    int _remoteMsgId = _message.RemoteMessageId;
                    // Double-checked: a cheap read happens outside the lock, then a re-read inside
                    // MailMessageLock, so two jobs for the same message cannot both create a
                    // remote message.
                    if (_remoteMsgId == 0)
                    {
                        lock (MainSystem.Context.MailGateway.Mail.MailMessageLock)
                        {
                            _message = MainSystem.Context.MailGateway.Mail.BulkMailMessage_Read(activeJob.MailMessageId);
                            _remoteMsgId = _message.RemoteMessageId;
                            if (_remoteMsgId == 0)
                            {
                                _remoteMsgId = CreateRemoteMessage(_message);
                                if (_remoteMsgId == 0)
                                {
                                    BulkMailLog.InfoFormat("BulkMail DoSendRecipientTask-2 remote message not created :'{0}'", _message.MailMessageId);
                                    // Returning here leaves the local RemoteMessageId at 0, so the
                                    // next run for this job tries to create the remote message
                                    // again.
                                    return;
                                }
                                _message.UpdateRemoteMessageId(_remoteMsgId);
                                BulkMailLog.InfoFormat("BulkMail DoSendRecipientTask-2 remote message created :'{0}'", _remoteMsgId);
                            }
                        }
                    }

                    // Same double-check pattern under MailTestMessageLock, so test rows are
                    // inserted once per message.
                    if (_message.IsTestSent == false)
                    {
                        lock (MainSystem.Context.MailGateway.Mail.MailTestMessageLock)
                        {
                            _message = MainSystem.Context.MailGateway.Mail.BulkMailMessage_Read(activeJob.MailMessageId);
                            if (_message.IsTestSent == false)
                            {
                                CreateTestRecipient(_remoteMsgId, _message.TestAddresses);
                                // The flag is set only after all inserts succeed. If
                                // CreateTestRecipient throws partway, the flag stays false and the
                                // next run inserts every address again, including those already
                                // inserted.
                                _message.UpdateIsTestSent();
                                BulkMailLog.InfoFormat("BulkMail DoSendRecipientTask-3 remote test recipients created :'{0}'", _remoteMsgId);
                            }
                        }
                    }

                    packGuid = Guid.NewGuid();
                    int count = 0;
                    lock (MainSystem.Context.MailGateway.Mail.MailRecipientLock)
                    {
                        // Under MailRecipientLock the call takes Wait as the source status,
                        // WaitSending as the target, mailPerPack as the size and packGuid as the
                        // tag. Holding the lock keeps concurrent jobs from claiming the same rows.
                        // A count of 0 ends the run without writing a file.
                        count = MainSystem.Context.MailGateway.Mail.BulkMailRecipient_CreatePackOnQueu(_message.MailMessageId,
                            RecipientStatus.Wait, RecipientStatus.WaitSending, mailPerPack, packGuid, _message.IsTest);
                        BulkMailLog.InfoFormat("BulkMail DoSendRecipientTask-4 packGuid:'{0}', affectedCount:'{1}'", packGuid, count);
                    }

                    if (count > 0)
                    {
                        // The file name is the pack Guid plus ".csv", so two packs never write to
                        // the same file.
                        string fulFilePath = System.IO.Path.Combine(MainSystem.Context.Paths.BulkMail, packGuid.ToString()) + ".csv";
                        MainSystem.Context.MailGateway.Mail.BulkMailRecipient_CreatePackFile(_remoteMsgId,
                            RecipientStatus.WaitSending, fulFilePath, packGuid, _message.IsTest);
                        // If no file was produced, the pack's recipients stay in WaitSending and
                        // no status reset happens.
                        if (File.Exists(fulFilePath))
                        {
                            // SendMailLock lets only one bulk load run at a time across all jobs
                            // that share this Mail context.
                            lock (MainSystem.Context.MailGateway.Mail.SendMailLock)
                            {
                                CreateBulkRecipients(_message, fulFilePath);
                                BulkMailLog.InfoFormat("BulkMail DoSendRecipientTask-5 update bulk recipients created {0}", packGuid);
                            }
                            // The pack is marked OnRemote only after the load returns without
                            // throwing; a failed load goes to the catch blocks instead.
                            MainSystem.Context.MailGateway.Mail.BulkMailRecipient_UpdateRecipientStatusAsSent(RecipientStatus.WaitSending, RecipientStatus.OnRemote, packGuid);
                            BulkMailLog.InfoFormat("BulkMail DoSendRecipientTask-5 update recipients as sent {0}", packGuid);
                        }
                    }
                }
                catch (MySqlException _mysqlEx)
                {
                    // A MySQL error puts the pack back to Wait, the status the claim step reads
                    // from, so a later run can claim those recipients again.
                    BulkMailLog.Warn(@"Connection is broken, recipients will be requeued guid:" + packGuid.ToString(), _mysqlEx);
                    if (packGuid != Guid.Empty)
                    {
                        MainSystem.Context.MailGateway.Mail.BulkMailRecipient_UpdateStatusProcessingRecipients(packGuid, RecipientStatus.Wait);
                    }
                }
                catch (GatewayException _gEx)
                {
                    // A GatewayException sets ErrorOnSending. The claim step reads only Wait, so
                    // these recipients are not picked up again by DoSendRecipientTask.
                    BulkMailLog.Warn("Connection cannot be established to send messages", _gEx);
                    if (packGuid != Guid.Empty)
                    {
                        MainSystem.Context.MailGateway.Mail.BulkMailRecipient_UpdateStatusProcessingRecipients(packGuid, RecipientStatus.ErrorOnSending);
                    }
                }
                catch (Exception _e)
                {
                    // Exceptions raised before a pack is claimed, for example while reading the
                    // message, are only logged.
                    BulkMailLog.Warn(@"Unknown Exception probably connection closed.", _e);
                    if (packGuid != Guid.Empty)
                    {
                        MainSystem.Context.MailGateway.Mail.BulkMailRecipient_UpdateStatusProcessingRecipients(packGuid, RecipientStatus.ErrorOnSending);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one remote outbox row per address, flagged as a test and stamped with the remote
        /// NOW(). GlobalTestAddress only appears in the log line. An empty list inserts nothing,
        /// and each insert is its own statement, so a failure partway leaves the earlier rows in
        /// place.
        /// </summary>
        private void CreateTestRecipient(int remoteMsgId, System.Collections.Generic.List<string> testAddressLst)
        {
            string _globalTestAddresses = MainSystem.Context.MailGateway.Variables.GlobalTestAddress;

            foreach (var _item in testAddressLst)
            {
                MainSystem.Context.Databases.GarterixMail.ExecuteNonQuery(
                 @" INSERT INTO clients.1395_outbox (MessageID,EMail,ThisIsATest,JobTime) 
                       VALUES (@RemoteMessageId,@EmailAddr,'ON',NOW());",
                System.Data.CommandType.Text,
                new MySqlParameter[]
                {
                   new MySqlParameter("@RemoteMessageId", remoteMsgId),
                   new MySqlParameter("@EmailAddr",  _item)
                });
            }
            BulkMailLog.InfoFormat("GarterixBulkMailGateway CreateTestRecipient remoteMsgId:'{0}' _globalTestAddresses:{1}",
                remoteMsgId, _globalTestAddresses);
        }

        /// <summary>
        /// Streams the pack file into the remote outbox as a LOAD DATA LOCAL load, in which the
        /// client reads the file. Test packs use tab separators, "\n" line ends and six columns
        /// including ThisIsATest and JobTypeIndex. Live packs use ";" separators, "\r\n" line ends
        /// and five columns ending in JobTime. The file must match the layout
        /// BulkMailRecipient_CreatePackFile wrote for the same IsTest value.
        /// </summary>
        private void CreateBulkRecipients(BulkMailMessage message, string fullFilePath)
        {
            int _affectedCount = 0;
            if (message.IsTest)
            {
                MySqlBulkLoader _bulkLoader = new MySqlBulkLoader(MainSystem.Context.Databases.GarterixMail.GetConnection());
                _bulkLoader.TableName = "1395_outbox";
                _bulkLoader.FieldTerminator = "\t";
                _bulkLoader.LineTerminator = "\n";

                _bulkLoader.Local = true;
                _bulkLoader.FileName = fullFilePath;
                // Zero lines are skipped, so the file must not start with a header row.
                _bulkLoader.NumberOfLinesToSkip = 0;
                _bulkLoader.Columns.AddRange(new string[] { "MessageId", "Email", "ThisIsATest", "JobTypeIndex", "Parameters", "UniqueID" });
                // Int32.MaxValue seconds effectively removes the command timeout, so a large pack
                // is not cut off mid-load.
                _bulkLoader.Timeout = Int32.MaxValue;
                _affectedCount = _bulkLoader.Load();
                BulkMailLog.InfoFormat("GarterixBulkMailGateway CreateBulkRecipients TEST fullFilePath:'{0}' affectedC:{1}",
                                        fullFilePath, _affectedCount);
            }
            else
            {
                MySqlBulkLoader _bulkLoader = new MySqlBulkLoader(MainSystem.Context.Databases.GarterixMail.GetConnection());
                _bulkLoader.TableName = "1395_outbox";
                _bulkLoader.FieldTerminator = ";";
                _bulkLoader.LineTerminator = "\r\n";

                _bulkLoader.Local = true;
                _bulkLoader.FileName = fullFilePath;
                _bulkLoader.NumberOfLinesToSkip = 0;
                _bulkLoader.Columns.AddRange(new string[] { "MessageId", "Email", "Parameters", "UniqueID", "JobTime" });
                _bulkLoader.Timeout = Int32.MaxValue;

                // Only the live load is timed; the elapsed milliseconds go only to the log.
                Stopwatch stopwatch = Stopwatch.StartNew();
                _affectedCount = _bulkLoader.Load();

                stopwatch.Stop();
                var bulkTime = stopwatch.ElapsedMilliseconds;

                BulkMailLog.InfoFormat("GarterixBulkMailGateway CreateBulkRecipients fullFilePath:'{0}' affectedC:{1}, elapsedMilisecond:{2}",
                    fullFilePath, _affectedCount, bulkTime);
            }
        }
    }
}
