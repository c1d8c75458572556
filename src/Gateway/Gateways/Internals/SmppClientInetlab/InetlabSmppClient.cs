/*
 * Wraps one Inetlab SMPP client session to a gateway: it connects and binds, submits text messages
 * synchronously or asynchronously, and records the outcome of each message part through
 * MainSystem.Context.Gateway.Messages and the text and database loggers. ConnectSmpp must succeed,
 * which sets IsConnected and SmppConnectionId, before SendMessage will submit anything.
 * SendMessage follows the per-call submit type, splits the text into SubmitSm parts in
 * PrepareRequest and writes one status row per part, pairing the part at index i with OrderIds[i].
 * Submit responses, delivery receipts and rejected PDUs arrive as library events. Each is
 * processed on a new Task that is announced through OnTaskStartedEvent, and the task's id is
 * passed to OnTaskEndedEvent when it finishes. A disconnect event clears IsConnected, closes the
 * connection log and raises OnTcpDisconnectedEvent.
 */
using System;
using System.Collections.Generic;
using Inetlab.SMPP;
using Inetlab.SMPP.Common;
using SMSCenter.SystemClasses;
using Inetlab.SMPP.PDU;
using SMSCenter.Gateway.Messages;
using System.Threading.Tasks;
using SMSCenter.Gateway.Gateways.Internals.SmppClient;
using System.Linq;
using SMSCenter.SystemClasses.Exceptions;
using SMSCenter.SmppLog;

namespace SMSCenter.Gateway.Gateways.Internals.SmppClientInetlab
{
    /// <summary>
    /// One instance owns one Inetlab SmppClient. The expected order is construct, then ConnectSmpp,
    /// then SendMessage calls, then Disconnect or Dispose.
    /// </summary>
    public class InetlabSmppClient : IDisposable
    {
        #region Vars

        #region Const

        /// <summary>
        /// Written as the remote message id wherever the SMSC has not supplied one: asynchronous
        /// submits before their response arrives, the single-response synchronous case, non-OK
        /// synchronous responses, throttled or queue-full asynchronous responses, and rejected
        /// PDUs.
        /// </summary>
        private const string DEFAULT_MESSAGE_ID = "-1";
        private const string DEFAULT_SEQUENCE_NUMBER = "-1";

        #endregion

        /// <summary>
        /// Created in InitializeInstance. Its writes are gated by TextLogger.IsDbLogEnabled, not by
        /// any flag on this object.
        /// </summary>
        public SmppDbLog DbLogger;

        /// <summary>
        /// Besides info logging, this logger receives every exception caught in this class and owns
        /// the IsInfoLogEnabled and IsDbLogEnabled switches.
        /// </summary>
        private InetlabSmppTextLog TextLogger;
        private Inetlab.SMPP.SmppClient smppClient;

        /// <summary>
        /// Assigned in ConnectSmpp only after a successful bind, and read only for the disconnect
        /// log text.
        /// </summary>
        private SMPPClientInitializeType smppClientInitializeType;

        /// <summary>
        /// Fixed at construction. It decides only whether evSubmitComplete is subscribed;
        /// SendMessage branches on the per-call SubmitType instead.
        /// </summary>
        private SubmitMessageType submitType;

        #endregion

