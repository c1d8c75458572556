/*
 * Sends SMS batches through two generated SOAP clients and later polls the same services for
 * delivery reports. Each batch of recipients is copied into a DataTable and turned into a
 * sendMessage XML document. The document goes to the client matching the message type:
 * phone-number SMS, or TCKN-addressed messages through the Tckn service. The single job result is
 * then written to every row and saved through MainSystem.Context.Gateway.Messages.
 * GetRecipientReport later loads rows still awaiting a response and queries the matching service
 * for each row's type. It stores the per-recipient results, or, when there are none, calls
 * UpdateBackTelvirixMMSRecipientsToWaitReport for that job.
 */
using System;
using System.Data;
using System.Threading;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using SMSCenter.Gateway.Jobs;
using SMSCenter.Gateway.Messages;
using SMSCenter.VodafoneBulkSmsService;
using log4net;
using System.Security.Policy;
using System.Security.Authentication;
using SMSCenter.SystemClasses;
using SMSCenter.Users.Configs;
using System.Globalization;
using SMSCenter.Gateway.MessageTypes.Internals;
using RestSharp;
using Newtonsoft.Json;
using SMSCenter.Gateway.Gateways.VodafoneGateway;
using SMSCenter.VodafoneTcknSmsService;

namespace SMSCenter.Gateway.Gateways.VodafoneGateway
{
	/// <summary>
	/// A common shape into which either client's SendSmsResponse is copied field by field, so the
	/// status update code handles both services alike.
	/// </summary>
	[Serializable]
	public class VodafoneSendSmsResponse
	{
		public long smsJobId;
		public bool smsJobIdSpecified;
		public string errorMessage;
		public string errorName;
		public string result;
	}
	public class VodafoneHTTPGateway : GatewayBase
	{
		public log4net.ILog VodafoneServiceLog { get { return SMSCenter.SystemClasses.LogManager.VodafoneServiceLog; } }

		/// <summary>
		/// The first credential pair authenticates plain SMS sends and report queries, and the Tckn
		/// pair authenticates TCKN sends. All four keys must exist in config, or the constructor
		/// throws.
		/// </summary>
		private readonly string m_Username;
		private readonly string m_Password;

		private readonly string m_TcknUsername;
		private readonly string m_TcknPassword;

		#region .ctor

		public VodafoneHTTPGateway(string name, IDictionary<string, string> config,
			CancellationTokenSource cancellationTokenSource)
			: base(name, config, cancellationTokenSource)
		{

			m_Username = this.config["username"];
			m_Password = this.config["password"];
			m_TcknUsername = this.config["tcknusername"];
			m_TcknPassword = this.config["tcknpassword"];
		}

		#endregion
	
		/// <summary>
		/// Left empty, so no credit result is recorded for this gateway.
		/// </summary>
		public override void SetCreditResult(UserSettingsTcell userSettingsTcell)
		{
		}

		#region Send

