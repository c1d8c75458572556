// Stand-in for the Inetlab.SMPP library (1.x API shape) with only the members the program calls,
// written from the program's call sites. This file: the PDU classes of Inetlab.SMPP.PDU and their
// SMPP v3.4 wire encoding (big-endian header: command_length, command_id, command_status, sequence).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Inetlab.SMPP.Common;

namespace Inetlab.SMPP.PDU
{
    public class SmppPDU
    {
        public CommandSet Command { get; internal set; }
        public CommandStatus Status { get; set; }
        public uint Sequence { get; internal set; }
        /// <summary>The client that sent or received this PDU.</summary>
        public SmppClient Client { get; internal set; }

        internal virtual void WriteBody(List<byte> b) { }
        internal virtual void ReadBody(PduReader r) { }

        internal byte[] ToBytes()
        {
            var b = new List<byte>(64);
            PduReader.PutUInt(b, 0); PduReader.PutUInt(b, (uint)Command);
            PduReader.PutUInt(b, (uint)Status); PduReader.PutUInt(b, Sequence);
            WriteBody(b);
            var a = b.ToArray();
            a[0] = (byte)(a.Length >> 24); a[1] = (byte)(a.Length >> 16); a[2] = (byte)(a.Length >> 8); a[3] = (byte)a.Length;
            return a;
        }

        /// <summary>Decodes one whole PDU (header included). Unknown commands come back as a bare SmppPDU.</summary>
        internal static SmppPDU Parse(byte[] data)
        {
            var r = new PduReader(data, 4);
            var command = (CommandSet)r.UInt();
            SmppPDU p;
            switch (command)
            {
                case CommandSet.BindReceiverResp: case CommandSet.BindTransmitterResp: case CommandSet.BindTransceiverResp: p = new BindResp(); break;
                case CommandSet.UnbindResp: p = new UnBindResp(); break;
                case CommandSet.SubmitSmResp: p = new SubmitSmResp(); break;
                case CommandSet.DeliverSm: p = new DeliverSm(); break;
                // In this stub, any command other than the bind responses, unbind_resp,
                // submit_sm_resp and deliver_sm becomes a bare SmppPDU. Inetlab.SMPP has its own
                // PDU classes for others, such as EnquireLink and GenericNack.
                default: p = new SmppPDU(); break;
            }
            p.Command = command; p.Status = (CommandStatus)r.UInt(); p.Sequence = r.UInt();
            if (r.Remaining > 0) p.ReadBody(r);
            return p;
        }
    }

    /// <summary>bind_transmitter / bind_receiver / bind_transceiver (sent only).</summary>
    internal class BindPdu : SmppPDU
    {
        internal string SystemId, Password, SystemType; internal byte AddrTon, AddrNpi;
        internal override void WriteBody(List<byte> b)
        {
            PduReader.PutString(b, SystemId); PduReader.PutString(b, Password); PduReader.PutString(b, SystemType);
            b.Add(0x34); b.Add(AddrTon); b.Add(AddrNpi); PduReader.PutString(b, "");
        }
    }

    public class BindResp : SmppPDU
    {
        /// <summary>system_id of the SMSC.</summary>
        public string SystemId { get; internal set; }
        internal override void ReadBody(PduReader r) { SystemId = r.CString(); }
    }

    public class UnBindResp : SmppPDU { }

    public class SubmitSmResp : SmppPDU
    {
        public string MessageId { get; set; }
        internal override void ReadBody(PduReader r) { MessageId = r.CString(); }
        internal override void WriteBody(List<byte> b) { PduReader.PutString(b, MessageId); } // also used for deliver_sm_resp
    }

    /// <summary>Common body of submit_sm and deliver_sm (spec 4.4.1 / 4.6.1).</summary>
    public abstract class SingleMessagePDU : SmppPDU
    {
        internal string ServiceType = "", ScheduleDeliveryTime = "", ValidityPeriod = "";
        internal byte EsmClass, ProtocolId, PriorityFlag, RegisteredDelivery, DataCoding;
        internal byte[] UserData = new byte[0]; // short_message, UDH included
        internal Dictionary<ushort, byte[]> Tlvs = new Dictionary<ushort, byte[]>();

        public string SourceAddr { get; internal set; }
        public byte SourceAddrTon { get; internal set; }
        public byte SourceAddrNpi { get; internal set; }
        public string DestAddr { get; internal set; }
        public byte DestAddrTon { get; internal set; }
        public byte DestAddrNpi { get; internal set; }
        /// <summary>Text of this PDU (of this part only, for a concatenated message).</summary>
        public string MessageText { get; internal set; }

        internal override void WriteBody(List<byte> b)
        {
            PduReader.PutString(b, ServiceType); b.Add(SourceAddrTon); b.Add(SourceAddrNpi); PduReader.PutString(b, SourceAddr);
            b.Add(DestAddrTon); b.Add(DestAddrNpi); PduReader.PutString(b, DestAddr);
            b.Add(EsmClass); b.Add(ProtocolId); b.Add(PriorityFlag);
            PduReader.PutString(b, ScheduleDeliveryTime); PduReader.PutString(b, ValidityPeriod);
            b.Add(RegisteredDelivery); b.Add(0); b.Add(DataCoding); b.Add(0);
            b.Add((byte)UserData.Length); b.AddRange(UserData);
        }

