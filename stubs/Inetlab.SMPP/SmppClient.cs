// Stand-in for the Inetlab.SMPP library (1.x API shape) with only the members the program calls,
// written from the program's call sites. This file: SmppClient, an SMPP v3.4 ESME over plain TCP
// (bind, unbind, submit_sm sync/async, deliver_sm with automatic deliver_sm_resp, enquire_link both
// ways, generic_nack), and its event delegates. Events are raised on the socket reader thread
// (evConnected on the Connect caller's thread); handlers should hand long work to other threads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Inetlab.SMPP.Common;
using Inetlab.SMPP.PDU;

namespace Inetlab.SMPP
{
    public delegate void ConnectedEventHandler(object sender, bool bSuccess);
    public delegate void DisconnectedEventHandler(object sender);
    public delegate void DeliverSmEventHandler(object sender, DeliverSm data);
    public delegate void SubmitSmRespEventHandler(object sender, SubmitSmResp data);
    public delegate void PduRejectedEventHandler(object sender, SmppPDU data);

    public class SmppClient
    {
        const int EnquireLinkPeriod = 30000; // ms of the keep-alive when NeedEnquireLink is set

        readonly object stateLock = new object(), sendLock = new object(), throttleLock = new object();
        readonly ConcurrentDictionary<uint, TaskCompletionSource<SmppPDU>> waiting = new ConcurrentDictionary<uint, TaskCompletionSource<SmppPDU>>();
        readonly ConcurrentDictionary<uint, SubmitSm> asyncSent = new ConcurrentDictionary<uint, SubmitSm>();
        TcpClient tcp; NetworkStream stream; Timer enquireTimer; string endPoint = "";
        int sequence, reference = new Random().Next(256);
        DateTime nextSubmit = DateTime.MinValue;

        /// <summary>Milliseconds to wait for a connect or a response.</summary>
        public int Timeout { get; set; } = 60000;
        /// <summary>Send enquire_link every 30 s while bound; an unanswered one closes the connection.</summary>
        public bool NeedEnquireLink { get; set; }
        /// <summary>Most submit_sm per second (0 = no limit).</summary>
        public int SendSpeedLimit { get; set; }
        public byte AddrTon { get; set; }
        public byte AddrNpi { get; set; }
        public string SystemType { get; set; } = "";
        /// <summary>The system_id this client bound with.</summary>
        public string SystemID { get; private set; } = "";
        public ConnectionStatus Status { get; private set; }
        public bool Connected => Status != ConnectionStatus.Closed;

        public event ConnectedEventHandler evConnected;
        public event DisconnectedEventHandler evDisconnected;
        public event DeliverSmEventHandler evDeliverSm;
        /// <summary>submit_sm_resp of a part sent with SubmitAsync.</summary>
        public event SubmitSmRespEventHandler evSubmitComplete;
        /// <summary>An async submit_sm answered with generic_nack, or not sendable (not bound, or the write failed).</summary>
        public event PduRejectedEventHandler evPduRejected;

        /// <summary>Opens the TCP connection (only from Closed). The program passes false as the third argument; only plain TCP is implemented.</summary>
        public void Connect(string host, int port, bool useSsl)
        {
            if (useSsl) throw new NotSupportedException("This SMPP stand-in supports plain TCP only.");
            bool ok = false;
            lock (stateLock)
            {
                if (Status != ConnectionStatus.Closed) return;
                var c = new TcpClient();
                try
                {
                    if (c.ConnectAsync(host, port).Wait(Timeout))
                    {
                        tcp = c; stream = c.GetStream(); endPoint = host + ":" + port; Status = ConnectionStatus.Connected; ok = true;
                        var s = stream;
                        new Thread(() => ReadLoop(s)) { IsBackground = true, Name = "SMPP reader " + endPoint }.Start();
                    }
                }
                catch (Exception) { }
                if (!ok) c.Close();
            }
            Raise(() => evConnected?.Invoke(this, ok));
        }