		/// <summary>
		/// Sends one request per job item. A failure in one item marks only that item's rows
		/// ErrorOnSending and saves them, and the loop goes on with the next item.
		/// </summary>
		public override void SendRecipientSS(ActiveSSJob activeJob)
		{
			foreach (ActiveSSJobItem activejobItem in activeJob.ItemList)
			{
				DataTable jobItemDt = GetJobItemDataTable(activejobItem.RecpList);
				
				try
				{
					Log.DebugFormat("OK Vodafone HTTP jobprovider: SendRecipientSS item, " +
						"MessageId: {0} " +
						"GatewayName: '{1}' " +
						"Queued Recipients: {2} " +
						"Cycle: {3}/{4}.", activejobItem.Messg.MessageId, activeJob.GatewayName, activejobItem.RecpList.Count, 0, activejobItem.RecpList.Count);

					string _sendXml = GetSendXml(activejobItem.Messg, jobItemDt);

					// A null result cannot reach here for other message types, because GetSendXml
					// has already thrown for any type key the send branches do not handle.
					VodafoneSendSmsResponse _smsResponse = SendHttpMessage(_sendXml, activejobItem.Messg.MessageTypeKey);
					VodafoneServiceLog.InfoFormat("Vodafone HTTP  SendRecipientSS SMS postedXml : {0}  result : {1}, jobId: {2}",_sendXml, _smsResponse.result, _smsResponse.smsJobId);

					UpdateRemoteStatuses(jobItemDt, activejobItem.Messg.MessageId, _smsResponse, activejobItem.Messg.MessageTypeKey);
				}
				catch (Exception ex)
				{
					SetSendErrorResultDt(jobItemDt);
					Log.Warn("Vodafone HTTP  SendRecipientSS Unknown Exception ! MessageId:" + activejobItem.Messg.MessageId, ex);
					MainSystem.Context.Gateway.Messages.UpdateVodafoneRecipientStatusWithDt(jobItemDt, Name);
				}
			}
		}
		/// <summary>
		/// Builds a new client on every call from its default endpoint configuration, and passes
		/// the XML as a string argument. It returns null for a type key that matches neither
		/// branch.
		/// </summary>
		private VodafoneSendSmsResponse SendHttpMessage(string _sendXml,string messageTypeKey)
		{
			VodafoneSendSmsResponse _response = null;

			if (messageTypeKey.Equals(SmsMessageType.TypeKey))
			{
				SMSCenter.VodafoneBulkSmsService.Authentication _auth = new SMSCenter.VodafoneBulkSmsService.Authentication()
				{
					user = m_Username,
					password = m_Password
				};
				SMSCenter.VodafoneBulkSmsService.BMSPWebServicePortTypeClient client = new SMSCenter.VodafoneBulkSmsService.BMSPWebServicePortTypeClient();
				SMSCenter.VodafoneBulkSmsService.SendSmsResponse _result = client.sendSmsDelivery(_auth, _sendXml);

				_response = new VodafoneSendSmsResponse()
				{
					errorMessage = _result.errorMessage,
					errorName = _result.errorName,
					result = _result.result,
					smsJobId = _result.smsJobId,
					smsJobIdSpecified = _result.smsJobIdSpecified
				};
			}
			else if (messageTypeKey.Equals(VodafoneTcKimlikMessageType.TypeKey))
			{
				SMSCenter.VodafoneTcknSmsService.Authentication _auth = new SMSCenter.VodafoneTcknSmsService.Authentication()
				{
					user = m_TcknUsername,
					password = m_TcknPassword
				};
				SMSCenter.VodafoneTcknSmsService.BMSPWebServicePortTypeClient client = new SMSCenter.VodafoneTcknSmsService.BMSPWebServicePortTypeClient();
				SMSCenter.VodafoneTcknSmsService.SendSmsResponse _result = client.sendSmsDelivery(_auth, _sendXml);

				_response = new VodafoneSendSmsResponse()
				{
					errorMessage = _result.errorMessage,
					errorName = _result.errorName,
					result = _result.result,
					smsJobId = _result.smsJobId,
					smsJobIdSpecified = _result.smsJobIdSpecified
				};
			}

			return _response;
		}
		/// <summary>
		/// Fixes the column layout that the update methods and the stored procedures behind
		/// Messages depend on. StatusId, RemoteMsgId, RemoteStatus and RequestReportDate stay
		/// DBNull here until UpdateRemoteStatuses or SetSendErrorResultDt fills them.
		/// </summary>
		private DataTable GetJobItemDataTable(ICollection<Recipient> _rList)
		{
			var dt = new DataTable();
			dt.Columns.Add("MessageId", typeof(int));
			dt.Columns.Add("OrderId", typeof(int));
			dt.Columns.Add("PackId", typeof(int));
			dt.Columns.Add("StatusId", typeof(int));
			dt.Columns.Add("RemoteMsgId", typeof(string));
			dt.Columns.Add("FixedAddress", typeof(string));
			dt.Columns.Add("Text", typeof(string));
			dt.Columns.Add("RemoteStatus", typeof(string));
			dt.Columns.Add("RequestReportDate", typeof(DateTime));

			foreach (Recipient r in _rList)
			{
				DataRow row = dt.NewRow();
				row["MessageId"] = r.MessageId;
				row["OrderId"] = r.OrderId;
				row["PackId"] = r.PackId;
				row["FixedAddress"] = r.FixedAddress;
				row["Text"] = r.Text;
				dt.Rows.Add(row);
			}
			return dt;
		}
		/// <summary>
		/// One remote job covers the whole batch, so every row gets the same outcome, with result
		/// compared case-sensitively to "SUCCESS". For example, "SUCCESS" with smsJobId 42 gives
		/// RemoteMsgId "42", StatusId WaitingResponse and an empty RemoteStatus. Any other result
		/// gives NotSend, RemoteStatus "errorMessage errorName" and an empty RemoteMsgId. A null
		/// result throws, which the callers catch.
		/// </summary>
		private void UpdateRemoteStatuses(DataTable _dt,int messageId, VodafoneSendSmsResponse _resp, string messageTypeKey)
		{
			string _statusText = _resp.result.Equals("SUCCESS") ? "" : _resp.errorMessage + " " + _resp.errorName;
			int _statusId = _resp.result.Equals("SUCCESS") ? (int)RecipientStatus.WaitingResponse : (int)RecipientStatus.NotSend;
			string _remoteId = _resp.result.Equals("SUCCESS") ? _resp.smsJobId.ToString() : "";

			foreach (DataRow row in _dt.Rows)
			{
				row["RemoteStatus"] = _statusText;
				row["StatusId"] = _statusId;
				row["RemoteMsgId"] = _remoteId;
				// RequestReportDate, in UTC, is now for phone-number SMS and one day later for
				// TCKN messages.
				row["RequestReportDate"] = messageTypeKey.Equals(SmsMessageType.TypeKey) ? DateTime.UtcNow : DateTime.UtcNow.AddDays(1);
			}
			MainSystem.Context.Gateway.Messages.UpdateVodafoneRecipientStatusWithDt(_dt, Name);
		}
		/// <summary>
		/// Leaves RequestReportDate untouched and does not save, so the caller must call
		/// UpdateVodafoneRecipientStatusWithDt afterwards.
		/// </summary>
		private void SetSendErrorResultDt(DataTable _jobItemDt)
		{
			foreach (DataRow row in _jobItemDt.Rows)
			{
				row["RemoteStatus"] = "ErrorOnSending";
				row["StatusId"] = RecipientStatus.ErrorOnSending;
				row["RemoteMsgId"] = "";
			}
		}