        internal override void ReadBody(PduReader r)
        {
            ServiceType = r.CString(); SourceAddrTon = r.Byte(); SourceAddrNpi = r.Byte(); SourceAddr = r.CString();
            DestAddrTon = r.Byte(); DestAddrNpi = r.Byte(); DestAddr = r.CString();
            EsmClass = r.Byte(); ProtocolId = r.Byte(); PriorityFlag = r.Byte();
            ScheduleDeliveryTime = r.CString(); ValidityPeriod = r.CString();
            RegisteredDelivery = r.Byte(); r.Byte(); DataCoding = r.Byte(); r.Byte();
            UserData = r.Bytes(r.Byte());
            while (r.Remaining >= 4) { ushort tag = (ushort)((r.Byte() << 8) | r.Byte()); int len = (r.Byte() << 8) | r.Byte(); Tlvs[tag] = r.Bytes(len); }
            byte[] payload;
            if (UserData.Length == 0 && Tlvs.TryGetValue(0x0424, out payload)) UserData = payload; // message_payload
        }
    }

    public class SubmitSm : SingleMessagePDU
    {
        /// <summary>Set when this is one part of a concatenated message, else null.</summary>
        public Concatenation Concatenation { get; internal set; }
        /// <summary>The submit_sm_resp, once it has arrived.</summary>
        public SubmitSmResp Response { get; internal set; }
    }

    public class DeliverSm : SingleMessagePDU
    {
        public MessageTypes MessageType => (MessageTypes)(EsmClass & 0x3C);
        /// <summary>Parsed delivery receipt; null unless MessageType is SMSC_DeliveryReceipt.</summary>
        public Receipt Receipt { get; private set; }

        static readonly Regex ReceiptField = new Regex(@"(?i)\b(id|stat|err):(\S*)|\btext:(.*)$", RegexOptions.Singleline);

        internal override void ReadBody(PduReader r)
        {
            base.ReadBody(r);
            bool udhi = (EsmClass & 0x40) != 0 && UserData.Length > 0;
            var sm = udhi ? SMS.Slice(UserData, UserData[0] + 1) : UserData;
            // Receipt texts are plain ASCII in practice, so they are not read through the GSM table.
            MessageText = MessageType == MessageTypes.SMSC_DeliveryReceipt && DataCoding == 0
                ? Encoding.GetEncoding(28591).GetString(sm) : SMS.Decode(sm, DataCoding);
            if (MessageType != MessageTypes.SMSC_DeliveryReceipt) return;

            var rc = new Receipt { MessageId = "", ErrorCode = "", Text = "", State = MessageState.Unknown };
            foreach (Match m in ReceiptField.Matches(MessageText))
            {
                if (m.Groups[3].Success) { rc.Text = m.Groups[3].Value.Trim(); continue; }
                string key = m.Groups[1].Value.ToLowerInvariant(), v = m.Groups[2].Value;
                if (key == "id") rc.MessageId = v; else if (key == "err") rc.ErrorCode = v; else rc.State = StateOf(v);
            }
            byte[] tlv; // receipted_message_id and message_state TLVs win over the text when present
            if (Tlvs.TryGetValue(0x001E, out tlv) && tlv.Length > 1) rc.MessageId = Encoding.ASCII.GetString(tlv).TrimEnd('\0');
            if (Tlvs.TryGetValue(0x0427, out tlv) && tlv.Length == 1) rc.State = (MessageState)tlv[0];
            Receipt = rc;
        }

        static MessageState StateOf(string stat)
        {
            string s = stat.ToUpperInvariant();
            if (s.StartsWith("DELIV")) return MessageState.Delivered;
            if (s.StartsWith("EXPIR")) return MessageState.Expired;
            if (s.StartsWith("DELET")) return MessageState.Deleted;
            if (s.StartsWith("UNDEL")) return MessageState.Undeliverable;
            if (s.StartsWith("ACCEP")) return MessageState.Accepted;
            if (s.StartsWith("REJEC")) return MessageState.Rejected;
            if (s.StartsWith("ENROU")) return MessageState.Enroute;
            return MessageState.Unknown;
        }
    }

    internal class PduReader
    {
        readonly byte[] d; int p;
        internal PduReader(byte[] data, int pos) { d = data; p = pos; }
        internal int Remaining => d.Length - p;
        internal byte Byte() { if (p >= d.Length) throw new FormatException("PDU too short"); return d[p++]; }
        internal uint UInt() { return (uint)(Byte() << 24 | Byte() << 16 | Byte() << 8 | Byte()); }
        internal byte[] Bytes(int n) { if (n > Remaining) throw new FormatException("PDU too short"); var a = SMS.Slice(d, p, n); p += n; return a; }
        internal string CString()
        {
            int e = Array.IndexOf(d, (byte)0, p);
            if (e < 0) throw new FormatException("Unterminated C-octet string");
            var s = Encoding.ASCII.GetString(d, p, e - p); p = e + 1; return s;
        }
        internal static void PutUInt(List<byte> b, uint v) { b.Add((byte)(v >> 24)); b.Add((byte)(v >> 16)); b.Add((byte)(v >> 8)); b.Add((byte)v); }
        internal static void PutString(List<byte> b, string s) { if (!string.IsNullOrEmpty(s)) b.AddRange(Encoding.ASCII.GetBytes(s)); b.Add(0); }
    }
}
