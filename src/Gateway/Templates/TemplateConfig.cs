/*
 * Builds one System.Net.Mail message per recipient from a template. Header values on the
 * recipient's parent message override HTML mode, sender, subject and Bcc, and can add attachments.
 * Placeholders are found with Templates.GetParameters and filled with ReplaceParameters; the
 * template's subject and body lists are found once in initSelf, while a header subject is parsed
 * on every call. Each call creates fresh Attachment and LinkedResource objects from the stored
 * file paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Mail;
using System.Text;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.ConfigFile;

namespace SMSCenter.Gateway.Templates
{
    /// <summary>
    /// E-mail template loaded from an XML config. Relative paths are resolved against the config
    /// file's folder, and the body is read and the inline files and attachments are listed once in the constructor.
    /// </summary>
    public class TemplateConfig : XmlConfigFile
    {
        /// <summary>
        /// The folder that holds the config file; relative body and attachment paths resolve
        /// against it.
        /// </summary>
        private readonly string workingPath;
        private string body = string.Empty;
        /// <summary>
        /// These start as empty arrays, so the loops in CreateMessage do nothing when no paths are
        /// configured.
        /// </summary>
        private string[] linkedResourcePaths = new string[0];
        private string[] attachmentPaths = new string[0];
        private string[] paramsBody = new string[0];
        private string[] paramsSubject = new string[0];

        [Description("bu templatin hızlı gönderim için chache de tutulmasını sağlar.")]
        [Config("True")]
        public bool IsChacheTemplate;

        [Description("Bu template üzerinden gönderilen mailler için email adresi")]
        [Config("")]
        public string EmailAddress;

        [Description("Mail için gönderici adı")]
        [Config("")]
        public string SenderName;

        [Description("Gönderilen mesajın otomatik eklenecek alıcıları")]
        [Config("")]
        public string Bcc;

        [Description("Mesajın konu satırı,yer tutucu kullanılabilir.")]
        [Config("")]
        public string Subject;

        [Description("Gönderilen maile otomatik olarak eklenecek dizin yada dosya pathi.")]
        [Config("")]
        public string AttachmentPath;

        [Description("Html mailler için inline yüklenecek dizin yada dosya adı.")]
        [Config("")]
        public string InlineAttachmentPath;

        [Description("mesaj içeriğinin bulunduğu dosya.")]
        [Config("")]
        public string BodyFilePath;
        
        [Description("mesaj html biçimindemi gönderilcek.")]
        [Config("False")]
        public bool IsHtml;

        public TemplateConfig(string configFile)
            : base(configFile)
        {
            // Set before initSelf, which resolves every relative path against it. The config
            // fields initSelf reads are already filled by the base constructor.
            this.workingPath = Path.GetDirectoryName(configFile);

            initSelf();
        }

        private void initSelf()
        {
            if (!string.IsNullOrEmpty(BodyFilePath))
            {
                // Read as UTF-8. A missing file makes the constructor throw.
                body = File.ReadAllText(MainSystem.Context.Paths.ResolvePath(BodyFilePath, workingPath), Encoding.UTF8);
            }

            if (!string.IsNullOrEmpty(InlineAttachmentPath))
            {
                // Every file in the folder becomes an inline resource of each message. Its ContentId
                // is the file name, which an HTML body references as cid:filename.
                linkedResourcePaths = Directory.GetFiles(MainSystem.Context.Paths.ResolvePath(InlineAttachmentPath, workingPath));
            }

            if (!string.IsNullOrEmpty(AttachmentPath))
            {
                // The file paths are kept so that every message built from this template gets its
                // own Attachment objects.
                attachmentPaths = Directory.GetFiles(MainSystem.Context.Paths.ResolvePath(AttachmentPath, workingPath));
            }

            paramsSubject = MainSystem.Context.Gateway.Templates.GetParameters(Subject);
            paramsBody = MainSystem.Context.Gateway.Templates.GetParameters(body);
        }

        public MailMessage CreateMessage(Recipient recipient)
        {
            MailMessage retVal = new MailMessage();
            // A non-empty egp:ishtml header is parsed with bool.Parse, which accepts only true or
            // false in any case and throws otherwise. An empty header falls back to the template's
            // IsHtml.
            retVal.IsBodyHtml = (recipient.Parent.Header["egp:ishtml"] != string.Empty ? bool.Parse(recipient.Parent.Header["egp:ishtml"]) : IsHtml);

            string senderName = (recipient.Parent.Header["egp:sendername"] != string.Empty ? recipient.Parent.Header["egp:sendername"] : SenderName);
            string emailAddress = (recipient.Parent.Header["egp:emailaddress"] != string.Empty ? recipient.Parent.Header["egp:emailaddress"] : EmailAddress);
            // With no address from the header or the template, both address and name come from the
            // system admin user, replacing any given sender name. With an address but no name, the
            // address doubles as the name.
            if (string.IsNullOrEmpty(emailAddress))
            {
                senderName = MainSystem.Context.Authorize.SystemAdminUser.Company;
                emailAddress = MainSystem.Context.Authorize.SystemAdminUser.Email;
            }
            else if (string.IsNullOrEmpty(senderName))
            {
                senderName = emailAddress;
            }

            retVal.From = new MailAddress(emailAddress, senderName);

            string mailSubject = string.Empty;
            // A header subject takes precedence and is scanned for placeholders on each call. The
            // template subject reuses paramsSubject.
            if (!string.IsNullOrEmpty(recipient.Parent.Header["Subject"]))
            {
                mailSubject = MainSystem.Context.Gateway.Templates.ReplaceParameters(recipient.Parent.Header["Subject"], MainSystem.Context.Gateway.Templates.GetParameters(recipient.Parent.Header["Subject"]), recipient);
            }
            else
            {
                mailSubject = MainSystem.Context.Gateway.Templates.ReplaceParameters(Subject, paramsSubject, recipient);
            }
            retVal.Subject = mailSubject;

            // FixedAddress is preferred over Address for delivery, while the display name falls
            // back to the raw Address.
            string destAddress = string.IsNullOrEmpty(recipient.FixedAddress) ? recipient.Address : recipient.FixedAddress;
            string destFriendlyName = !string.IsNullOrEmpty(recipient.FriendlyName) ? recipient.FriendlyName : recipient.Address;
            retVal.To.Add(new MailAddress(destAddress, destFriendlyName));

            // Splits on commas and semicolons and drops empties, so "a;;b," adds a and b. Template
            // Bcc entries come first, then those from egp:bcc.
            foreach (string addr in Bcc.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                retVal.Bcc.Add(addr);
            }
            foreach (string addr in recipient.Parent.Header["egp:bcc"].Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                retVal.Bcc.Add(addr);
            }

            foreach (string item in attachmentPaths)
            {
                retVal.Attachments.Add(new Attachment(item));
            }
            // Each user-supplied path goes through resolveUserAttachmentPath, which throws for a
            // path outside the user's folder and so stops the message from being built.
            foreach (string attachment in recipient.Parent.Header["egp:attachmentPaths"].Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                retVal.Attachments.Add(new Attachment(resolveUserAttachmentPath(attachment, recipient)));
            }

            string mailBody = string.Empty;
            // With no template body, the recipient's own text is sent without placeholder
            // replacement.
            if (!string.IsNullOrEmpty(body))
            {
                mailBody = MainSystem.Context.Gateway.Templates.ReplaceParameters(body, paramsBody, recipient);
            }
            else
            {
                mailBody = recipient.Text;
            }

            // One alternate view carries the body, with its media type set by IsBodyHtml. Template
            // inline files hang off it with ContentId equal to the file name.
            AlternateView avHtml = AlternateView.CreateAlternateViewFromString(mailBody, Encoding.UTF8, retVal.IsBodyHtml ? "text/html" : "text/plain");
            retVal.AlternateViews.Add(avHtml);
            foreach (string item in linkedResourcePaths)
            {
                LinkedResource res = new LinkedResource(item);
                res.ContentId = Path.GetFileName(item);
                avHtml.LinkedResources.Add(res);
            }
            // User-supplied paths are resolved again and also added as linked resources, so each
            // such file appears both as an attachment and as an inline resource.
            foreach (string attachment in recipient.Parent.Header["egp:attachmentPaths"].Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string resourcePath = resolveUserAttachmentPath(attachment, recipient);
                LinkedResource linkRes = new LinkedResource(resourcePath);
                linkRes.ContentId = Path.GetFileName(resourcePath);

                avHtml.LinkedResources.Add(linkRes);
            }

            return retVal;
        }

        private static string resolveUserAttachmentPath(string attachment, Recipient recipient)
        {
            // GetFullPath collapses "." and ".." segments in both paths before they are compared.
            // The base is the folder resolved for the user's id.
            string basePath = Path.GetFullPath(MainSystem.Context.Paths.ResolvePath(".", recipient.Parent.UserId));
            string fullPath = Path.GetFullPath(MainSystem.Context.Paths.ResolvePath(attachment, recipient.Parent.UserId));

            // The trailing separator stops a sibling folder from passing: "/data/u1/" does not
            // prefix "/data/u10/x".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            // The comparison ignores case. A relative attachment that resolves to "/data/u2/a.pdf"
            // fails against the base "/data/u1/" and throws.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Attachment path is outside the user folder: " + attachment);
            }

            return fullPath;
        }
    }
}
