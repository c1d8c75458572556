/*
 * Holds one number format and rewrites a phone address into country-code-first digits, with no
 * plus sign and no dialling prefix. Its values are fixed by the constructor.
 */
using System;

namespace SMSCenter.Gateway.Routes
{
    public class Format
    {
        private string name, countryCode, idd, ndd;

        public Format(string name, string countryCode, string idd, string ndd)
        {
            this.name = name;
            this.countryCode = countryCode;
            this.idd = idd;
            this.ndd = ndd;
        }

        public string Name
        {
            get { return name; }
        }

        public string CountryCode
        {
            get { return countryCode; }
        }

        public string Idd
        {
            get { return idd; }
        }

        public string Ndd
        {
            get { return ndd; }
        }

        /// <summary>
        /// The rules run in order and the first match wins: strip a leading '+'; else strip Idd;
        /// else replace Ndd with the country code; else prepend the country code unless it is
        /// already there. With country code 44, Idd 00 and Ndd 0, both "+447700" and "00447700"
        /// become "447700", and "07700" becomes "447700". An empty address throws on [0]. An empty
        /// Ndd matches every remaining address, so the country code is prepended to all of them.
        /// </summary>
        public string FixNumber(string address)
        {
            string retAddr = address;

            if (retAddr[0] == '+')
            {
                retAddr = retAddr.Substring(1);
            }
            else if (retAddr.StartsWith(Idd))
            {
                retAddr = retAddr.Substring(Idd.Length);
            }
            else if (retAddr.StartsWith(Ndd))
            {
                retAddr = countryCode + retAddr.Substring(Ndd.Length);
            }
            else if (!retAddr.StartsWith(CountryCode))
            {
                retAddr = countryCode + retAddr;
            }

            return retAddr;
        }
    }
}