        public BindResp Bind(string systemId, string password, ConnectionMode mode)
        {
            var command = mode == ConnectionMode.Transmitter ? CommandSet.BindTransmitter : mode == ConnectionMode.Receiver ? CommandSet.BindReceiver : CommandSet.BindTransceiver;
            var bind = new BindPdu { Command = command, Sequence = NextSequence(), SystemId = systemId, Password = password, SystemType = SystemType, AddrTon = AddrTon, AddrNpi = AddrNpi };
            var resp = Answer<BindResp>(bind, Status == ConnectionStatus.Connected ? Request(bind) : null, CommandStatus.ESME_RBINDFAIL);
            if (resp.Status == CommandStatus.ESME_ROK && Status == ConnectionStatus.Connected)
            {
                SystemID = systemId; Status = ConnectionStatus.Bound;
                if (NeedEnquireLink) { var s = stream; enquireTimer = new Timer(_ => EnquireLink(s), null, EnquireLinkPeriod, EnquireLinkPeriod); }
            }
            return resp;
        }

        /// <summary>Sends unbind; on success the TCP connection stays open (Status Connected).</summary>
        public UnBindResp UnBind()
        {
            var unbind = new SmppPDU { Command = CommandSet.Unbind, Sequence = NextSequence() };
            var resp = Answer<UnBindResp>(unbind, Status == ConnectionStatus.Bound ? Request(unbind) : null, CommandStatus.ESME_RUNKNOWNERR);
            if (resp.Status == CommandStatus.ESME_ROK) lock (stateLock) { StopEnquireLink(); if (Status == ConnectionStatus.Bound) Status = ConnectionStatus.Connected; }
            return resp;
        }

        public void Disconnect() { Close(stream); }

        /// <summary>Sends the parts one by one, each waiting up to Timeout for its submit_sm_resp. Stops at the
        /// first part that gets no answer, so the list holds the answers of the first N parts, in order.</summary>
        public List<SubmitSmResp> Submit(IList<SubmitSm> parts)
        {
            var result = new List<SubmitSmResp>();
            foreach (var sm in parts)
            {
                if (Status != ConnectionStatus.Bound) break;
                Throttle();
                var resp = Request(sm);
                if (resp == null) break;
                sm.Response = Answer<SubmitSmResp>(sm, resp, CommandStatus.ESME_RUNKNOWNERR);
                result.Add(sm.Response);
            }
            return result;
        }

        /// <summary>Sends the parts without waiting; each submit_sm_resp raises evSubmitComplete.</summary>
        public void SubmitAsync(IList<SubmitSm> parts)
        {
            SubmitSm gone;
            foreach (var sm in parts)
            {
                asyncSent[sm.Sequence] = sm;
                Throttle();
                if (Status != ConnectionStatus.Bound || !Send(sm))
                {
                    asyncSent.TryRemove(sm.Sequence, out gone);
                    Raise(() => evPduRejected?.Invoke(this, sm));
                }
            }
        }

        public override string ToString() { return SystemID + "@" + endPoint; }

        internal uint NextSequence()
        {
            uint s;
            do s = (uint)Interlocked.Increment(ref sequence) & 0x7FFFFFFF; while (s == 0);
            return s;
        }

        internal byte NextReference() { return (byte)Interlocked.Increment(ref reference); }

        // A typed answer: the response itself, a response built from a generic_nack's status, or (timeout) one with fallbackStatus.
        T Answer<T>(SmppPDU request, SmppPDU resp, CommandStatus fallbackStatus) where T : SmppPDU, new()
        {
            var t = resp as T;
            return t ?? new T { Command = (CommandSet)((uint)request.Command | 0x80000000), Sequence = request.Sequence, Client = this, Status = resp?.Status ?? fallbackStatus };
        }

        SmppPDU Request(SmppPDU pdu)
        {
            var tcs = new TaskCompletionSource<SmppPDU>();
            waiting[pdu.Sequence] = tcs;
            try { return Send(pdu) && tcs.Task.Wait(Timeout) ? tcs.Task.Result : null; }
            finally { waiting.TryRemove(pdu.Sequence, out tcs); }
        }

        bool Send(SmppPDU pdu)
        {
            var s = stream;
            if (s == null) return false;
            pdu.Client = this;
            try { var bytes = pdu.ToBytes(); lock (sendLock) s.Write(bytes, 0, bytes.Length); return true; }
            catch (Exception) { Close(s); return false; }
        }

