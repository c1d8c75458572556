/*
 * Sends SMS messages through a Telvirix PIMS service, one recipient per request. SendRecipientSS
 * walks the items of an active job and passes each item's message and recipient list to
 * SendRecipientBulk. If any exception escapes, it logs it and marks that item as errored.
 * SendRecipientBulk sends only single-part messages: it calls SendTelvirixMessage and records the
 * result through ProcessSmsResponse, and moves multipart messages to the default gateway. The
 * username, password, service key and charging address are read from config once in the
 * constructor and reused in every request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.Users.Configs;

namespace SMSCenter.Gateway.Gateways.TelvirixGateway
{
    public class TelvirixGateway : GatewayBase
    {
        private readonly string _username;
        private readonly string _password;
        private readonly string _serviceKey;
        private readonly string _chargingAddress;

        public TelvirixGateway(string name, IDictionary<string, string> config, CancellationTokenSource cancellationTokenSource)
            : base(name, config, cancellationTokenSource)
        {
            _username = this.config["username"];
            _password = this.config["password"];
            _chargingAddress = this.config["chargingaddress"];
            _serviceKey = this.config["servicekey"];
        }

        /// <summary>
        /// Always false, and GetRecipientReport and SetCreditResult below have empty bodies, so
        /// this gateway neither fetches delivery reports nor sets credit results.
        /// </summary>
        public override bool CanRequestReports
        {
            get { return false; }
        }

        public override void GetRecipientReport()
        {

        }

        public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
        {

        }

        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            // Each item has its own try block, so a failing item is marked as errored and the loop
            // goes on with the next item.
            foreach (ActiveSSJobItem item in activeJob.ItemList)
            {
                try
                {
                    Log.DebugFormat("OK jobprovider: SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.",
                                         item.Messg.MessageId, activeJob.GatewayName, item.RecpList.Count, 0, item.RecpList.Count);

                    SendRecipientBulk(item.Messg, item.RecpList);
                }
                catch (GatewayException ex)
                {
                    Log.Warn("Connection cannot be established to send messages, MessageId: " + item.Messg.MessageId.ToString(), ex);
                    // Recipients are sent one by one, so an exception partway through still marks
                    // the whole item as errored, even though earlier recipients may already have
                    // statuses stored.
                    MainSystem.Context.Gateway.Messages.SetErrorProcessingMessage(item, activeJob.GatewayName);
                }
                catch (ItemNotFoundException ex)
                {
                    Log.Warn("ItemNotFoundException MessageId:" + item.Messg.MessageId.ToString(), ex);
                    MainSystem.Context.Gateway.Messages.SetErrorProcessingMessage(item, activeJob.GatewayName);
                }
                catch (Exception ex)
                {
                    Log.Warn("Unknown Exception probably connection closed. MessageId:" + item.Messg.MessageId.ToString(), ex);
                    MainSystem.Context.Gateway.Messages.SetErrorProcessingMessage(item, activeJob.GatewayName);
                }
            }
        }

        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            foreach (var recipient in recipients)
            {
                // Only the first part of each pack is handled. For a message split into 3 parts,
                // the rows with PartId 2 and 3 are skipped, so the requeue below runs once per
                // pack rather than once per part.
                if (recipient.PartId != 1)
                {
                    continue;
                }
                if (recipient.PartCount > 1)
                {
                    //Telvirix does not support multipart sms
                    MainSystem.Context.Gateway.Messages.UpdateMessageGatewayToDefaultAndRequeu(message.MessageId, MainSystem.Context.Variables.DefaultGatewayName, recipient.PackId);
                    SMSCenter.SystemClasses.LogManager.SystemLog.InfoFormat("TELVIRIX_SENDSMS ERROR multipart is not supported, message is set to default gateway, messageId:{0}, packId:{1}"
                            , recipient.MessageId, recipient.PackId);
                    continue;
                }
                // Captured before the remote call so that OutRequestDate marks when the request
                // left. StatusDate and OutDate are set only after the response comes back.
                var outRequestDate = DateTime.UtcNow;
                var resp1 = SendTelvirixMessage(message, recipient);
                ProcessSmsResponse(recipient, resp1, outRequestDate);
            }
        }

        private void ProcessSmsResponse(Recipient recipient, SMSCenter.TelvirixPimsServiceTT.SendSmsResponse resp1, DateTime outRequestDate)
        {
            // The outcome depends on ResultCode matching "OK" exactly, which is case-sensitive.
            // "OK" gives SubmittedToProvider, with MessageKey kept as RemoteMsgId. Any other code
            // gives RejectedByMobileOperator, with an empty RemoteStatus and RemoteMsgId. A null
            // ResultCode throws here, and the general catch in SendRecipientSS handles it.
            var messageStatus = new MessageStatus
            {
                MessageId = recipient.MessageId,
                OrderId = recipient.OrderId,
                StatusDate = DateTime.UtcNow,
                OutDate = DateTime.UtcNow,
                RemoteStatus = resp1.ResultCode.Equals("OK") ? resp1.ResultCode : "",
                SequenceId = "",
                RemoteMsgId = resp1.ResultCode.Equals("OK") ? resp1.MessageKey : "",
                Status = resp1.ResultCode.Equals("OK") ? RecipientStatus.SubmittedToProvider : RecipientStatus.RejectedByMobileOperator,
                OutRequestDate = outRequestDate,
                DeliveryDate = DateTime.MinValue,
                ConnectionId = 0
            };
            MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(messageStatus);
        }

        /// <summary>
        /// Builds a request from the stored credentials, the recipient's FixedAddress as receiver,
        /// the message's FromName as header and PartText as body. PartText is the whole text,
        /// because only single-part messages get this far. Charging uses the configured service key
        /// and charging address.
        /// </summary>
        private SMSCenter.TelvirixPimsServiceTT.SendSmsResponse SendTelvirixMessage(Message message, Recipient recipient)
        {
            var input1 = new SMSCenter.TelvirixPimsServiceTT.SendSmsRequest();
            input1.PimsApiUserInformation = new SMSCenter.TelvirixPimsServiceTT.PimsApiUserInformation()
            {
                PimsApiPassword = _password,
                PimsApiUsername = _username
            };
            input1.SmsType = "SMS";
            input1.ReceiverAddress = new SMSCenter.TelvirixPimsServiceTT.Address()
            {
                Msisdn = recipient.FixedAddress
            };
            input1.SmsHeader = message.FromName;
            input1.Message = recipient.PartText;
            input1.Charging = new SMSCenter.TelvirixPimsServiceTT.Charging()
            {
                ServiceKey = _serviceKey,
                AccessChannel = "03",
                ChargingAddress = new SMSCenter.TelvirixPimsServiceTT.Address()
                {
                    Msisdn = _chargingAddress
                }
            };
            // A new service proxy is created for each message. Transport or SOAP failures are not
            // caught here and propagate to SendRecipientSS.
            var proxy = new SMSCenter.TelvirixPimsServiceTT.PimsService();
            var resp1 = proxy.SendSms(input1);
            // Logs every field of the response, including TransactionKey, OfferKey and
            // PartnerReference, which the status record does not keep.
            SMSCenter.SystemClasses.LogManager.SystemLog.InfoFormat("TELVIRIX_SENDSMS called, messageId:{0}, orderId:{1}, response resultCode:{2}, resultDescription:{3}, messageKey:{4}, transactionKey:{5}, offerKey:{6}, partnerReference:{7} "
                            , recipient.MessageId, recipient.OrderId, resp1.ResultCode, resp1.ResultCodeDescription, resp1.MessageKey, resp1.TransactionKey, resp1.OfferKey, resp1.PartnerReference);
            return resp1;
        }
    }
}