        #region Send Message
        /// <summary>
        /// Hands all parts to SubmitAsync without waiting, then writes one OnAsychRemote row per
        /// part with the -1 remote id and the part's sequence number. The real outcome arrives
        /// later through client_evSubmitComplete, which reports against that same sequence number.
        /// </summary>
        private void SendAsynchronMessage(SubmitMessageParameters submitMessageParameters)
        {
            if (!IsConnected)
            {
                throw new Exception("Connection was closed");
            }

            // Taken once before splitting, so every part of the message shares the same
            // OutRequestDate.
            var requestReceivedTime = DateTime.UtcNow;

            var requests = PrepareRequest(submitMessageParameters);
            // The returned task is not awaited. The rows below use each request's Sequence as it
            // stands after this call.
            smppClient.SubmitAsync(requests);

            for (var partIndex = 0; partIndex < requests.Count; partIndex++)
            {
                var request = requests[partIndex];
                var reportType = RecipientStatus.OnAsychRemote;
                var orderId = submitMessageParameters.OrderIds[partIndex];

                var messageStatusInfo = GetMessageStatusForUpdate(submitMessageParameters,
                    orderId,
                    DEFAULT_MESSAGE_ID,
                    reportType,
                    request.Sequence.ToString(),
                    requestReceivedTime,
                    SmppConnectionId);

                // The status insert sits outside the try, so a failure here propagates to
                // SendMessage and the remaining parts get no row. Failures in the logging below
                // are only recorded.
                MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(messageStatusInfo);
                try
                {
                    if (TextLogger.IsInfoLogEnabled)
                        TextLogger.AddSubmitMessageAsynchLog(submitMessageParameters.MessageID, orderId, request.Sequence.ToString());
                    if (TextLogger.IsDbLogEnabled)
                        DbLogger.AddInetlabSubmitMessageAsynchLog(request.Sequence.ToString(), DEFAULT_MESSAGE_ID, submitMessageParameters.Destination, submitMessageParameters.GatewayName, SmppConnectionId, submitMessageParameters.Originator, submitMessageParameters.MessageID, orderId);
                }
                catch (Exception generalException1)
                {
                    TextLogger.AddExceptionEvent(generalException1);
                }
            }

        }
        #endregion


        #region Properties