		/// <summary>
		/// Returns the whole document as a string, including its ISO-8859-9 declaration. The
		/// company ID comes from the sending user's settings.
		/// </summary>
		private string GetSendXml(Message message, DataTable jobItemDt)
		{
			SMSCenter.Users.Configs.UserSettingsTcell _set = MainSystem.Context.Users.GetUser(message.UserId).SettingsTcell;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(
					@"<?xml version=""1.0"" encoding=""ISO-8859-9""?>
                    <sendMessage>
                        <originator></originator>
                        <companyId></companyId>
                        <sendVia></sendVia>
                        <iysMessageType>BILGILENDIRME</iysMessageType>
                        <broadcastMessage></broadcastMessage>
                        <validationDuration></validationDuration>
                        <receiverList>
                        </receiverList>
                    </sendMessage>
                    "
			);

			// Types other than the two supported ones throw here, after the template is loaded.
			// The catch in the send methods then marks the rows ErrorOnSending.
			if(!message.MessageTypeKey.Equals(SmsMessageType.TypeKey) && !message.MessageTypeKey.Equals(VodafoneTcKimlikMessageType.TypeKey))
			{
				throw new Exception("Message Type is not valid for the TELVIRIX service messageId=" + message.MessageId);
			}

			doc.DocumentElement.SelectSingleNode("originator").InnerText = message.FromName;
			doc.DocumentElement.SelectSingleNode("companyId").InnerText = _set.VODAFONE_COMPANYID;
			// The recipient kind follows the message type: MSISDN for plain SMS and TCKN
			// otherwise. The per-receiver element name further down follows the same rule.
			doc.DocumentElement.SelectSingleNode("sendVia").InnerText = message.MessageTypeKey.Equals(SmsMessageType.TypeKey) ? "MSISDN" : "TCKN";
			// The validity is the span from SendDate to ExpireDate in hours plus "h", so a 48-hour
			// window becomes "48h".
			doc.DocumentElement.SelectSingleNode("validationDuration").InnerText = message.ExpireDate.Subtract(message.SendDate).TotalHours.ToString() + "h";
			// A non-personalized message sends one shared broadcastMessage. A personalized one
			// leaves it empty and carries a personalizedMessage inside each receiver.
			if (!message.IsPersonalized)
			{
				doc.DocumentElement.SelectSingleNode("broadcastMessage").InnerText = message.Text;
			}
			XmlNode smsList = doc.DocumentElement.SelectSingleNode("receiverList");

			int _currPackNo = 0;
			// Only the first row of each run of equal PackId values creates a receiver, so PackIds
			// 1, 1, 2 produce two receivers, taken from the first and third rows.
			foreach (DataRow row in jobItemDt.Rows)
			{
				if ((int)row["PackId"] != _currPackNo)
				{
					_currPackNo = (int)row["PackId"];
					XmlElement _receiverEl = doc.CreateElement("receiver");
					smsList.AppendChild(_receiverEl);
					if (message.MessageTypeKey.Equals(SmsMessageType.TypeKey))
					{
						XmlElement _xmlEl = doc.CreateElement("msisdn");
						_xmlEl.InnerText = (string)row["FixedAddress"];
						_receiverEl.AppendChild(_xmlEl);
					}
					else if (message.MessageTypeKey.Equals(VodafoneTcKimlikMessageType.TypeKey))
					{
						XmlElement _xmlEl = doc.CreateElement("tckn");
						_xmlEl.InnerText = (string)row["FixedAddress"];
						_receiverEl.AppendChild(_xmlEl);
					}
					if (message.IsPersonalized)
					{
						XmlElement _xmlEl = doc.CreateElement("personalizedMessage");
						_xmlEl.InnerText = (string)row["Text"];
						_receiverEl.AppendChild(_xmlEl);
					}
				}
			}
			return doc.InnerXml;
		}
		/// <summary>
		/// Does the same work as one item of SendRecipientSS, for a single message and its
		/// recipient list.
		/// </summary>
		public override void SendRecipientBulk(Message message, ICollection<Recipient> recipients)
		{
			DataTable jobItemDt = GetJobItemDataTable(recipients);

			try
			{
				Log.DebugFormat("OK Vodafone HTTP jobprovider: SendRecipientBulk item, " +
					"MessageId: {0} " +
					"GatewayName: '{1}' " +
					"Queued Recipients: {2}", message.MessageId, Name, recipients.Count);

				string _sendXml = GetSendXml(message, jobItemDt);

				VodafoneSendSmsResponse _smsResponse = SendHttpMessage(_sendXml,message.MessageTypeKey);
				VodafoneServiceLog.InfoFormat("Vodafone HTTP  SendRecipientBulk SMS postedXml : {0}  result : {1}, jobId: {2}", _sendXml, _smsResponse.result, _smsResponse.smsJobId);
				
				UpdateRemoteStatuses(jobItemDt, message.MessageId, _smsResponse, message.MessageTypeKey);
			}
			catch (Exception ex)
			{
				SetSendErrorResultDt(jobItemDt);
				Log.Warn("Vodafone HTTP SendRecipientBulk Unknown Exception ! MessageId:" + message.MessageId, ex);
				MainSystem.Context.Gateway.Messages.UpdateVodafoneRecipientStatusWithDt(jobItemDt, Name);
            }
		}
		#endregion

