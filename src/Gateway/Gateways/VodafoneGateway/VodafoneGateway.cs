/*
 * Sends single-part SMS as an HTTP form post to a configured Vodafone service and records each
 * result as a recipient status. SendRecipientBulk picks out first parts: single-part messages go
 * through SendVodafoneMessage and ProcessSmsResponse, and multi-part ones are moved back to the
 * default gateway. SendRecipientSS feeds each item of an SS job through the same bulk path and
 * requeues an item when it throws. Status reports and credit results are not handled.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Threading;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses;
using SMSCenter.Users.Configs;

namespace SMSCenter.Gateway.Gateways.VodafoneGateway
{
    public class VodafoneGateway : GatewayBase
    {
        readonly string m_Username;
        readonly string m_Password;
        readonly string m_ShortNumber;
        readonly string m_ServiceUrl;
        readonly string m_ContentId;

        /// <summary>
        /// All five keys are required. A missing one throws from the indexer; the collection's
        /// loader logs it, and the gateway is not created.
        /// </summary>
        public VodafoneGateway(string name,IDictionary<string, string> config, CancellationTokenSource cancellationTokenSource) : base(name,config,cancellationTokenSource)
        {
            m_Username = this.config["username"];
            m_Password = this.config["password"];
            m_ShortNumber = this.config["shortNumber"];
            m_ServiceUrl = this.config["serviceUrl"];
            m_ContentId = this.config["contentId"];
        }

        public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
        {
            
        }
        public override bool CanRequestReports
        {
            get { return false; }
        }


        public override void GetRecipientReport()
        {
            
        }

        public override void SendRecipientSS(ActiveSSJob activeJob)
        {
            // Each item is sent on its own; a failure requeues just that item and the loop moves
            // on to the next.
            foreach (ActiveSSJobItem item in activeJob.ItemList)
            {
                try
                {
                    Log.DebugFormat("OK jobprovider: SendRecipientSS item, MessageId: {0} GatewayName: '{1}' Queued Recipients: {2} Cycle: {3}/{4}.", item.Messg.MessageId,
                    activeJob.GatewayName, item.RecpList.Count, 0, item.RecpList.Count);
                    SendRecipientBulk(item.Messg, item.RecpList);
                }
                catch (SMSCenter.SystemClasses.GatewayException gwEx)
                {
                    Log.Warn("Connection cannot be established to send messages, MessageId: " + item.Messg.MessageId.ToString(), gwEx);
                    MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(item, activeJob.GatewayName);
                }
                catch (SMSCenter.SystemClasses.ItemNotFoundException inf)
                {
                    Log.Warn("ItemNotFoundException MessageId:" + item.Messg.MessageId.ToString(), inf);
                    MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(item, activeJob.GatewayName);
                }
                catch (Exception ctEx)
                {
                    Log.Warn("Unknown Exception probably connection closed. MessageId:" + item.Messg.MessageId.ToString(), ctEx);
                    MainSystem.Context.Gateway.Messages.RequeuProcessingMessage(item, activeJob.GatewayName);
                }   
            }
        }

        /// <summary>
        /// Errors from the HTTP call are not caught here, so they reach the caller, which requeues
        /// the whole packet or item.
        /// </summary>
        public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
        {
            foreach (Recipient recipient in recipients)
            {
                // Only first parts are acted on, so each message is handled once: for a 3-part
                // message, part 1 triggers the requeue and parts 2 and 3 are skipped.
                if (recipient.PartId == 1)
                {
                    if (recipient.PartCount > 1)
                    {
                        // The whole pack is moved to the default gateway and requeued there, since
                        // this gateway sends only single-part text.
                        MainSystem.Context.Gateway.Messages.UpdateMessageGatewayToDefaultAndRequeu(message.MessageId, MainSystem.Context.Variables.DefaultGatewayName, recipient.PackId);
                        LogManager.SystemLog.InfoFormat("VODAFONE_SENDSMS ERROR multipart is not supported, message is set to default gateway, messageId:{0}, packId:{1}", recipient.MessageId, recipient.PackId);
                    }
                    else {
                        // UTC time taken before the call, stored as OutRequestDate.
                        var _outRequestDate = DateTime.UtcNow;
                        string returnStr = SendVodafoneMessage(message, recipient);
                        ProcessSmsResponse(recipient, returnStr, _outRequestDate);
                    }
                }
                
            }
        }
        /// <summary>
        /// A response starting with "00 " marks the recipient COMPLETED with empty remote fields.
        /// Any other text, including an empty response, marks it EXPIRED and stores "@" plus the
        /// raw response as both RemoteStatus and RemoteMsgId.
        /// </summary>
        private void ProcessSmsResponse(Recipient recipient, string returnStr, DateTime _outRequestDate)
        {
            var _RecipientStatus = new MessageStatus
            {
                MessageId = recipient.MessageId,
                OrderId = recipient.OrderId,
                StatusDate = DateTime.UtcNow,
                OutDate = DateTime.UtcNow,
                RemoteStatus = returnStr.StartsWith("00 ") ? "" : String.Format("@{0}", returnStr),
                SequenceId = "",
                RemoteMsgId = returnStr.StartsWith("00 ") ? "" : String.Format("@{0}", returnStr),
                Status = returnStr.StartsWith("00 ") ? RecipientStatus.COMPLETED : RecipientStatus.EXPIRED,
                OutRequestDate = _outRequestDate,
                ConnectionId = 0
            };

            MainSystem.Context.Gateway.Messages.InsertSingleRecipientStatus(_RecipientStatus);
        }

        private string SendVodafoneMessage(Message message, Recipient recipient)
        {
            var client = new WebClient();
            // UploadValues posts the fields form-encoded and returns the response body;
            // multiplier, chargePart and refId are always sent with these fixed values.
            var resByte = client.UploadValues(m_ServiceUrl, new NameValueCollection()
                {
                    {"action", "sendText"},
                    {"username", m_Username}, 
                    {"password", m_Password}, 
                    {"destination", recipient.FixedAddress}, 
                    {"text", recipient.PartText},
                    {"originator", message.FromName},
                    {"contentId", m_ContentId},
                    {"multiplier", "0"},
                    {"chargePart", ""},
                    {"refId", ""}
                }    
            );
            // Decoded as ASCII, so any non-ASCII byte in the response becomes '?'.
            var returnstr = System.Text.Encoding.ASCII.GetString(resByte);
            LogManager.SystemLog.InfoFormat("VODAFONE_SENDSMS called, messageId:{0}, orderId:{1}, response:{2}",recipient.MessageId, recipient.OrderId, returnstr);
            return returnstr;
        }
        
    }
}
