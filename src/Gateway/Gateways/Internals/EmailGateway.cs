/*
 * Delivers gateway messages as email over SMTP. The constructor reads the server, an optional
 * port, an SSL flag and credentials from config once. SendRecipientSS passes each job item to
 * SendRecipientBulk. SendRecipientBulk builds one mail per recipient from an XML template, sends
 * it with a new SmtpClient, and registers all collected statuses in one call after the loop.
 */
namespace SMSCenter.Gateway.Gateways.Internals
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Net;
    using System.Net.Mail;
    using System.Threading;
    using log4net;
    using SMSCenter.Gateway.Jobs;
    using SMSCenter.Gateway.Messages;
    using SMSCenter.Gateway.Templates;
    using SMSCenter.SystemClasses;
    using SMSCenter.Users.Configs;

    public class EmailGateway : GatewayBase
    {
        #region Constructors

        public EmailGateway(string name, IDictionary<string, string> config, CancellationTokenSource cancellationTokenSource)
            : base(name, config, cancellationTokenSource)
        {
            this._server = this.config["server"];
            // A missing or empty port leaves 0, which later selects the SmtpClient constructor
            // without a port; a non-numeric value makes int.Parse throw here.
            if (this.config.ContainsKey("port") && this.config["port"].Length > 0)
            {
                this._port = int.Parse(this.config["port"]);
            }
            else
            {
                this._port = 0;
            }

            // A missing key means no SSL; a present value must parse as a boolean or bool.Parse
            // throws.
            this._enableSsl = this.config.ContainsKey("enableSsl") && bool.Parse(this.config["enableSsl"]);
            this._username = this.config["username"];
            this._password = this.config["password"];
        }

        #endregion

        public override bool CanRequestReports
        {
            get
            {
                return false;
            }
        }

        public override void GetRecipientReport()
        {
            //Report Not Supoorted.
        }

        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            foreach (var item in activeJob.ItemList)
            {
                // Failures are caught per item and every handler marks the item as errored, so one
                // failing item does not stop the rest of the job.
                try
                {
                    // The cycle is always logged as 0 out of the recipient count, since the whole
                    // list goes to one bulk call.
                    Log.DebugFormat("OK jobprovider: SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.", item.Messg.MessageId, activeJob.GatewayName, item.RecpList.Count, 0, item.RecpList.Count);
                    this.SendRecipientBulk(item.Messg, item.RecpList);
                }
                catch (GatewayException e)
                {
                    Log.Warn("Connection cannot be established to send messages, MessageId: " + item.Messg.MessageId, e);
                    MainSystem.Context.Gateway.Messages.SetErrorProcessingMessage(item, activeJob.GatewayName);
                }
                catch (ItemNotFoundException e)
                {
                    Log.Warn("ItemNotFoundException MessageId:" + item.Messg.MessageId, e);
                    MainSystem.Context.Gateway.Messages.SetErrorProcessingMessage(item, activeJob.GatewayName);
                }
                catch (Exception e)
                {
                    Log.Warn("Unknown Exception probably connection closed. MessageId:" + item.Messg.MessageId, e);
                    MainSystem.Context.Gateway.Messages.SetErrorProcessingMessage(item, activeJob.GatewayName);
                }
            }
        }

        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            var requestDate = DateTime.UtcNow;
            // Statuses are registered only after the loop, so an exception from any send leaves
            // none of this call's statuses registered and reaches the caller.
            ICollection<MessageStatus> statuses = new Collection<MessageStatus>();

            foreach (var recipient in recipients)
            {
                // Only the first part of each recipient is mailed, and its single status covers
                // the order ids of all its parts.
                if (recipient.PartId != 1) continue;
                var ordIds = new int[recipient.PartCount];
                // Order ids run on from the first part, e.g. OrderId 40 with PartCount 3 gives 40,
                // 41, 42.
                for (var i = 0; i < ordIds.Length; i++) ordIds[i] = recipient.OrderId + i;

                var templatePath = recipient.Parent.Header["egp:templatepath"];
                // A null or empty header value falls back to the default template under the data
                // directory.
                if (string.IsNullOrEmpty(templatePath)) templatePath = Path.Combine(MainSystem.Context.Paths.Data, @"emailTemplates\default\template.xml");

                var template = new TemplateConfig(templatePath);
                var mailMessage = template.CreateMessage(recipient);

                SmtpClient smtp;
                // A new client is built for each recipient; port 0 leaves the client's default
                // port.
                if (_port > 0)
                    smtp = new SmtpClient(_server, _port);
                else
                    smtp = new SmtpClient(_server);

                smtp.EnableSsl = _enableSsl;

                // Without a username no credentials are set.
                if (!string.IsNullOrEmpty(_username))
                    smtp.Credentials = new NetworkCredential(_username, _password);

                smtp.Send(mailMessage);

                // Reports are never requested, so the status records no delivery data, with one
                // send time shared by every status from this call.
                var status = new MessageStatus
                {
                    MessageId = message.MessageId,
                    OrderIds = ordIds,
                    Status = RecipientStatus.NoDeliveryData,
                    StatusDate = requestDate,
                    OutDate = requestDate,
                    RemoteStatus = "OK"
                };

                statuses.Add(status);
            }

            MainSystem.Context.Gateway.Messages.RegisterMessageStatuses(statuses);
        }

        public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
        {

        }
#region Fields

        private readonly string _server;
        private readonly int _port;
        private readonly string _username;
        private readonly string _password;
        private readonly bool _enableSsl;

        #endregion
    }
}
