/*
 * Normalizes recipient phone numbers to a digit string without a leading plus or 00. The Recipient
 * overload normalizes only sms, unicodesms, mms and turkcesms messages. The string overload either
 * strips an international prefix and returns at once, or keeps only the digits and, when the
 * number is short, prepends a calling prefix chosen by the user's country code.
 */
using System;
using SMSCenter.Gateway.Formatter;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Users;

namespace SMSCenter.Gateway.Formater.Internals
{
    public class GsmFormatter : ServiceBase, IFormatter
    {
        public string FixAddress(User user, Recipient recipient)
        {
            var address = recipient.Address;
            if (recipient.Parent.MessageType.Key == "sms" || 
                recipient.Parent.MessageType.Key == "unicodesms" || 
                recipient.Parent.MessageType.Key == "mms" ||
                recipient.Parent.MessageType.Key == "turkcesms")
            {
                address = FixAddress(user, address);
            }

            return address;
        }

        public string FixAddress(User user, string address)
        {

            var result = address;

            // Only the prefix is removed here and on the 00 path; no non-digit stripping or
            // country rule is applied.
            if (result.StartsWith("+"))
            {
                result = result.Substring(1);
                return result;
            }

            if (result.StartsWith("00"))
            {
                result = result.Substring(2);
                return result;
            }

            // An address with no digits becomes empty here and still gets the tr, ua or ru prefix
            // below.
            var onlyNumber = "";

            foreach (var c in result)
            {
                if (Char.IsDigit(c))
                    onlyNumber += c;
            }

            result = onlyNumber;

            // Other country codes keep the digits as they are. Examples: tr 5321234567 gives
            // 905321234567; ua 0441234567 and 80441234567 both give 380441234567; ru 9161234567
            // gives 79161234567.
            switch (user.CountryCode)
            {
                case "tr": //Türkiye rakamları 5xxyyyyyyy
                    if (result.Length < 12)
                    {
                        if (result.Length >= 11 && result[0] == '0') //05xxyyyyyyy
                            result = "9" + result;
                        else    //5xxyyyyyyy ise 905xxyyyyyyy
                            result = "90" + result;
                    }
                    break;
                case "ua":
                    if (result.Length < 12)
                    {
                        if (result.Length >= 11 && result[0] == '8' && result[1] == '0') // 8 0xx yyy yy yy
                            result = "3" + result; // 3 80xx yyy yy yy
                        else if (result.Length >= 10 && result[0] == '0') // 0 xx yyy yy yy
                            result = "38" + result; // 3 8 0xx yyy yy yy
                        else
                            result = "380" + result;
                    }
                    break;
                case "ru":
                    if (result.Length < 11)
                        result = "7" + result;
                    break;
                
            }
            
            return result;
        }

        
    }

}