		#region GetReport 
		public override bool CanRequestReports { get { return false; } }

		/// <summary>
		/// One pass over every job in WaitingResponse or WaitResponseOnRetry for either message
		/// type. Any exception, including a failed date parse inside a report, ends the whole pass
		/// and is logged with an empty message.
		/// </summary>
		public override void GetRecipientReport()
		{
			try
			{
				DataTable _smsRemoteIdDt = MainSystem.Context.Gateway.Messages.GetVodafoneSmsJobIdForReporting(Name , (int)RecipientStatus.WaitingResponse,(int)RecipientStatus.WaitResponseOnRetry
					, SmsMessageType.TypeId, VodafoneTcKimlikMessageType.TypeId);

				if (_smsRemoteIdDt != null && _smsRemoteIdDt.Rows.Count != 0)
				{
					foreach (DataRow dr in _smsRemoteIdDt.Rows)
					{
						// Rows with any other MessageType get null and fall into the else branch
						// like an empty report.
						DataTable _responseDt = (int)dr["MessageType"] == SmsMessageType.TypeId  ? GetHttpReport((int)dr["UserId"], (string)dr["RemoteMsgId"],(DateTime)dr["StatusDate"],(DateTime)dr["RequestReportDate"]) :
							(int)dr["MessageType"] == VodafoneTcKimlikMessageType.TypeId ? GetTcknHttpReport((int)dr["UserId"], (string)dr["RemoteMsgId"], (DateTime)dr["StatusDate"], (DateTime)dr["RequestReportDate"]) :null;
							

						if (_responseDt != null && _responseDt.Rows.Count > 0)
						{
							MainSystem.Context.Gateway.Messages.UpdateVodafoneBulkSmsReportStatusWithDt(_responseDt, (string)dr["RemoteMsgId"]);
						}					
						else
						{
							MainSystem.Context.Gateway.Messages.UpdateBackTelvirixMMSRecipientsToWaitReport(Name, (string)dr["RemoteMsgId"]);
						}

					}
				}
			}
			catch (Exception ex)
			{
				VodafoneServiceLog.Error("", ex);
			}
		}