        void Throttle()
        {
            if (SendSpeedLimit <= 0) return;
            lock (throttleLock)
            {
                var now = DateTime.UtcNow;
                if (nextSubmit > now) { Thread.Sleep(nextSubmit - now); now = nextSubmit; }
                nextSubmit = now.AddSeconds(1.0 / SendSpeedLimit);
            }
        }

        void EnquireLink(NetworkStream s)
        {
            if (s == stream && Status == ConnectionStatus.Bound && Request(new SmppPDU { Command = CommandSet.EnquireLink, Sequence = NextSequence() }) == null)
                Close(s);
        }

        void StopEnquireLink() { enquireTimer?.Dispose(); enquireTimer = null; }

        void ReadLoop(NetworkStream s)
        {
            try
            {
                var head = new byte[4];
                while (ReadExact(s, head, 0, 4))
                {
                    int len = head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3];
                    if (len < 16 || len > 0x10000) break;
                    var data = new byte[len];
                    Array.Copy(head, data, 4);
                    if (!ReadExact(s, data, 4, len - 4)) break;
                    SmppPDU pdu;
                    try { pdu = SmppPDU.Parse(data); }
                    catch (FormatException)
                    {
                        uint seq = (uint)(data[12] << 24 | data[13] << 16 | data[14] << 8 | data[15]);
                        Send(new SmppPDU { Command = CommandSet.GenericNack, Status = CommandStatus.ESME_RINVCMDLEN, Sequence = seq });
                        continue;
                    }
                    pdu.Client = this;
                    Handle(pdu);
                }
            }
            catch (Exception) { }
            Close(s);
        }

        static bool ReadExact(NetworkStream s, byte[] buf, int off, int count)
        {
            while (count > 0) { int n = s.Read(buf, off, count); if (n <= 0) return false; off += n; count -= n; }
            return true;
        }

        void Handle(SmppPDU pdu)
        {
            TaskCompletionSource<SmppPDU> tcs; SubmitSm sm;
            if (((uint)pdu.Command & 0x80000000) != 0) // a response or generic_nack
            {
                if (waiting.TryRemove(pdu.Sequence, out tcs)) tcs.TrySetResult(pdu);
                else if (asyncSent.TryRemove(pdu.Sequence, out sm))
                {
                    var resp = pdu as SubmitSmResp;
                    if (resp != null) { sm.Response = resp; Raise(() => evSubmitComplete?.Invoke(this, resp)); }
                    else { sm.Status = pdu.Status; Raise(() => evPduRejected?.Invoke(this, sm)); }
                }
                return;
            }
            switch (pdu.Command)
            {
                case CommandSet.DeliverSm:
                    Send(new SubmitSmResp { Command = CommandSet.DeliverSmResp, Sequence = pdu.Sequence, MessageId = "" });
                    Raise(() => evDeliverSm?.Invoke(this, (DeliverSm)pdu));
                    break;
                case CommandSet.EnquireLink:
                    Send(new SmppPDU { Command = CommandSet.EnquireLinkResp, Sequence = pdu.Sequence });
                    break;
                case CommandSet.Unbind:
                    Send(new SmppPDU { Command = CommandSet.UnbindResp, Sequence = pdu.Sequence });
                    Close(stream);
                    break;
                default:
                    if ((uint)pdu.Command != 0x102) // alert_notification has no response
                        Send(new SmppPDU { Command = CommandSet.GenericNack, Status = CommandStatus.ESME_RINVCMDID, Sequence = pdu.Sequence });
                    break;
            }
        }

        // Closes the connection the stream belongs to (once); pending waits end with no answer.
        void Close(NetworkStream which)
        {
            lock (stateLock)
            {
                if (which == null || which != stream) return;
                stream = null; Status = ConnectionStatus.Closed; StopEnquireLink();
                try { tcp.Close(); } catch (Exception) { }
                tcp = null;
            }
            foreach (var t in waiting.Values) t.TrySetResult(null);
            asyncSent.Clear(); // sent, unanswered async parts get no event: their answers can no longer arrive
            Raise(() => evDisconnected?.Invoke(this));
        }

        static void Raise(Action a) { try { a(); } catch (Exception) { } }
    }
}
