/*
 * Sends SMS through an SMPP client and, when configured as a bare transmitter, keeps a second
 * receiver bind alive in a background loop. The constructor reads every setting from the config
 * dictionary and may start that loop. CheckConnection creates the transmitter bind on demand
 * through Connect, and SendRecipientSS feeds message items to SendRecipientBulk, which submits one
 * request per recipient's first part. Both clients report their worker tasks into a shared
 * dictionary guarded by FTaskDictionaryLock, so stop can disconnect them and wait for the tasks
 * still listed. A TCP drop on the receiver wakes the listener loop to rebind, while a drop on the
 * transmitter updates pending recipients in the message store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SMSCenter.Gateway.Gateways;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using System.Threading.Tasks;
using SMSCenter.SmppLog;
using SMSCenter.Gateway.Gateways.Internals.SmppClient;
using SMSCenter.Gateway.Gateways.Internals.SmppClientInetlab;
using SMSCenter.Gateway.MessageTypes.Internals;
using SMSCenter.Users.Configs;
using SMSCenter.SystemClasses;

namespace SMSCenter.Gateway.Gateways.Internals
{
	public class SmppGateway : GatewayBase
	{
		/// <summary>
		/// Listener rebind delay in seconds when the config has no listenerRetryToConnectTime; the
		/// constructor multiplies it by 1000, giving 60000 ms.
		/// </summary>
		public const int DEFAULT_LISTENER_RETRY_TO_CONNECT_TIME = 60;

		private readonly string server;
		private readonly int port;
		private readonly string systemId;
		private readonly string password;
		private readonly string systemType;
		private readonly byte origTon;
		private readonly byte origNpi;
		private readonly byte destTon;
		private readonly byte destNpi;
		private readonly int keepAliveInterval;
		private readonly int responseTimeOut;
		private readonly int throttleRate;
		private readonly int timeDiff;
		private readonly bool immediateResponse;
		/// <summary>
		/// Held in milliseconds, not seconds: a configured value of 30 becomes 30000 and is passed
		/// straight to Thread.Sleep after a failed receiver bind.
		/// </summary>
		public readonly int listenerRetryToConnectTime;
		private readonly SMPPClientInitializeType smppInitializeType;
		/// <summary>
		/// Together with nudVersionMinor this gives SMPP version 3.4 in both bind requests.
		/// </summary>
		private readonly int nudVersionMajor = 3;
		private readonly int nudVersionMinor = 4;
		
		private readonly SubmitMessageType submitType;
		/// <summary>
		/// Replaced by a new instance on every Connect call; SendRecipientBulk and stop use
		/// whichever instance was assigned last.
		/// </summary>
		private InetlabSmppClient welbelorSMSCClientSMPPTransmitter;
        /// <summary>
        /// Written only by ListenReportThread, which creates a fresh instance after each disconnect
        /// or failed bind.
        /// </summary>
        private InetlabSmppClient welbelorSMSCClientSMPPReciever;

		private InetlabSmppTextLog _textLogger;
		public InetlabSmppTextLog TextLogger
		{
			get { return _textLogger; }
			set { _textLogger = value; }
		}

		private SmppDbLog _dbLogger;
		public SmppDbLog DbLogger
		{
			get { return _dbLogger; }
			set { _dbLogger = value; }
		}

		private object FConnectionLock;
		/// <summary>
		/// Created unsignalled; ListenReportThread blocks on it after binding, and the receiver's
		/// TCP-disconnect handler sets it, releasing one wait so the loop rebinds.
		/// </summary>
		private AutoResetEvent autoresetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Tasks started by either client, keyed by Task.Id, so stop can wait for work still in
        /// flight.
        /// </summary>
        private Dictionary<int, Task> FTaskDictionary;
		private object FTaskDictionaryLock;

		public override bool CanRequestReports { get { return false; } }

		public SmppGateway(string name, IDictionary<string, string> config, System.Threading.CancellationTokenSource cancellationTokenSource)
			: base(name, config, cancellationTokenSource)
		{
			// Every key read with the indexer is required: a missing one throws
			// KeyNotFoundException and a non-numeric value throws FormatException from Parse, so
			// the constructor fails instead of building a half-configured gateway.
			server = this.config["server"];
			port = int.Parse(this.config["port"]);
			systemId = this.config["systemId"];
			password = this.config["password"];
			systemType = this.config["systemType"];
			origTon = Byte.Parse(this.config["origTon"]);
			origNpi = Byte.Parse(this.config["origNpi"]);
			destTon = Byte.Parse(this.config["destTon"]);
			destNpi = Byte.Parse(this.config["destNpi"]);
			keepAliveInterval = int.Parse(this.config["keepAliveInterval"]);
			responseTimeOut = int.Parse(this.config["responseTimeOut"]);
			throttleRate = int.Parse(this.config["throttleRate"]);

			// Optional keys: timeDiff defaults to 0 hours and immediateResponse to false.
			timeDiff = this.config.ContainsKey("timeDiff") ? int.Parse(this.config["timeDiff"]) : 0;
			immediateResponse = this.config.ContainsKey("immediateResponse") ? bool.Parse(this.config["immediateResponse"]) : false;

            // Only the exact, case-sensitive value "ASYNCHRON" selects asynchronous submits; any
            // other value, or no key, gives Synchron.
            submitType = this.config.ContainsKey("submitType") ? (this.config["submitType"].Equals("ASYNCHRON") ? SubmitMessageType.Asynchron : SubmitMessageType.Synchron) : SubmitMessageType.Synchron;
			
			listenerRetryToConnectTime = this.config.ContainsKey("listenerRetryToConnectTime") ? int.Parse(this.config["listenerRetryToConnectTime"]) * 1000 : (DEFAULT_LISTENER_RETRY_TO_CONNECT_TIME * 1000);
            // Recognises TRANSMITTER, TRANSCEIVER, RECEIVER and ONLYTRANSMIT exactly; any other
            // value, or an absent key, falls back to Transceiver.
            smppInitializeType = this.config.ContainsKey("smppInitializeType") ? (this.config["smppInitializeType"].Equals("TRANSMITTER") ? SMPPClientInitializeType.Transmitter : (this.config["smppInitializeType"].Equals("TRANSCEIVER") ? SMPPClientInitializeType.Transceiver : (this.config["smppInitializeType"].Equals("RECEIVER") ? SMPPClientInitializeType.Receiver : (this.config["smppInitializeType"].Equals("ONLYTRANSMIT") ? SMPPClientInitializeType.OnlyTransmit : SMPPClientInitializeType.Transceiver)))) : SMPPClientInitializeType.Transceiver;
			
			FConnectionLock = new object();

			TextLogger = new InetlabSmppTextLog();
			DbLogger = new SmppDbLog();
            FTaskDictionary = new Dictionary<int, Task>();
			FTaskDictionaryLock = new object();

			// Only Transmitter mode opens a separate receiver bind for delivery reports, because a
			// transmitter bind cannot receive them. The listener uses the logger and the task
			// dictionary, so it starts after them.
			if (smppInitializeType == SMPPClientInitializeType.Transmitter)
			{
				StartListenerThread();
			}
		}
		private void StartListenerThread()
		{
			// Runs the listener loop on a thread-pool task that is not put into FTaskDictionary,
			// so stop does not wait for it.
			Task.Factory.StartNew(this.ListenReportThread);
		}
        private void AddToTaskDictionary(Task task)
		{
			lock (FTaskDictionaryLock)
			{
				// Dictionary.Add throws ArgumentException if a task with the same Id is already
				// listed.
				FTaskDictionary.Add(task.Id, task);
			}
		}
		private void RemoveFromTaskDictionary(int Id)
		{
			// An Id of -1 is skipped without taking the lock or touching the dictionary.
			if (Id != -1)
			{
				lock (FTaskDictionaryLock)
				{
					FTaskDictionary.Remove(Id);
				}
			}
		}
		public bool Connect()
		{
			// Once cancellation is requested no client is created and the method returns false;
			// otherwise it returns true as soon as ConnectSmpp returns without throwing, so a
			// failed bind must surface as an exception.
			if (!base.FThreadCancelationTokenSource.IsCancellationRequested)
			{
                // A new client is built on each call, with disconnects routed to the transmitter
                // handler and task start and end events keeping FTaskDictionary current.
                this.welbelorSMSCClientSMPPTransmitter = new InetlabSmppClient(Name, immediateResponse, keepAliveInterval, responseTimeOut, submitType, throttleRate);
                this.welbelorSMSCClientSMPPTransmitter.OnTcpDisconnectedEvent += new InetlabSmppClient.OnTcpDisconnectedDelegate(welbelorSMSCClientSMPPTransmitter_OnTcpDisconnectedEvent);
                this.welbelorSMSCClientSMPPTransmitter.OnTaskStartedEvent += this.AddToTaskDictionary;
                this.welbelorSMSCClientSMPPTransmitter.OnTaskEndedEvent += RemoveFromTaskDictionary;
				
				SMPPClientInitializeParameters parameters = new SMPPClientInitializeParameters()
				{
					SystemID = systemId,
					Password = password,
                    TON = Convert.ToInt32(origTon),
                    NPI = Convert.ToInt32(origNpi),
					SMPPClientInitializeType = smppInitializeType,
					MajorSMPPVersion = nudVersionMajor,
					MinorSMPPVersion = nudVersionMinor,
					SystemType = systemType
				};
				this.welbelorSMSCClientSMPPTransmitter.ConnectSmpp(server, port, parameters);

				return true;
			}
			return false;
		}
		private void ListenReportThread()
		{
			// Cancellation is checked only between iterations; a running iteration stays blocked
			// in WaitOne until the receiver's connection drops.
			while (!base.FThreadCancelationTokenSource.IsCancellationRequested)
			{
				try
				{
                    this.welbelorSMSCClientSMPPReciever = new InetlabSmppClient(Name, immediateResponse, keepAliveInterval, responseTimeOut, submitType, throttleRate);
                    this.welbelorSMSCClientSMPPReciever.OnTcpDisconnectedEvent += new InetlabSmppClient.OnTcpDisconnectedDelegate(welbelorSMSCClientSMPPReciever_OnTcpDisconnectedEvent);
                    this.welbelorSMSCClientSMPPReciever.OnTaskStartedEvent += this.AddToTaskDictionary;
                    this.welbelorSMSCClientSMPPReciever.OnTaskEndedEvent += RemoveFromTaskDictionary;
					
					// Always binds as Receiver regardless of smppInitializeType, using the same
					// credentials and originator TON/NPI as the transmitter.
					SMPPClientInitializeParameters parameters = new SMPPClientInitializeParameters()
					{
						MajorSMPPVersion = nudVersionMajor,
						MinorSMPPVersion = nudVersionMinor,
                        NPI = Convert.ToInt32(origNpi),
						Password = password,
						SMPPClientInitializeType = SMPPClientInitializeType.Receiver,
						SystemID = systemId,
						SystemType = systemType,
                        TON = Convert.ToInt32(origTon)
					};
                    this.welbelorSMSCClientSMPPReciever.ConnectSmpp(server, port, parameters);

					// Blocks until welbelorSMSCClientSMPPReciever_OnTcpDisconnectedEvent sets the
					// event; the loop then builds a new receiver and binds again without delay.
					this.autoresetEvent.WaitOne();
				}
				catch (Exception e)
				{
					TextLogger.AddExceptionEvent(e);
					// A failed bind waits listenerRetryToConnectTime milliseconds before the next
					// attempt, unlike the immediate rebind after a disconnect.
					Thread.Sleep(listenerRetryToConnectTime);
				}
			}
		}
		private void welbelorSMSCClientSMPPTransmitter_OnTcpDisconnectedEvent(int connectionId)
		{
			// Passes the gateway name and the dropped connection's id so the message store can
			// update recipients pending on that connection.
			MainSystem.Context.Gateway.Messages.UpdatePendingRecipientsOnTcpDisconnection(Name, connectionId);
		}
		private void welbelorSMSCClientSMPPReciever_OnTcpDisconnectedEvent(int connectionId)
		{
			autoresetEvent.Set();
		}

		public override void SetCreditResult(UserSettingsTcell userSettingsTcell) {}

		public override void GetRecipientReport() { }

		public override void SendRecipientSS(ActiveSSJob activeJob)
		{
			// Each item is sent independently: any exception while sending one item requeues only
			// that item and the loop continues with the next.
			foreach (ActiveSSJobItem activeJobItem in activeJob.ItemList)
			{
				try
				{
					Log.DebugFormat("OK jobprovider: SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.",
						activeJobItem.Messg.MessageId, activeJob.GatewayName, activeJobItem.RecpList.Count, 0, activeJobItem.RecpList.Count);

					SendRecipientBulk(activeJobItem.Messg, activeJobItem.RecpList);
				}
				catch (GatewayException gex)
				{
					Log.Warn("Connection cannot be established to send messages, MessageId: " + activeJobItem.Messg.MessageId.ToString(), gex);
					MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(activeJobItem, activeJob.GatewayName);
				}
				catch (ItemNotFoundException itex)
				{
					Log.Warn("ItemNotFoundException MessageId:" + activeJobItem.Messg.MessageId.ToString(), itex);
					MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(activeJobItem, activeJob.GatewayName);
				}
				catch (Exception ex)
				{
					Log.Warn("Unknown Exception probably connection closed. MessageId:" + activeJobItem.Messg.MessageId.ToString(), ex);
					MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(activeJobItem, activeJob.GatewayName);
				}
			}
		}

		public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
		{
			foreach (Recipient recipient in recipients)
			{
				// Later parts are skipped; the first part carries the whole text and the order ids
				// of all its parts.
				if (recipient.PartId == 1) //the first part to send
				{
					// Part order ids are taken as consecutive from the first: OrderId 500 with
					// PartCount 3 gives 500, 501, 502.
					int orderCount = (int)recipient.PartCount;
					int[] orderIds = new int[orderCount];
					for (int i = 0; i < orderIds.Length; i++)
						orderIds[i] = recipient.OrderId + i;

					DateTime now = DateTime.UtcNow;
					SubmitMessageParameters parameters = new SubmitMessageParameters();

					// SendDate is compared with UtcNow before shifting; a future one moves by
					// timeDiff hours and becomes the scheduled delivery time, while a past or
					// current one gives DateTime.MinValue. With timeDiff 3 and SendDate one hour
					// ahead, the delivery time is four hours ahead.
					parameters.DeliveryTime = message.SendDate > now ? message.SendDate.AddHours(timeDiff) : DateTime.MinValue;
					parameters.Destination = recipient.FixedAddress;
					parameters.DestNPI = destNpi;
					parameters.DestTON = destTon;
					// SMS maps to Default, Unicode SMS to UCS2, binary to Octets1, and any other
					// message type to Default.
					parameters.Encoding = message.MessageTypeKey.Equals(SmsMessageType.TypeKey) ? Inetlab.SMPP.Common.DataCodings.Default : (message.MessageTypeKey.Equals(UnicodeSmsMessageType.TypeKey) ? Inetlab.SMPP.Common.DataCodings.UCS2 : (message.MessageTypeKey.Equals(BinaryMessageType.TypeKey) ? Inetlab.SMPP.Common.DataCodings.Octets1 : Inetlab.SMPP.Common.DataCodings.Default));
					parameters.ExtendedParameters = string.Empty;
					parameters.GatewayName = Name;
					parameters.MessageID = message.MessageId;
					parameters.OrderIds = orderIds;
					parameters.Originator = message.FromName;
					parameters.OrigNPI = origNpi;
					parameters.OrigTON = origTon;
					parameters.ProtocolID = 0;
					parameters.ServiceType = systemType;
					parameters.SMText = recipient.Text;
					parameters.SubmitType = submitType;
					parameters.UserDataHeader = string.Empty;
					// Same shift as DeliveryTime: a set ExpireDate moves by timeDiff hours, while
					// DateTime.MinValue passes through unchanged.
					parameters.ValidityPeriod = message.ExpireDate != DateTime.MinValue ? message.ExpireDate.AddHours(timeDiff) : DateTime.MinValue;
					parameters.PartCount = recipient.PartCount;

					// Uses the transmitter from the last Connect; this method does not connect by
					// itself.
					welbelorSMSCClientSMPPTransmitter.SendMessage(parameters);
				}
			}
		}
		protected override void stop()
		{
			if (welbelorSMSCClientSMPPReciever != null)
			{
				welbelorSMSCClientSMPPReciever.Disconnect();
			}
			if (welbelorSMSCClientSMPPTransmitter != null)
			{
				welbelorSMSCClientSMPPTransmitter.Disconnect();
			}
			// Disconnecting first lets the in-flight client tasks end before waiting on them, and
			// they remove themselves through OnTaskEndedEvent. The snapshot is taken under
			// FTaskDictionaryLock.
			Task[] tasks;
			lock (FTaskDictionaryLock)
			{
				tasks = FTaskDictionary.Values.ToArray();
			}
			// Blocks until every task in the snapshot finishes; tasks added after the snapshot are
			// not awaited.
			Task.WaitAll(tasks);
			base.stop();
		}
		public bool CheckConnection()
		{
			try
			{
				// The lock keeps concurrent callers from each creating a transmitter when they
				// find it missing or disconnected at the same time.
				lock (FConnectionLock)
				{
					if (welbelorSMSCClientSMPPTransmitter == null || !welbelorSMSCClientSMPPTransmitter.IsConnected)
					{
						if (Connect())
							return true;
						else
							return false;
					}
					else
						return true;
				}
			}
			catch (GatewayException ex)
			{
				// Only GatewayException is caught and logged, giving a false result; other
				// exceptions propagate to the caller.
				TextLogger.AddEvent("EXCEPTION " + ex.Message);
			}

			return false;
		}

		/// <summary>
		/// Static, so one value is shared by every gateway instance in the process.
		/// </summary>
		public static DateTime LastUnsentConnectionMailDate = DateTime.MinValue;
	}
}