		/// <summary>
		/// Builds the query by concatenating the user's company ID and the job ID, then calls
		/// queryDeliveryV2. A non-SUCCESS result returns null, which sends the job back to waiting
		/// in GetRecipientReport.
		/// </summary>
		private DataTable GetHttpReport(int userId, string jobId, DateTime dtStart, DateTime dtEnd)
		{
			UserSettingsTcell _set = MainSystem.Context.Users.GetUser(userId).SettingsTcell;

			SMSCenter.VodafoneBulkSmsService.Authentication _auth = new SMSCenter.VodafoneBulkSmsService.Authentication()
			{
				user = m_Username,
				password = m_Password
			};

			SMSCenter.VodafoneBulkSmsService.BMSPWebServicePortTypeClient client = new SMSCenter.VodafoneBulkSmsService.BMSPWebServicePortTypeClient();

			string _query = "<query>\r\n                                     <companyId>" + _set.VODAFONE_COMPANYID + "</companyId>\r\n" +
					"                                    <smsJobId>" + jobId + "</smsJobId> \r\n" +
					"                                </query>";
			
			SMSCenter.VodafoneBulkSmsService.QueryResponseV2 _response = client.queryDeliveryV2(_auth, _query);

			if (_response.result.Equals("SUCCESS"))
			{
				DataTable _dt = new DataTable();
				_dt.Columns.Add("RemoteMsgId", typeof(string));
				_dt.Columns.Add("StatusId", typeof(int));
				_dt.Columns.Add("RemoteStatus", typeof(string));
				_dt.Columns.Add("StatusDate", typeof(DateTime));
				_dt.Columns.Add("FixedAddress", typeof(string));

				foreach (SMSCenter.VodafoneBulkSmsService.SmsJobDataV2 _jobData in _response.smsJobData)
				{
					DataRow dr = _dt.NewRow();
					dr["RemoteMsgId"] = _jobData.smsJobId;
					dr["FixedAddress"] = _jobData.msisdnState.msisdn;
					dr["RemoteStatus"] = _jobData.msisdnState.stateReason;
					// RETRY and SUBMITTED stay WaitingResponse, EXPIRED becomes RemoteTimeExpired,
					// NOT_DELIVERED becomes Blacklisted, and DELIVERED becomes Success. Any other
					// state becomes UnKnownRemoteError.
					dr["StatusId"] = _jobData.msisdnState.state.Equals("RETRY") ? RecipientStatus.WaitingResponse :
						_jobData.msisdnState.state.Equals("SUBMITTED") ? RecipientStatus.WaitingResponse :
						_jobData.msisdnState.state.Equals("EXPIRED") ? RecipientStatus.RemoteTimeExpired :
						_jobData.msisdnState.state.Equals("NOT_DELIVERED") ? RecipientStatus.Blacklisted :
						_jobData.msisdnState.state.Equals("DELIVERED") ? RecipientStatus.Success : RecipientStatus.UnKnownRemoteError;
					// An empty delivery date stores DBNull. Otherwise the date must match
					// "dd.MM.yyyy HH:mm:ss" exactly, or ParseExact throws.
					dr["StatusDate"] = string.IsNullOrEmpty(_jobData.msisdnState.smsDeliveryDate) ? DBNull.Value : (object)DateTime.ParseExact( _jobData.msisdnState.smsDeliveryDate,"dd.MM.yyyy HH:mm:ss",CultureInfo.InvariantCulture);
					// Keeps the first entry per msisdn and logs and drops later duplicates, so
					// each number updates at most once per query.
					if (!_dt.AsEnumerable().Any(row => _jobData.msisdnState.msisdn.Equals(row.Field<string>("FixedAddress"))))
					{
						_dt.Rows.Add(dr);
					}
					else
					{
						Log.InfoFormat("Vodafone HTTP queryDelivery Same result jobId:{0},  msisdnstate:{1}, state:{2}", _jobData.smsJobId, _jobData.msisdnState.msisdn, _jobData.msisdnState.state);
					}
				}
				
				return _dt;
			}
			return null;
        }
        #endregion

