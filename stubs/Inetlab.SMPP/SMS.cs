// Stand-in for the Inetlab.SMPP library (1.x API shape) with only the members the program calls,
// written from the program's call sites. This file: the SMS.ForSubmit() builder, text encoding by
// DataCodings and splitting into concatenated parts (UDH 05 00 03 ref total seq, esm_class UDHI).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Inetlab.SMPP.Common;
using Inetlab.SMPP.PDU;

namespace Inetlab.SMPP
{
    public static class SMS
    {
        public static SubmitSmBuilder ForSubmit() { return new SubmitSmBuilder(); }

        // GSM 03.38 default alphabet; index = septet value (0x1B is the escape to the extension table).
        const string Gsm = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?"
                         + "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        const string GsmExt = "\f^{}\\[~]|€";
        static readonly byte[] GsmExtCodes = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>Default: GSM default alphabet, one octet per septet (unmappable -> '?'); UCS2: UTF-16BE; else Latin-1 bytes.</summary>
        internal static byte[] Encode(string s, DataCodings coding)
        {
            if (coding == DataCodings.UCS2) return Encoding.BigEndianUnicode.GetBytes(s);
            if (coding != DataCodings.Default) return Latin1.GetBytes(s);
            var b = new List<byte>(s.Length);
            foreach (char c in s)
            {
                int i = c == '\u001b' ? -1 : Gsm.IndexOf(c), x = GsmExt.IndexOf(c);
                if (i >= 0) b.Add((byte)i);
                else if (x >= 0) { b.Add(0x1B); b.Add(GsmExtCodes[x]); }
                else b.Add((byte)'?');
            }
            return b.ToArray();
        }

        internal static string Decode(byte[] b, byte dataCoding)
        {
            if (dataCoding == (byte)DataCodings.UCS2) return Encoding.BigEndianUnicode.GetString(b);
            if (dataCoding != (byte)DataCodings.Default) return Latin1.GetString(b);
            var sb = new StringBuilder(b.Length);
            for (int i = 0; i < b.Length; i++)
            {
                if (b[i] == 0x1B && i + 1 < b.Length) { int x = Array.IndexOf(GsmExtCodes, b[++i]); sb.Append(x >= 0 ? GsmExt[x] : ' '); }
                else sb.Append(Gsm[b[i] & 0x7F]);
            }
            return sb.ToString();
        }

        internal static byte[] Slice(byte[] a, int start, int count = -1)
        {
            if (count < 0) count = Math.Max(0, a.Length - start);
            var r = new byte[count]; Array.Copy(a, start, r, 0, count); return r;
        }

        /// <summary>Splits text into parts: (part text, encoded bytes). A surrogate pair or a GSM escape pair is never split.</summary>
        internal static List<KeyValuePair<string, byte[]>> Split(string text, DataCodings coding)
        {
            int single = coding == DataCodings.Default ? 160 : 140, multi = coding == DataCodings.Default ? 153 : 134;
            var units = new List<string>();
            for (int i = 0; i < text.Length; i++)
                units.Add(char.IsHighSurrogate(text[i]) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]) ? text.Substring(i++, 2) : text[i].ToString());
            var encoded = units.Select(u => Encode(u, coding)).ToList();
            var parts = new List<KeyValuePair<string, byte[]>>();
            if (encoded.Sum(e => e.Length) <= single) { parts.Add(new KeyValuePair<string, byte[]>(text, encoded.SelectMany(e => e).ToArray())); return parts; }
            var sb = new StringBuilder(); var bytes = new List<byte>();
            for (int i = 0; i < units.Count; i++)
            {
                if (bytes.Count + encoded[i].Length > multi) { parts.Add(new KeyValuePair<string, byte[]>(sb.ToString(), bytes.ToArray())); sb.Clear(); bytes.Clear(); }
                sb.Append(units[i]); bytes.AddRange(encoded[i]);
            }
            parts.Add(new KeyValuePair<string, byte[]>(sb.ToString(), bytes.ToArray()));
            return parts;
        }
    }

    public class SubmitSmBuilder
    {
        string from = "", to = "", text = "", validity = ""; byte fromTon, fromNpi, toTon, toNpi, registered;
        DataCodings coding = DataCodings.Default;

        internal SubmitSmBuilder() { }
        public SubmitSmBuilder From(string address, byte ton, byte npi) { from = address ?? ""; fromTon = ton; fromNpi = npi; return this; }
        public SubmitSmBuilder To(string address, byte ton, byte npi) { to = address ?? ""; toTon = ton; toNpi = npi; return this; }
        public SubmitSmBuilder Coding(DataCodings dataCoding) { coding = dataCoding; return this; }
        public SubmitSmBuilder Text(string message) { text = message ?? ""; return this; }
        /// <summary>Relative validity period, "YYMMDDhhmmss000R" (days capped at 99).</summary>
        public SubmitSmBuilder ExpireIn(TimeSpan t)
        {
            validity = string.Format("0000{0:00}{1:00}{2:00}{3:00}000R", Math.Min(99, t.Days), t.Hours, t.Minutes, t.Seconds);
            return this;
        }
        /// <summary>registered_delivery = 1: SMSC delivery receipt on final outcome.</summary>
        public SubmitSmBuilder DeliveryReceipt() { registered = 1; return this; }

        /// <summary>One submit_sm per part; sequence numbers are taken from the client now.</summary>
        public IList<SubmitSm> Create(SmppClient client)
        {
            var parts = SMS.Split(text, coding);
            byte reference = client.NextReference();
            var list = new List<SubmitSm>(parts.Count);
            for (int i = 0; i < parts.Count; i++)
            {
                var sm = new SubmitSm
                {
                    Command = CommandSet.SubmitSm, Sequence = client.NextSequence(), Client = client,
                    SourceAddr = from, SourceAddrTon = fromTon, SourceAddrNpi = fromNpi,
                    DestAddr = to, DestAddrTon = toTon, DestAddrNpi = toNpi,
                    ValidityPeriod = validity, RegisteredDelivery = registered, DataCoding = (byte)coding,
                    MessageText = parts[i].Key, UserData = parts[i].Value
                };
                if (parts.Count > 1)
                {
                    sm.Concatenation = new Concatenation { ReferenceNumber = reference, Total = (byte)parts.Count, SequenceNumber = (byte)(i + 1) };
                    sm.EsmClass |= 0x40;
                    sm.UserData = new byte[] { 5, 0, 3, reference, (byte)parts.Count, (byte)(i + 1) }.Concat(parts[i].Value).ToArray();
                }
                list.Add(sm);
            }
            return list;
        }
    }
}
