// Stand-in for the SMSC the SMPP gateway binds to (SMPP v3.4): accepts a bind whose password is its
// system_id (others get ESME_RINVPASWD), answers enquire_link and unbind, gives each submit_sm an id MSG<n>,
// appends one line per part to submitted.log in its folder (time, id, source, dest, data_coding, part i/n,
// ref, text; tab-separated) and, when registered_delivery asks for a receipt, sends one about a second
// later: UNDELIV for a destination ending in 0, else DELIVRD.
// Control (shared HTTP host): GET /smpp/hold keeps submits unanswered, /smpp/down closes every session
// and refuses connections (as a stopped SMSC), /smpp/up serves again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SMSCenter.Stubs
{
    public class SmppServer
    {
        // GSM 03.38 default alphabet, one septet per octet; index = septet (0x1B escapes to the extension table).
        private const string Gsm = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?"
                                 + "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        private const string GsmExt = "\f^{}\\[~]|€";
        private static readonly byte[] GsmExtCodes = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private const uint BindReceiver = 0x01, BindTransmitter = 0x02, SubmitSm = 0x04, DeliverSm = 0x05,
            Unbind = 0x06, BindTransceiver = 0x09, EnquireLink = 0x15, Resp = 0x80000000;

        private readonly TcpListener listener;
        private readonly string log;
        private readonly List<Session> sessions = new List<Session>();
        private int count;
        private string mode = "up";

        private class Session
        {
            public NetworkStream Stream;
            public string SystemId = "";
            public uint Bind; // command_id of the bind, 0 while not bound
            private int sequence;

            public uint NextSequence() { return (uint)Interlocked.Increment(ref sequence); }

            public void Send(uint command, uint status, uint seq, byte[] body = null)
            {
                body = body ?? new byte[0];
                byte[] pdu = new byte[16 + body.Length];
                uint[] head = { (uint)pdu.Length, command, status, seq };
                for (int i = 0; i < 16; i++) pdu[i] = (byte)(head[i / 4] >> (24 - 8 * (i % 4)));
                body.CopyTo(pdu, 16);
                lock (this) Stream.Write(pdu, 0, pdu.Length);
            }
        }

        public SmppServer(int port, string folder)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            Directory.CreateDirectory(folder);
            log = Path.Combine(folder, "submitted.log");
            count = File.Exists(log) ? File.ReadLines(log).Count() : 0; // one line per submit_sm, so ids go on after a restart
        }

        public void Start()
        {
            Program.Accept(listener, serve);
        }

        public HttpReply Control(HttpRequest request)
        {
            string to = request.Path.Substring("/smpp/".Length).ToLowerInvariant();
            if (to != "up" && to != "hold" && to != "down") return new HttpReply("use /smpp/up, /smpp/hold or /smpp/down", "text/plain", 404);
            lock (sessions)
            {
                if (to == "down" && mode != "down") { listener.Stop(); sessions.ForEach(x => x.Stream.Close()); }
                if (to != "down" && mode == "down") Start();
                mode = to;
            }
            Console.WriteLine("stubs: smpp is " + to);
            return new HttpReply(to, "text/plain");
        }

        private void serve(TcpClient client)
        {
            Session s = new Session { Stream = client.GetStream() };
            lock (sessions) sessions.Add(s);
            try
            {
                byte[] head = new byte[16];
                while (read(s.Stream, head))
                {
                    uint length = uint32(head, 0), command = uint32(head, 4), seq = uint32(head, 12);
                    if (length < 16 || length > 65536) break;
                    byte[] body = new byte[length - 16];
                    if (!read(s.Stream, body)) break;
                    if ((command & Resp) != 0) continue; // deliver_sm_resp, enquire_link_resp, generic_nack: nothing to do
                    try
                    {
                        if (command == BindReceiver || command == BindTransmitter || command == BindTransceiver)
                        {
                            int p = 0;
                            string systemId = cstring(body, ref p);
                            if (cstring(body, ref p) != systemId) { s.Send(command | Resp, 0x0E, seq); continue; } // ESME_RINVPASWD, no body
                            s.SystemId = systemId;
                            s.Bind = command;
                            s.Send(command | Resp, 0, seq, z("SMSCSTUB"));
                        }
                        else if (command == EnquireLink) s.Send(EnquireLink | Resp, 0, seq);
                        else if (command == Unbind) { s.Bind = 0; s.Send(Unbind | Resp, 0, seq); }
                        else if (command == SubmitSm) submit(s, seq, body);
                        else s.Send(Resp, 0x03, seq); // generic_nack ESME_RINVCMDID
                    }
                    catch (Exception e) when (!(e is IOException))
                    {
                        s.Send(Resp, 0x02, seq); // generic_nack ESME_RINVCMDLEN: the body did not parse
                    }
                }
            }
            catch (Exception) { }
            lock (sessions) sessions.Remove(s);
            client.Close();
        }

        private void submit(Session s, uint seq, byte[] b)
        {
            if (s.Bind != BindTransmitter && s.Bind != BindTransceiver) { s.Send(SubmitSm | Resp, 0x04, seq); return; } // ESME_RINVBNDSTS
            if (mode != "up") return; // held: no answer
            int p = 0;
            cstring(b, ref p); // service_type
            byte sourceTon = b[p++], sourceNpi = b[p++];
            string source = cstring(b, ref p);
            byte destTon = b[p++], destNpi = b[p++];
            string dest = cstring(b, ref p);
            byte esm = b[p];
            p += 3; // esm_class, protocol_id, priority_flag
            cstring(b, ref p); cstring(b, ref p); // schedule_delivery_time, validity_period
            byte registered = b[p], coding = b[p + 2];
            int length = b[p + 4];
            byte[] sm = slice(b, p + 5, length);
            for (p += 5 + length; p + 4 <= b.Length; p += 4 + (b[p + 2] << 8 | b[p + 3])) // TLVs: message_payload stands for an empty short_message
                if ((b[p] << 8 | b[p + 1]) == 0x0424 && sm.Length == 0) sm = slice(b, p + 4, b[p + 2] << 8 | b[p + 3]);

            int part = 1, parts = 1;
            string reference = "-";
            if ((esm & 0x40) != 0 && sm.Length > 0)
            {
                int end = 1 + sm[0];
                // Only information element 0x00, the concatenation header with an 8-bit reference,
                // is read. Element 0x08, the 16-bit reference form that GSM 03.40 also defines,
                // leaves the part logged as 1/1 with reference "-", although its header is still
                // cut off below.
                for (int i = 1; i + 1 < end; i += 2 + sm[i + 1]) // information elements of the UDH
                    if (sm[i] == 0x00 && sm[i + 1] == 3) { reference = sm[i + 2].ToString(); parts = sm[i + 3]; part = sm[i + 4]; }
                sm = slice(sm, end, sm.Length - end);
            }
            string text = decode(sm, coding);
            string id = "MSG" + Interlocked.Increment(ref count);
            DateTime submitted = DateTime.Now;
            lock (sessions)
            {
                File.AppendAllText(log, string.Join("\t", submitted.ToString("yyyy-MM-dd HH:mm:ss"), id, source, dest, coding,
                    part + "/" + parts, reference, text.Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n")) + "\n");
            }
            Console.WriteLine("stubs: smpp kept " + id + " from " + source + " to " + dest + " (data_coding " + coding + ", part " + part + "/" + parts + ") in " + log);
            s.Send(SubmitSm | Resp, 0, seq, z(id));
            // A request for failure receipts only (value 2) gets no receipt here, even for a
            // destination ending in 0. SMPP v3.4 has the SMSC send a receipt in that case when the
            // message fails.
            if ((registered & 0x03) == 0x01) // receipt on final outcome (0x02 asks only for failures)
            {
                byte[] addresses = new[] { new byte[] { 0, destTon, destNpi }, z(dest), new byte[] { sourceTon, sourceNpi }, z(source) }.SelectMany(a => a).ToArray();
                Task.Delay(1000).ContinueWith(_ => receipt(s, id, addresses, submitted, text, dest.EndsWith("0")));
            }
        }

        private void receipt(Session from, string id, byte[] addresses, DateTime submitted, string text, bool undelivered)
        {
            // To the submitting session if it can receive, else to a receiver or transceiver bound with the same system_id.
            Session to;
            lock (sessions)
                to = sessions.Where(x => x.SystemId == from.SystemId && (x.Bind == BindReceiver || x.Bind == BindTransceiver))
                             .OrderBy(x => x == from ? 0 : 1).FirstOrDefault();
            if (to == null) { Console.WriteLine("stubs: smpp has no receiver bound as " + from.SystemId + ", receipt for " + id + " dropped"); return; }
            byte[] message = Latin1.GetBytes("id:" + id + " sub:001 dlvrd:" + (undelivered ? "000" : "001") + " submit date:" + submitted.ToString("yyMMddHHmm") + " done date:"
                + DateTime.Now.ToString("yyMMddHHmm") + (undelivered ? " stat:UNDELIV err:001 text:" : " stat:DELIVRD err:000 text:") + (text.Length > 20 ? text.Substring(0, 20) : text));
            List<byte> body = new List<byte>(addresses);
            body.AddRange(new byte[] { 0x04, 0, 0, 0, 0, 0, 0, 0, 0, (byte)message.Length }); // esm_class receipt, times "", data_coding 0
            body.AddRange(message);
            body.AddRange(new byte[] { 0x00, 0x1E, 0, (byte)(id.Length + 1) }); body.AddRange(z(id)); // receipted_message_id
            body.AddRange(new byte[] { 0x04, 0x27, 0, 1, (byte)(undelivered ? 5 : 2) }); // message_state UNDELIVERABLE or DELIVERED
            try
            {
                to.Send(DeliverSm, 0, to.NextSequence(), body.ToArray());
                Console.WriteLine("stubs: smpp sent the receipt for " + id + " to " + to.SystemId);
            }
            catch (Exception e) { Console.WriteLine("stubs: smpp could not send the receipt for " + id + ": " + e.Message); }
        }

        private static string decode(byte[] b, byte coding)
        {
            if (coding == 8) return Encoding.BigEndianUnicode.GetString(b);
            // Every data_coding other than 0 (read with the GSM table below) and 8 (UCS-2) is
            // decoded as Latin-1. SMPP v3.4 gives Latin-1 only to value 3 and uses other values
            // for IA5 and binary data.
            if (coding != 0) return Latin1.GetString(b);
            StringBuilder text = new StringBuilder(b.Length);
            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] == 0x1B && i + 1 < b.Length) { int x = Array.IndexOf(GsmExtCodes, b[++i]); text.Append(x >= 0 ? GsmExt[x] : ' '); }
                else text.Append(Gsm[b[i] & 0x7F]);
            }
            return text.ToString();
        }

        private static bool read(NetworkStream stream, byte[] buffer)
        {
            for (int done = 0, n; done < buffer.Length; done += n)
                if ((n = stream.Read(buffer, done, buffer.Length - done)) <= 0) return false;
            return true;
        }

        private static uint uint32(byte[] b, int i) { return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]); }
        private static string cstring(byte[] b, ref int p) { int end = Array.IndexOf(b, (byte)0, p); string s = Encoding.ASCII.GetString(b, p, end - p); p = end + 1; return s; }
        private static byte[] slice(byte[] b, int start, int length) { byte[] r = new byte[length]; Array.Copy(b, start, r, 0, length); return r; }
        private static byte[] z(string s) { return Encoding.ASCII.GetBytes(s + "\0"); }
    }
}
