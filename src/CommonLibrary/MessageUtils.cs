using System.Collections.Generic;

namespace CMFNET.CommonLibrary.Misc
{
    /// <summary>
    /// SMS lengths and part splitting. Sms: GSM 03.38 7-bit default alphabet, where the extension
    /// table's characters take two septets; 160 septets in one part, 153 in each part of a
    /// concatenated message. Turkce: the 7-bit alphabet with the Turkish single shift table, whose
    /// header leaves 155 septets in one part and 149 in each concatenated part. Unicode: UCS-2, 70
    /// characters in one part and 67 in each concatenated part. Vodafone sends Turkish text with
    /// the Turkish rules.
    /// </summary>
    public static class MessageUtils
    {
        private const string GsmDefault =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        private const string GsmExtension = "^{}\\[~]|€\f";
        private const string TurkishShift = "ŞşĞğİıç";

        public static int GetSmsCharacterLength(char ch)
        {
            return GsmExtension.IndexOf(ch) >= 0 ? 2 : 1;
        }

        public static int GetSmsMessageLength(string text)
        {
            return septets(text, GetSmsCharacterLength);
        }

        public static string[] GetSmsMessageParts(string text)
        {
            return split(text, 160, 153, GetSmsCharacterLength);
        }

        public static int GetTurkceSmsMessageLength(string text)
        {
            return septets(text, turkishLength);
        }

        public static string[] GetTurkceSmsMessageParts(string text)
        {
            return split(text, 155, 149, turkishLength);
        }

        public static int GetUnicodeSmsMessageLength(string text)
        {
            return text.Length;
        }

        public static string[] GetUnicodeSmsMessageParts(string text)
        {
            return split(text, 70, 67, ch => 1);
        }

        public static int GetVodafoneSmsMessageLength(string text)
        {
            return GetTurkceSmsMessageLength(text);
        }

        public static string[] GetVodafoneSmsMessageParts(string text)
        {
            return GetTurkceSmsMessageParts(text);
        }

        private static int turkishLength(char ch)
        {
            return TurkishShift.IndexOf(ch) >= 0 ? 2 : GetSmsCharacterLength(ch);
        }

        private static int septets(string text, System.Func<char, int> charLength)
        {
            int length = 0;
            foreach (char ch in text)
            {
                length += charLength(ch);
            }
            return length;
        }

        /// <summary>
        /// One part when the whole text fits in singleSize, else parts of at most partSize; a
        /// two-septet character is never cut in two.
        /// </summary>
        private static string[] split(string text, int singleSize, int partSize, System.Func<char, int> charLength)
        {
            if (septets(text, charLength) <= singleSize)
            {
                return new[] { text };
            }
            List<string> parts = new List<string>();
            int start = 0, size = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int length = charLength(text[i]);
                if (size + length > partSize)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i;
                    size = 0;
                }
                size += length;
            }
            parts.Add(text.Substring(start));
            return parts.ToArray();
        }
    }
}
