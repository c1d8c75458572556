/*
 * Fills message templates. GetParameters finds placeholder tokens in a text, and ReplaceParameters
 * swaps each one for either a message header value or a recipient property read through
 * DataBinder.Eval. The two-argument ReplaceParameters chains these two steps. Template files are
 * checked on disk, optionally with a culture code inserted before the extension.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Web.UI;

using SMSCenter;
using SMSCenter.Utils;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.Services;

namespace SMSCenter.Gateway.Templates
{
    /// <summary>
    /// Şablon yöneticisi Servisi
    /// </summary>
    public class TemplateManager : ServiceBase
    {
        #region Sabitler

        private const string PARAMETER_REGEX = @"\[\%\@[\w|\.]+\%\]|\[\%\![\w|\.]+\%\]";

        public const string HEADER_TEMPLATE_PATH = "egp:templatepath";
        public const string HEADER_TEMPLATE_CULTURE = "egp:templateculture";
        public const string HEADER_ATTACHMENT_PATHS = "egp:attachmentPaths";
        public const string HEADER_INLINE_ATTACHMENT_PATHS = "egp:inlineattachmentPaths";
        public const string HEADER_BCC = "egp:bcc";
        public const string HEADER_EMAIL_ADDRESS = "egp:emailaddress";
        public const string HEADER_SENDER_NAME = "egp:sendername";
        public const string HEADER_ISHTML = "egp:ishtml";

        #endregion


        #region Kurucu

        /// <summary>
        /// Nesne kurucu
        /// </summary>
        public TemplateManager()
        {
        }

        #endregion


        #region Metodlar

        public string[] GetParameters(string text)
        {
            List<string> parameterlist = new List<string>();
            // Matches come back in text order with repeats kept; "Hi [%!Name%], [%!Name%]" gives
            // the token twice, and the second pass of the replace loop finds nothing left to
            // replace.
            MatchCollection matches = Regex.Matches(text,PARAMETER_REGEX, RegexOptions.IgnoreCase);
            foreach (Match m in matches)
            {
                parameterlist.Add(m.Value);
            }
            return parameterlist.ToArray();
        }

        /// <summary>
        ///  Verilen şablon metninin içindeki ilgili parametreleri 
        ///  recipient içeriğiyle değiştirip yeni metni döndürür.
        /// </summary>
        /// <param name="templateText">Şablon metni</param>
        /// <param name="recipient">Recipient nesnesi</param>
        /// <returns></returns>
        public string ReplaceParameters(string templateText, string[] parameters, Recipient recipient)
        {
            string text = templateText;
            MessageHeader h = recipient.Parent.Header;
            foreach (string para in parameters) 
            {           
                // Strips the three-character opener and the two-character closer: "[%@sender%]"
                // has length 11, so Substring(3, 6) gives "sender". Strings shorter than 5 throw
                // ArgumentOutOfRangeException.
                string pname = para.Substring(3, para.Length - 5);
                // mesaj ayarlarından alınacak
                string val = para;
                if (para.StartsWith("[%@", StringComparison.InvariantCulture))
                {
                    // A header that is missing or null leaves the token in the text unchanged,
                    // because val still holds the token itself.
                    if (h[pname] != null)
                        val = h[pname];
                }
                
                // özellik olarak eval edilecek
                if (para.StartsWith("[%!", StringComparison.InvariantCulture))
                {
                    try
                    {
                        // Eval follows a dotted property path on the recipient, such as
                        // "Parent.Header"; a null result throws on ToString and ends up in the
                        // catch.
                        val = DataBinder.Eval(recipient, pname).ToString();
                    }
                    catch (Exception exx)
                    {
                        // The failure text goes into the output, for example "[%!Phone%]-->"
                        // followed by the exception message, instead of failing the whole
                        // template.
                        val = string.Format(System.Globalization.CultureInfo.InvariantCulture,"{0}-->{1}", para,exx.Message);
                    }
                }
                text = text.Replace(para, val);
            }         

            return text;
        }

        public string ReplaceParameters(string templateText, Recipient recipient)
        {
            return ReplaceParameters(templateText,GetParameters(templateText), recipient);
        }

        /// <summary>
        /// Culture durumuna göre dosya adını yeniden düzenler. Culture kod boşsa orjinal path döner.
        /// </summary>
        /// <param name="templatePath"></param>
        /// <param name="cultureCode"></param>
        /// <returns></returns>
        private static string getCulturedPath(string templatePath, string cultureCode)
        {
            // For "mail.htm" and "en", GetExtension gives ".htm" and the result is "mail.en.htm";
            // a path with no extension, such as "mail", becomes "mail.en".
            if (!string.IsNullOrEmpty(cultureCode))
                return Path.ChangeExtension(templatePath, cultureCode + Path.GetExtension(templatePath));
            else
                return templatePath;
        }
        
        
        public bool IsTemplateExist(string templatePath)
        {
            return IsTemplateExist(templatePath, string.Empty);
        }

        public bool IsTemplateExist(string templatePath, string cultureCode)
        {
            // File.Exists returns false rather than throwing for a missing or unreadable path.
            return File.Exists(getCulturedPath(templatePath, cultureCode));
        }
        #endregion

    }
}