        #region GetReport T.c Kimlik
        /// <summary>
        /// Mirrors GetHttpReport for TCKN jobs, calling queryDelivery on the Tckn client with the
        /// same query layout.
        /// </summary>
        private DataTable GetTcknHttpReport(int userId, string jobId, DateTime dtStart, DateTime dtEnd)
		{
			UserSettingsTcell _set = MainSystem.Context.Users.GetUser(userId).SettingsTcell;

			SMSCenter.VodafoneTcknSmsService.Authentication _auth = new SMSCenter.VodafoneTcknSmsService.Authentication()
			{
				user = m_Username,
				password = m_Password
			};

			SMSCenter.VodafoneTcknSmsService.BMSPWebServicePortTypeClient client = new SMSCenter.VodafoneTcknSmsService.BMSPWebServicePortTypeClient();

			string _query = "<query>\r\n                                     <companyId>" + _set.VODAFONE_COMPANYID + "</companyId>\r\n" +
					"                                    <smsJobId>" + jobId + "</smsJobId> \r\n" +
					"                                </query>";
			

			SMSCenter.VodafoneTcknSmsService.QueryResponse _response = client.queryDelivery(_auth, _query);

			if (_response.result.Equals("SUCCESS"))
			{
				DataTable _dt = new DataTable();
				_dt.Columns.Add("RemoteMsgId", typeof(string));
				_dt.Columns.Add("StatusId", typeof(int));
				_dt.Columns.Add("RemoteStatus", typeof(string));
				_dt.Columns.Add("StatusDate", typeof(DateTime));
				_dt.Columns.Add("FixedAddress", typeof(string));

				foreach (SMSCenter.VodafoneTcknSmsService.SmsJobData _jobData in _response.smsJobData)
				{
					DataRow dr = _dt.NewRow();
					dr["RemoteMsgId"] = _jobData.smsJobId;
					dr["FixedAddress"] = _jobData.tcknState.tckn;
					// The remote status records the success and failure counts. For example,
					// successCount 2 with failedCount 1 produces a Success row carrying both
					// numbers.
					dr["RemoteStatus"] = "Basarili:" + _jobData.tcknState.successCount.ToString() + " / Basarisiz:" + _jobData.tcknState.failedCount.ToString();
					dr["StatusId"] = _jobData.tcknState.successCount > 0 ? RecipientStatus.Success : RecipientStatus.Blacklisted;
					// No delivery date is read from this reply, so the status date is the current
					// UTC time.
					dr["StatusDate"] = DateTime.UtcNow;
					// The static string.Equals is used for the duplicate check, so a null tckn
					// compares without throwing.
					if (!_dt.AsEnumerable().Any(row => string.Equals(_jobData.tcknState.tckn, row.Field<string>("FixedAddress"))))
					{
						_dt.Rows.Add(dr);
					}
					else
					{
						Log.InfoFormat("Vodafone HTTP queryDelivery Same result jobId:{0},  msisdnstate:{1}, state:{2}", _jobData.smsJobId, _jobData.tcknState.tckn, dr["RemoteStatus"]);
					}
				}

				return _dt;
			}
			return null;
		}
        #endregion
    }

}