        /// <summary>
        /// Set true only after a bind answered ESME_ROK, and set false by client_evDisconnected.
        /// Both send paths throw while it is false.
        /// </summary>
        public bool IsConnected { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised from client_evDisconnected with SmppConnectionId, which is still -1 if no bind
        /// ever succeeded.
        /// </summary>
        public event OnTcpDisconnectedDelegate OnTcpDisconnectedEvent;
        public delegate void OnTcpDisconnectedDelegate(int connectionId);

        /// <summary>
        /// Receives each Task started for a submit response, rejected PDU or delivery receipt. The
        /// matching OnTaskEndedEvent gets Task.CurrentId from inside that task.
        /// </summary>
        public event OnTaskStartedDelegate OnTaskStartedEvent;
        public delegate void OnTaskStartedDelegate(Task T);
        public event OnTaskEndedDelegate OnTaskEndedEvent;
        public delegate void OnTaskEndedDelegate(int Id);

        #endregion



        #region Private Properties
        public string Ip { get; private set; }

        public int Port { get; private set; }

        public string GatewayName { get; private set; }

        /// <summary>
        /// Stays -1 until a bind succeeds, then holds the id returned by OpenSmppConnectionLog. It
        /// is stamped on every status row and report written here.
        /// </summary>
        public int SmppConnectionId { get; set; }


        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Bağlantının sahip olduğu GateWay</param>
        /// <param name="responseTimeOut">Ne kadar süre zarfında cevaplar beele </param>
        public InetlabSmppClient(string name, bool immediateResponse, int keepAliveInterval, int responseTimeOut, SubmitMessageType submitType, int throttleRate)
        {
            // Must run before GatewayName is assigned, because it resets GatewayName to empty.
            InitializeInstance();
            GatewayName = name;
            SmppConnectionId = -1;
            this.submitType = submitType;
            InitializeSmppClient(immediateResponse,
                keepAliveInterval, responseTimeOut, throttleRate);
        }

        private void InitializeInstance()
        {
            Ip = String.Empty;
            Port = 0;
            GatewayName = string.Empty;
            DbLogger = new SmppDbLog();
            TextLogger = new InetlabSmppTextLog();
        }

        private void InitializeSmppClient(bool immediateResponse,
            int keepAliveInterval, int responseTimeOut, int throttleRate)
        {
            smppClient = new Inetlab.SMPP.SmppClient();
            // responseTimeOut is given in seconds and the library expects milliseconds; for
            // example, 30 becomes 30000.
            smppClient.Timeout = responseTimeOut * 1000;
            smppClient.NeedEnquireLink = true;

            // A value of 0 leaves the library's own SendSpeedLimit untouched. Any other value, for
            // example 50, is passed through as is.
            if (throttleRate != 0)
                smppClient.SendSpeedLimit = throttleRate;

            smppClient.evConnected += new ConnectedEventHandler(client_evConnected);
            smppClient.evDisconnected += new DisconnectedEventHandler(client_evDisconnected);
            smppClient.evDeliverSm += new DeliverSmEventHandler(client_evDeliverSm);
            smppClient.evPduRejected += smppClient_evPduRejected;

            // Only a client built as Asynchron routes submit responses to client_evSubmitComplete.
            // A Synchron-built client ignores those responses even if a later call passes
            // Asynchron.
            if (submitType == SubmitMessageType.Asynchron)
                smppClient.evSubmitComplete += new SubmitSmRespEventHandler(client_evSubmitComplete);
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Destructor
        /// </summary>
        public void Dispose()
        {
            // Closes the transport only when IsConnected is true, without sending unbind. A failed
            // bind has already disconnected in ConnectSmpp.
            if (IsConnected) smppClient.Disconnect();
        }

        #endregion

        #region Connection Management

        #region Connection
        /// <summary>
        /// Initialize the smpp server
        /// </summary>
        /// <param name="remoteHost">SMSC Server's IP Address</param>
        /// <param name="remotePort">SMSC Server's Listen Port</param>

        public void ConnectSmpp(string remoteHost, int remotePort, SMPPClientInitializeParameters smppClientInitializeParameters)
        {
            // Acts only on a Closed session, so calling again on a live connection does nothing
            // and throws nothing.
            if (smppClient.Status == ConnectionStatus.Closed)
            {
                smppClient.AddrNpi = Convert.ToByte(smppClientInitializeParameters.NPI);
                smppClient.AddrTon = Convert.ToByte(smppClientInitializeParameters.TON);
                smppClient.SystemType = (smppClientInitializeParameters.SystemType);
                // Stored before connecting so the evConnected handler can log the address being
                // reached.
                Ip = remoteHost;
                Port = remotePort;
                smppClient.Connect(remoteHost, remotePort, false);

                if (smppClient.Connected)
                {
                    // Transmitter and OnlyTransmit bind as transmitter and Receiver binds as
                    // receiver. Any other type, including Transceiver, binds as transceiver.
                    ConnectionMode connectionMode = ConnectionMode.Transceiver;

                    if (smppClientInitializeParameters.SMPPClientInitializeType == SMPPClientInitializeType.Transmitter ||
                        smppClientInitializeParameters.SMPPClientInitializeType == SMPPClientInitializeType.OnlyTransmit)
                        connectionMode = ConnectionMode.Transmitter;
                    else if (smppClientInitializeParameters.SMPPClientInitializeType == SMPPClientInitializeType.Receiver)
                        connectionMode = ConnectionMode.Receiver;

                    var bindResp = smppClient.Bind(smppClientInitializeParameters.SystemID, smppClientInitializeParameters.Password, connectionMode);
                    if (TextLogger.IsInfoLogEnabled)
                        TextLogger.AddInitializeLog(bindResp.Status, bindResp.SystemId, bindResp.Command);
                    // Only ESME_ROK opens the connection log row. Any other status unbinds or
                    // disconnects and then throws, so IsConnected stays false and SmppConnectionId
                    // keeps its old value.
                    if (bindResp.Status == CommandStatus.ESME_ROK)
                    {
                        IsConnected = true;
                        SmppConnectionId = MainSystem.Context.Gateway.Messages.OpenSmppConnectionLog(GatewayName, smppClientInitializeParameters.SMPPClientInitializeType);
                    }
                    else
                    {
                        Disconnect();
                        throw new GatewayException(string.Format("SMPP_CONNECT: Remote host({0} {1}:{2}) connected but couldnt bound.",
                            GatewayName, remoteHost, remotePort));
                    }
                    // Reached only after a successful bind, because the other branch throws.
                    smppClientInitializeType = smppClientInitializeParameters.SMPPClientInitializeType;
                }
                else
                {
                    // The TCP connect failed, so there is nothing to unbind. Ip and Port keep the
                    // attempted values.
                    throw new GatewayException(string.Format("SMPP_CONNECT: Remote host({0} {1}:{2}) is not accessible.",
                        GatewayName, remoteHost, remotePort));
                }
            }
        }
        /// <summary>
        /// Logs only successful TCP connects; a failed connect is reported by ConnectSmpp's
        /// exception.
        /// </summary>
        private void client_evConnected(object sender, bool bSuccess)
        {
            if (bSuccess)
            {
                TextLogger.AddTcpConnectLog(Ip, Port);
            }
        }



        #endregion

        #region Disconnection & UnBind
        /// <summary>
        /// Disconnects the smppClient.
        /// In the case of connection isn't closed, sends unbind command to remote smppServer
        /// </summary>
        public void Disconnect()
        {
            // The two checks run in order. A bound session is unbound first, and a session whose
            // status then reads Connected is closed by the second check.
            if (smppClient.Status == ConnectionStatus.Bound)
                UnBind();

            if (smppClient.Status == ConnectionStatus.Connected)
                smppClient.Disconnect();
        }
        /// <summary>
        /// Sends unbind command and receives answer message
        /// </summary>
        private void UnBind()
        {
            // Blocks until the unbind response arrives. A non-OK answer drops the TCP connection
            // directly.
            UnBindResp unbindResp = smppClient.UnBind();
            if (TextLogger.IsInfoLogEnabled)
                TextLogger.AddUnbind(unbindResp.Status, unbindResp.Command);

            if (unbindResp.Status != CommandStatus.ESME_ROK)
                smppClient.Disconnect();
        }

        /// <summary>
        /// Runs for every drop, including ones this class starts through Disconnect or Dispose. It
        /// closes the connection log with empty text.
        /// </summary>
        void client_evDisconnected(object sender)
        {
            if (TextLogger.IsInfoLogEnabled)
                TextLogger.AddTcpDisconnectLog(smppClientInitializeType.ToString(), Ip, Port);
            IsConnected = false;


            MainSystem.Context.Gateway.Messages.CloseSmppConnectionLog(SmppConnectionId, "");


            OnTcpDisconnectedEvent(SmppConnectionId);
        }

        #endregion

        #endregion

        #region Sending

        /// <summary>
        /// Dispatches on the per-call SubmitType. MessagePartCountFailException is logged and
        /// swallowed, because PrepareRequest has already written Error rows for every order id. Any
        /// other exception is logged and rethrown to the caller.
        /// </summary>
        public void SendMessage(SubmitMessageParameters submitMessageParameters)
        {
            try
            {
                switch (submitMessageParameters.SubmitType)
                {
                    case SubmitMessageType.Synchron:
                        SendSynchronMessage(submitMessageParameters);
                        break;
                    case SubmitMessageType.Asynchron:

                        SendAsynchronMessage(submitMessageParameters);
                        break;
                    default:
                        throw new Exception("Unknow submitType : " + submitMessageParameters.SubmitType.ToString());
                }
            }
            catch (MessagePartCountFailException generalException)
            {
                TextLogger.AddExceptionEvent(generalException);
                
            }
            catch (Exception generalException)
            {
                TextLogger.AddExceptionEvent(generalException);
                throw generalException;
            }
        }

        /// <summary>
        /// Maps one submit response to a part status. A null response, meaning no answer for that
        /// part, gives UnsubmittedPart. ESME_ROK gives OnRemote for Synchron and OnAsychRemote
        /// otherwise, throttling and a full queue give ThrottlingError, and any other status gives
        /// RejectByRemote.
        /// </summary>
        private RecipientStatus GetResponseRecipientStatus(SubmitSmResp response, SubmitMessageType submitMessageType)
        {
            if (response != null)
            {
                if (response.Status == CommandStatus.ESME_ROK)
                    return submitMessageType == SubmitMessageType.Synchron ? RecipientStatus.OnRemote : RecipientStatus.OnAsychRemote;
                else if (response.Status == CommandStatus.ESME_RTHROTTLED)
                    return RecipientStatus.ThrottlingError;
                else if (response.Status == CommandStatus.ESME_RMSGQFUL)
                    return RecipientStatus.ThrottlingError;
                else
                {
                    return RecipientStatus.RejectByRemote;
                }

            }

            return RecipientStatus.UnsubmittedPart;
        }

        /// <summary>
        /// StatusDate and OutDate share one timestamp taken here, and RemoteStatus starts empty.
        /// The caller supplies the send start time as OutRequestDate.
        /// </summary>
        private MessageStatus GetMessageStatusForUpdate(SubmitMessageParameters submitMessageParameters, int orderId, string remoteMessageID, RecipientStatus rcpStatus, string sequenceId, DateTime outRequestDate, int connectionId)
        {
            var currentDateTime = DateTime.UtcNow;

            return new MessageStatus
            {
                MessageId = submitMessageParameters.MessageID,
                OrderId = orderId,
                StatusDate = currentDateTime,
                OutDate = currentDateTime,
                RemoteStatus = string.Empty,
                SequenceId = sequenceId,
                RemoteMsgId = remoteMessageID,
                Status = rcpStatus,
                OutRequestDate = outRequestDate,
                DeliveryDate = submitMessageParameters.DeliveryTime,
                ConnectionId = connectionId
            };
        }

        /// <summary>
        /// Builds the parts with the Inetlab builder, using one-day validity and a delivery receipt
        /// request. Create splits the text according to the chosen coding.
        /// </summary>
        private IList<SubmitSm> PrepareRequest(SubmitMessageParameters submitMessageParameters)
        {

            IList<SubmitSm> requests = SMS.ForSubmit()
                .From(submitMessageParameters.Originator, (byte)submitMessageParameters.OrigTON, (byte)submitMessageParameters.OrigNPI)
                .To(submitMessageParameters.Destination, (byte)submitMessageParameters.DestTON, (byte)submitMessageParameters.DestNPI)
                .Coding(submitMessageParameters.Encoding)
                .Text(submitMessageParameters.SMText)
                .ExpireIn(TimeSpan.FromDays(1))
                .DeliveryReceipt()
                        .Create(smppClient);

            // The split must match the caller's PartCount. For example, if the text splits into 3
            // parts but PartCount is 2, every OrderId gets an Error row with an empty sequence,
            // and the exception stops the send before anything is submitted.
            if (requests.Count != submitMessageParameters.PartCount)
            {
                for (int i = 0; i < submitMessageParameters.OrderIds.Count(); i++)
                {
                    MessageStatus statusState = new MessageStatus
                    {
                        MessageId = submitMessageParameters.MessageID,
                        OrderId = submitMessageParameters.OrderIds[i],
                        StatusDate = DateTime.UtcNow,
                        OutDate = DateTime.MinValue,
                        RemoteStatus = string.Empty,
                        SequenceId = string.Empty,
                        RemoteMsgId = string.Empty,
                        Status = RecipientStatus.Error,
                        ConnectionId = SmppConnectionId
                    };

                    MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(statusState);
                }
                throw new MessagePartCountFailException(string.Format("Message part count failed ! - Not match with the request ! MessageId : {0}", submitMessageParameters.MessageID));
            }

            return requests;
        }


        void client_evSubmitComplete(object sender, SubmitSmResp data)
        {
            try
            {
                // The report work runs on a new Task instead of in the library event handler.
                // SmppConnectionId is read when the task runs, not when the event fires.
                Task T = Task.Factory.StartNew(() => ThreadWorkForSubmitResponseAsyncReceived(data, this.SmppConnectionId));
                this.OnTaskStartedEvent(T);
            }
            catch (Exception generalException)
            {
                TextLogger.AddExceptionEvent(generalException);
            }
        }

        /// <summary>
        /// Reports against the part's sequence number, which matches the row SendAsynchronMessage
        /// wrote for that part.
        /// </summary>
        private void ThreadWorkForSubmitResponseAsyncReceived(SubmitSmResp arg, int connectionId)
        {
            try
            {
                var currentDateTime = DateTime.UtcNow;
                if (TextLogger.IsInfoLogEnabled)
                    TextLogger.AddSubmitResponseAsyncReceivedLog(arg);

                string statusDetail = SmppErorCodeDescriptions.GetInetlabCommandStatusErrorCodeDescription(arg.Status);
                // In this asynchronous path throttling and a full queue count as ThrottlingError,
                // as in GetResponseRecipientStatus; any
                // other non-OK status here becomes Error.
                RecipientStatus status = arg.Status == CommandStatus.ESME_ROK ? RecipientStatus.OnRemote :
                                            arg.Status == CommandStatus.ESME_RMSGQFUL || arg.Status == CommandStatus.ESME_RTHROTTLED ? RecipientStatus.ThrottlingError :
                                            RecipientStatus.Error;

                // Throttled and queue-full responses always report -1. After that, a null or empty
                // id is replaced by -3; for example, ESME_ROK with an empty MessageId is stored as
                // -3 with status OnRemote.
                arg.MessageId = arg.Status == CommandStatus.ESME_RMSGQFUL || arg.Status == CommandStatus.ESME_RTHROTTLED ? DEFAULT_MESSAGE_ID : arg.MessageId;

                if (string.IsNullOrEmpty(arg.MessageId))
                    arg.MessageId = "-3";

                MainSystem.Context.Gateway.Messages.InsertRecipientAsynchSequenceReport(currentDateTime, arg.MessageId,
            arg.Sequence.ToString(), statusDetail, status, GatewayName, connectionId);

                if (TextLogger.IsDbLogEnabled)
                    DbLogger.AddInetlabSubmitResponseAsyncReceivedLog(arg, GatewayName, connectionId);
            }
            catch (Exception generalException)
            {
                TextLogger.AddExceptionEvent(generalException);
            }
            finally
            {
                // Task.CurrentId is the id of the task running this method, so it matches the Task
                // given to OnTaskStartedEvent. It falls back to -1 only when no task is current.
                int taskId = Task.CurrentId.GetValueOrDefault(-1);
                OnTaskEndedEvent(taskId);
            }
        }

        void smppClient_evPduRejected(object sender, SmppPDU data)
        {
            try
            {
                Task T = Task.Factory.StartNew(() => ThreadWorkForRejectedPdu(data));
                this.OnTaskStartedEvent(T);
            }
            catch (Exception generalException)
            {
                TextLogger.AddExceptionEvent(generalException);
            }
        }

        /// <summary>
        /// Reports the rejected PDU's sequence as Wait with fixed detail text and the -1 remote id,
        /// so the part's earlier row is matched by sequence and not by a remote id.
        /// </summary>
        private void ThreadWorkForRejectedPdu(SmppPDU data)
        {
            try
            {
                var currentDateTime = DateTime.UtcNow;
                if (TextLogger.IsInfoLogEnabled)
                    TextLogger.AddPduRejectedLog(data);

                string statusDetail = "Connection is Broken";
                RecipientStatus status = RecipientStatus.Wait;
                string arg_MessageId = DEFAULT_MESSAGE_ID;

                MainSystem.Context.Gateway.Messages.InsertRecipientAsynchSequenceReport(currentDateTime, arg_MessageId,
            data.Sequence.ToString(), statusDetail, status, GatewayName, SmppConnectionId);

                if (TextLogger.IsDbLogEnabled)
                    DbLogger.AddInetlabRejectedPduLog(data, GatewayName, SmppConnectionId);
            }
            catch (Exception generalException)
            {
                TextLogger.AddExceptionEvent(generalException);
            }
            finally
            {
                int taskId = Task.CurrentId.GetValueOrDefault(-1);
                OnTaskEndedEvent(taskId);
            }
        }

        private void client_evDeliverSm(object sender, DeliverSm data)
        {
            // Only delivery receipts start a task; any other deliver_sm is ignored without
            // logging.
            if (data.MessageType == Inetlab.SMPP.Common.MessageTypes.SMSC_DeliveryReceipt)
            {
                try
                {
                    Task T = Task.Factory.StartNew(() => ThreadWorkForStatusReportReceived(data));
                    this.OnTaskStartedEvent(T);
                }
                catch (Exception generalException)
                {
                    TextLogger.AddExceptionEvent(generalException);
                }
            }
        }

        /// <summary>
        /// Matches the receipt by its MessageId, which is the remote id stored when the part was
        /// submitted, and by the source address. The receipt state is mapped through
        /// GetRecipientStatus.
        /// </summary>
        private void ThreadWorkForStatusReportReceived(DeliverSm arg)
        {
            try
            {
                var currentDateTime = DateTime.UtcNow;
                if (TextLogger.IsInfoLogEnabled)
                    TextLogger.AddStatusReportReceivedLog(arg);

                RecipientStatus status = SmppErorCodeDescriptions.GetRecipientStatus(arg.Receipt.State);
                string detailInfo = TextLogger.GetStatusReportReceivedArgDetails(arg);

                // The status is passed as its integer value.
                MainSystem.Context.Gateway.Messages.InsertRecipientReport((int)status, currentDateTime,
                    arg.Receipt.MessageId, detailInfo,
                          GatewayName, arg.SourceAddr);

                if (TextLogger.IsDbLogEnabled)
                    DbLogger.AddInetlabStatusReportReceivedLog(arg, detailInfo, GatewayName, SmppConnectionId);
            }
            catch (Exception generalException)
            {
                TextLogger.AddExceptionEvent(generalException);
            }
            finally
            {
                int taskId = Task.CurrentId.GetValueOrDefault(-1);
                OnTaskEndedEvent(taskId);
            }
        }



        /// <summary>
        /// Submit blocks until the responses return. The responses are then matched to parts in one
        /// of two ways, depending on how many came back.
        /// </summary>
        private void SendSynchronMessage(SubmitMessageParameters submitMessageParameters)
        {
            if (!IsConnected)
            {
                throw new Exception("Connection was closed");
            }

            var requestReceivedTime = DateTime.UtcNow;

            IList<SubmitSm> requests = PrepareRequest(submitMessageParameters);
            List<SubmitSmResp> responses = smppClient.Submit(requests);

            // When several parts receive exactly one response, that response's status applies to
            // every part and all parts get the -1 id. For example, 3 parts with one
            // ESME_RTHROTTLED response give three ThrottlingError rows.
            if (responses != null && responses.Count == 1 && responses.Count != requests.Count)
            {
                SubmitSmResp response = responses[0];

                var reportType = GetResponseRecipientStatus(response, submitMessageParameters.SubmitType);
                var remoteMessageID = DEFAULT_MESSAGE_ID;

                for (int partIndex = 0; partIndex < requests.Count; partIndex++)
                {
                    var request = requests[partIndex];
                    var orderId = submitMessageParameters.OrderIds[partIndex];

                    var messageStatusInfo = GetMessageStatusForUpdate(submitMessageParameters,
                                orderId,
                                remoteMessageID,
                                reportType,
                                request.Sequence.ToString(),
                                requestReceivedTime,
                                SmppConnectionId);

                    MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(messageStatusInfo);
                    try
                    {
                        if (TextLogger.IsInfoLogEnabled)
                            TextLogger.AddSubmitMessageSynchLog(submitMessageParameters.MessageID, orderId, remoteMessageID, response);
                        if (TextLogger.IsDbLogEnabled)
                            DbLogger.AddInetlabSubmitMessageSynchLog(request.Sequence.ToString(), remoteMessageID, submitMessageParameters.Destination, response, submitMessageParameters.GatewayName, SmppConnectionId, submitMessageParameters.Originator, submitMessageParameters.MessageID, orderId);
                    }
                    catch (Exception generalException1)
                    {
                        TextLogger.AddExceptionEvent(generalException1);
                    }
                }
            }
            else
            {
                for (int partIndex = 0; partIndex < requests.Count; partIndex++)
                {
                    var request = requests[partIndex];
                    // Responses pair with parts by index. For example, 3 parts with 2 responses
                    // leave the third part with a null response, which gives UnsubmittedPart.
                    SubmitSmResp response = responses.Count > partIndex ? responses[partIndex] : null;
                    var orderId = submitMessageParameters.OrderIds[partIndex];

                    // The remote id is taken only from an OK response, since only that id can
                    // later match a delivery receipt.
                    var remoteMessageID = response != null && response.Status == CommandStatus.ESME_ROK ? response.MessageId : DEFAULT_MESSAGE_ID;
                    var reportType = GetResponseRecipientStatus(response, submitMessageParameters.SubmitType);

                    var messageStatusInfo = GetMessageStatusForUpdate(submitMessageParameters,
                                orderId,
                                remoteMessageID,
                                reportType,
                                request.Sequence.ToString(),
                                requestReceivedTime,
                                SmppConnectionId);

                    MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(messageStatusInfo);
                    try
                    {
                        if (TextLogger.IsInfoLogEnabled)
                            TextLogger.AddSubmitMessageSynchLog(submitMessageParameters.MessageID, orderId, remoteMessageID, response);
                        if (TextLogger.IsDbLogEnabled)
                            DbLogger.AddInetlabSubmitMessageSynchLog(request.Sequence.ToString(), remoteMessageID, submitMessageParameters.Destination, response, submitMessageParameters.GatewayName, SmppConnectionId, submitMessageParameters.Originator, submitMessageParameters.MessageID, orderId);
                    }
                    catch (Exception generalException2)
                    {
                        TextLogger.AddExceptionEvent(generalException2);
                    }
                }
            }
        }
        #endregion
    }
}
