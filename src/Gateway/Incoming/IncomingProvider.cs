/*
 * Stores, routes and answers incoming messages for the gateway service. On start, the channel
 * routing file is read into an in-memory dictionary of channels keyed by lowercase name, and stop
 * clears it. Saving a batch first resolves each message's user, route key and alert address
 * through that dictionary and sends alert emails. It then inserts all rows in one transaction and
 * writes the new ids back onto the message objects. Other methods read, mark, list or delete rows
 * in the system or user database, and several compose automatic replies sent through the message
 * gateway or over HTTP.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Xml;
using SMSCenter.Gateway.Messages;
using SMSCenter.SystemClasses.Services;
using SMSCenter.Utils;
using SMSCenter.SystemClasses;
using System.Net;
using System.Text;
using RestSharp;

namespace SMSCenter.Gateway.Incoming
{
	/// <summary>
	/// Routing depends on start having run: until readChannelFile fills the channel dictionary,
	/// every route lookup finds no channel and leaves the user id unresolved.
	/// </summary>
	public class IncomingProvider : Service
	{
		/// <summary>
		/// Full path of the routing XML, fixed at construction from the configured config
		/// directory; it is read again on every start.
		/// </summary>
		private readonly string channelFile;
		/// <summary>
		/// Channels keyed by lowercased channel name, so lookups in GetMessageRouteResult must
		/// lowercase the incoming name too.
		/// </summary>
		private readonly SerializableDictionary<string, IncomingChannel> channels;

        /// <summary>
        /// Static, so it is shared by every provider instance; it serializes the ticket lookups in
        /// the campaign helpers so concurrent replies do not fetch tickets at the same time.
        /// </summary>
        private static readonly object incomingServiceLockObj = new object();


        public IncomingProvider()
		{
			channelFile = Path.Combine(MainSystem.Context.Paths.Config, @"IncomingRoute.xml");
			channels = new SerializableDictionary<string, IncomingChannel>();
		}

		/// <summary>
		/// Saves the incoming message return message identifyer.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		public int SaveIncomingMessage(IncomingMessage message)
		{
			// Wrapping the single message in an array reuses the batch path, which routes it,
			// inserts it and sets MessageId on this same object, so the id logged and returned
			// below is the database identity.
			SaveIncomingMessages(new[] { message });

            Log.InfoFormat(
                "OK incomingprovider: Incoming message '{0}' has been received. Channel: '{1}' From: '{2}' To: '{3}' User: '{4}' RouteKey: '{5}'.",
                message.MessageId,
                message.Channel,
                message.SenderAddress,
                message.RecipientAddress,
                message.UserId,
                message.RouteKey);

			return message.MessageId;
		}

		/// <summary>
		/// Saves the incoming messages.
		/// </summary>
		/// <param name="messages">The messages.</param>
		public void SaveIncomingMessages(IncomingMessage[] messages)
		{
			try
			{
				// Routing runs for every message before any row is written, so an alert email is
				// queued before the message has its database id.
				for(int i = 0;i < messages.Length;i++)
				{
                    var routeResult = GetMessageRouteResult(messages[i].Channel, messages[i].Content, messages[i].RouteKey);

					// Routing fills UserId and RouteKey only when the caller left UserId at 0; a
					// message that already names a user keeps its own route key, even though the
					// alert address is still taken from the route result.
					if(messages[i].UserId == 0)
					{
						messages[i].UserId = routeResult.UserId;
                        messages[i].RouteKey = routeResult.RouteKey;
					}

					// sendAlertMail catches and logs its own errors, so a failed alert does not
					// stop the batch from being saved.
					if(!string.IsNullOrEmpty(routeResult.AlertMail))
						sendAlertMail(routeResult.AlertMail, messages[i]);
				}

				// All inserts share one transaction, so if any message fails none of the batch is
				// kept and the exception reaches the catch below.
				saveMessages(messages);

				if(messages.Length > 1)
					Log.InfoFormat("OK incomingprovider: Incoming message block has been saved. Block size: '{0}'.", messages.Length);
			}
			catch(Exception ex)
			{
				Log.Error("EX incomingprovider: An error ocurred while saving incoming messages.", ex);
				// The error is logged here and rethrown so callers still see the failure.
				throw;
			}
		}

		/// <summary>
		/// Loads the incoming message
		/// </summary>
		/// <param name="messageId"></param>
		/// <returns></returns>
		public IncomingMessage GetMessage(int messageId)
		{
			try
			{
				IncomingMessage _incomingMessage = null;

				// Only the first row is read; if no row exists, the ItemNotFoundException thrown
				// in the callback is caught below, logged and rethrown to the caller.
				MainSystem.Context.Databases.System.ExecuteReader(
					"SELECT * FROM IncomingMessages WHERE MessageId=@MessageId",
					CommandType.Text,
					CommandBehavior.Default,
					new[] { new SqlParameter("@MessageId", messageId) },
					reader =>
					{
						if(!reader.Read())
							throw new ItemNotFoundException("Message couldn't be found.", typeof(IncomingMessage));

						_incomingMessage = getMessageFromReader(reader);
					});

				return _incomingMessage;
			}
			catch(Exception ex)
			{
				Log.Error(string.Format("EX incomingprovider: An error occurred while loading message '{0}'.", messageId), ex);
				throw;
			}
		}

		/// <summary>
		/// Marks the message as read.
		/// </summary>
		/// <param name="messageId">The message id.</param>
		/// <param name="readDate">The read date.</param>
		public void MarkAsRead(int messageId, DateTime readDate)
		{
			const string sql = "Update IncomingMessages SET ReadDate=@ReadDate WHERE MessageId=@MessageId";
			// Passing DateTime.MinValue stores NULL, which clears the read date rather than
			// setting one.
			MainSystem.Context.Databases.System.ExecuteNonQuery(
				sql,
				CommandType.Text,
				new SqlParameter("@ReadDate", readDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)readDate),
				new SqlParameter("@MessageId", messageId));
		}


		/// <summary>
		/// Marks the message as pushed.
		/// </summary>
		/// <param name="messageId">The message id.</param>
		/// <param name="pushDate">The push date.</param>
		public void MarkAsPushed(int messageId, DateTime pushDate)
		{
			const string sql = "Update IncomingMessages SET PushDate=@PushDate WHERE MessageId=@MessageId";
			// Passing DateTime.MinValue stores NULL, so the message counts as waiting again for
			// GetUserWaitMsgIds, which selects rows whose PushDate is NULL.
			MainSystem.Context.Databases.System.ExecuteNonQuery(
				sql,
				CommandType.Text,
				new SqlParameter("@PushDate", pushDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)pushDate),
				new SqlParameter("@MessageId", messageId));
		}


        /// <summary>
        /// Returns ids of the user's messages that have not been pushed yet. A length below 1
        /// returns all of them; for example, length 0 selects every unpushed row and length 5 at
        /// most five. No ORDER BY is given, so which rows TOP picks is up to the server.
        /// </summary>
        public int[] GetUserWaitMsgIds(int userId, int length)
        {
            var _result = new SerializableList<int>();
            string sqlQuery;
            // The @length parameter is always sent but is only referenced by the TOP query.
            if (length < 1)
            {
                sqlQuery = "SELECT MessageId FROM IncomingMessages WHERE UserId=@UserId AND PushDate IS NULL";
            }
            else
            {
                sqlQuery = "SELECT TOP(@length) MessageId FROM IncomingMessages WHERE UserId=@UserId AND PushDate IS NULL";
            }

            MainSystem.Context.Databases.System.ExecuteReader(
                sqlQuery, 
                CommandType.Text, 
                CommandBehavior.Default , 
                new[] { new SqlParameter("@length", length),new SqlParameter("@UserId", userId) }, 
                delegate(SqlDataReader _reader)
                {
                    while (_reader.Read())
                        _result.Add((int)_reader[0]);
                });

            return _result.ToArray();
        }


		/// <summary>
		/// A null to means up to the current UTC time. Both bounds are sent as text in whole
		/// seconds, so milliseconds are dropped, and BETWEEN includes both ends.
		/// </summary>
		public int[] GetUserMsgIdsByDate(int userId, DateTime from, DateTime? to)
		{
			var _result = new SerializableList<int>();
			
			MainSystem.Context.Databases.System.ExecuteReader(
                "SELECT MessageId FROM IncomingMessages WHERE UserId=@UserId AND ReciveDate BETWEEN @DateFrom AND @DateTo", 
				CommandType.Text, 
				CommandBehavior.Default , 
                new[] { new SqlParameter("@DateFrom", from.ToString("yyyy-MM-dd HH:mm:ss")), new SqlParameter("@DateTo", (to ?? DateTime.UtcNow).ToString("yyyy-MM-dd HH:mm:ss")), new SqlParameter("@UserId", userId) }, 
				delegate(SqlDataReader _reader)
				{
					while (_reader.Read())
						_result.Add((int)_reader[0]);
				});

			return _result.ToArray();
		}

		#region ## private

		/// <summary>
		/// Starts this instance.
		/// </summary>
		protected override void start()
		{
			// The base service starts before the routing file is loaded; a missing or malformed
			// file makes start throw from readChannelFile.
			base.start();

			readChannelFile();
		}

		/// <summary>
		/// Stops this instance.
		/// </summary>
		protected override void stop()
		{
			// Clearing before base.stop lets a later start reload the file into an empty
			// dictionary instead of adding channels on top of the old ones.
			channels.Clear();

			base.stop();
		}

		/// <summary>
		/// Maps a row to a message, turning NULL UserId into 0 and NULL dates into
		/// DateTime.MinValue, the same markers saveMessages turns back into NULL. The string
		/// columns are cast directly, so a NULL in any of them throws InvalidCastException. The
		/// stored numeric MessageType is converted back to its key.
		/// </summary>
		private static IncomingMessage getMessageFromReader(SqlDataReader reader)
		{
			return new IncomingMessage
				       {
							   MessageId = (int)reader["MessageId"],
							   UserId = reader["UserId"] == DBNull.Value ? 0 : (int)reader["UserId"],
							   Channel = (string)reader["Channel"],
							   RouteKey = (string)reader["RouteKey"],
							   RemoteMsgId = (string)reader["RemoteMsgId"],
							   CreateDate = reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["CreateDate"],
							   ReciveDate = reader["ReciveDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["ReciveDate"],
							   SendDate = reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["SendDate"],
							   ReadDate = reader["ReadDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["ReadDate"],
							   PushDate = reader["PushDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["PushDate"],
							   SenderAddress = (string)reader["SenderAddress"],
							   RecipientAddress = (string)reader["RecipientAddress"],
							   MessageType = MainSystem.Context.Gateway.MessageTypes.GetMessageTypeById(Convert.ToByte(reader["MessageType"])).Key,
							   Subject = (string)reader["Subject"],
                               Content = (string)reader["Content"]
				       };
		}

		/// <summary>
		/// Inserts each message with one prepared command and writes the returned identity into
		/// message.MessageId. The parameter array order must match the indexes used in the loop
		/// below.
		/// </summary>
		private void saveMessages(IncomingMessage[] messages)
		{
			const string sql =
				@"
			INSERT INTO [IncomingMessages]
					   ([UserId]
					   ,[Channel]
					   ,[RouteKey]
					   ,[RemoteMsgId]
					   ,[CreateDate]
					   ,[ReciveDate]
					   ,[SendDate]
					   ,[ReadDate]
					   ,[PushDate]
					   ,[SenderAddress]
					   ,[RecipientAddress]
					   ,[MessageType]
					   ,[Subject]
					   ,[Content])
				 VALUES
					   (@UserId
					   ,@Channel
					   ,@RouteKey
					   ,@RemoteMsgId
					   ,ISNULL(@CreateDate,GetUtcDate())
					   ,@ReciveDate
					   ,@SendDate
					   ,@ReadDate
					   ,@PushDate
					   ,@SenderAddress
					   ,@RecipientAddress
					   ,@MessageType
					   ,@Subject
					   ,@Content
						);
			SELECT CAST(@@Identity as int);
			";

			var parameters = new[]
				{
					new SqlParameter("@UserId", SqlDbType.Int),
					new SqlParameter("@Channel", SqlDbType.VarChar, 50),
					new SqlParameter("@RouteKey", SqlDbType.VarChar, 50),
					new SqlParameter("@RemoteMsgId", SqlDbType.VarChar, 50),
					new SqlParameter("@CreateDate", SqlDbType.DateTime),
					new SqlParameter("@ReciveDate", SqlDbType.DateTime),
					new SqlParameter("@SendDate", SqlDbType.DateTime),
					new SqlParameter("@ReadDate", SqlDbType.DateTime),
					new SqlParameter("@PushDate", SqlDbType.DateTime),
					new SqlParameter("@SenderAddress", SqlDbType.VarChar, 50),
					new SqlParameter("@RecipientAddress", SqlDbType.VarChar, 50),
					new SqlParameter("@MessageType", SqlDbType.Int),
					new SqlParameter("@Subject", SqlDbType.NVarChar, 255),
					new SqlParameter("@Content", SqlDbType.NVarChar, 2048),
				};

			// The connection is opened inside the TransactionScope so it joins it; if the loop
			// throws, Complete is never called and disposing the scope rolls back every insert of
			// the batch.
			using(var transaction = new TransactionScope())
			using(var connection = MainSystem.Context.Databases.System.GetConnection())
			using(var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				command.Parameters.AddRange(parameters);
				// Prepare runs once and the parameter values are only swapped per message, so each
				// insert reuses the same command.
				command.Prepare();

				foreach(var message in messages)
				{
					// UserId 0 and DateTime.MinValue dates are written as NULL, the same markers
					// getMessageFromReader maps back.
					command.Parameters[0].Value = message.UserId == 0 ? SqlInt32.Null : (SqlInt32)message.UserId;
					command.Parameters[1].Value = message.Channel;
					command.Parameters[2].Value = message.RouteKey;
					command.Parameters[3].Value = message.RemoteMsgId;
					command.Parameters[4].Value = message.CreateDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)message.CreateDate;
					command.Parameters[5].Value = message.ReciveDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)message.ReciveDate;
					command.Parameters[6].Value = message.SendDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)message.SendDate;
					command.Parameters[7].Value = message.ReadDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)message.ReadDate;
					command.Parameters[8].Value = message.PushDate == DateTime.MinValue ? SqlDateTime.Null : (SqlDateTime)message.PushDate;
					command.Parameters[9].Value = message.SenderAddress;
					command.Parameters[10].Value = message.RecipientAddress;
					// The message type key is stored by its numeric id.
					command.Parameters[11].Value = MainSystem.Context.Gateway.MessageTypes.GetMessageTypeByKey(message.MessageType).Id;
					command.Parameters[12].Value = message.Subject;
					command.Parameters[13].Value = message.Content;

					message.MessageId = (int)command.ExecuteScalar();
				}

				transaction.Complete();
			}
		}

		/// <summary>
		/// Sends the alert mail.
		/// </summary>
		public void sendAlertMail(string mailAddress, IncomingMessage targetMessage)
		{
			try
			{
				// The address list may be split by ';' or ','. Empty entries are kept, so a
				// trailing separator such as "a@x;" adds an empty recipient.
				string[] mapUsers = mailAddress.Split(';', ',');

				// The alert is sent as the system admin user on the email channel. It is marked
				// priceless, automated and very high priority, and it is rendered from the
				// incomingAlert template.
				Message message = new Message(MainSystem.Context.Authorize.SystemAdminUser, "email");

				message.IsPriceless = true;
				message.IsAutomated = true;
				message.MessageCategory = MessageCategory.Active;
				message.Priority = MessagePriority.VeryHigh;
				message.Header["egp:templatepath"] = System.IO.Path.Combine(MainSystem.Context.Paths.Data, "emailTemplates\\incomingAlert\\template.xml");
				// Template culture is set only when routing resolved a user; otherwise the
				// template uses its default culture.
				if (targetMessage.UserId > 0)
				{
					message.Header["egp:templateculture"] = MainSystem.Context.Users.GetUser(targetMessage.UserId).Culture;
				}
				message.Header["senderAddress"] = targetMessage.SenderAddress;
				// A message with no send date formats as DateTime.MinValue here.
				message.Header["sendDate"] = targetMessage.SendDate.ToString();
				message.Header["recipientAddress"] = targetMessage.RecipientAddress;
				message.Header["channel"] = targetMessage.Channel;
				message.Header["subject"] = targetMessage.Subject;
				message.Header["content"] = targetMessage.Content;
				message.Header["messageType"] = targetMessage.MessageType.ToString();

				foreach (string mapUser in mapUsers)
				{
					message.AddRecipient(mapUser);
				}
				// The alert is only saved through the gateway. Any failure, including an unknown
				// user id above, is logged as fatal and swallowed so the caller's save continues.
				MainSystem.Context.Gateway.Messages.SaveMessage(message);
			}
			catch (Exception ex)
			{
				Log.Fatal("EX incomingprovider: An error occurred while sending incoming message notification.", ex);
			}
		}

		/// <summary>
		/// Reads the channel file.
		/// </summary>
		private void readChannelFile()
		{
			// Builds a channel for each /channels/channel node. Each channel's name and
			// keySelector attributes are required, and a missing one throws
			// NullReferenceException.
			var doc = new XmlDocument();
			doc.Load(channelFile);

			foreach(XmlNode node in doc.SelectNodes(@"/channels/channel"))
			{
				var channel = new IncomingChannel(node.Attributes["name"].Value, node.Attributes["keySelector"].Value);
				
				// Only maps with enabled='true' are loaded; any other value, or no enabled
				// attribute, skips the map.
				foreach (XmlNode map in node.SelectNodes(@"map[@enabled='true']"))
				{
					var key = map.Attributes["key"].Value;
					var uname = map.Attributes["to"].Value;
					int userId;


					// A map whose target user name cannot be found is skipped with a warning, so
					// messages matching its key stay without a user.
					if(!MainSystem.Context.Users.IsUserExist(uname, out userId))
					{
						Log.WarnFormat("!! incomingrouter: Mapped user '{0}' couldn't be found. Channel '{1}'.", uname, channel.Name);
						continue;
					}

                    // alertMail is optional and trimmed; absent means empty, which disables the
                    // alert in SaveIncomingMessages.
                    string alertMail = map.Attributes["alertMail"] == null ? string.Empty : map.Attributes["alertMail"].Value.Trim();
					// isRegex is required and must parse as a boolean; a missing or invalid value
					// throws and aborts start.
					var isRegex = bool.Parse(map.Attributes["isRegex"].Value);
				    var imap = new IncomingMap(key, uname, userId, alertMail, isRegex);

					channel.AddMap(imap);
				}

				// Keys are lowercased, so two channels whose names differ only in case collide
				// here.
				channels.Add(channel.Name.ToLower(), channel);
			}
		}

        /// <summary>
        /// get the users mapped with given values
        /// </summary>
        /// <param name="channelName"></param>
        /// <param name="routeKey"></param>
        /// <returns></returns>
        public IncomingRouteResult GetMessageRouteResult(string channelName, string messageContent, string routeKey)
        {
            // Builds the route result for one message. When no channel matches, IsChannelExist
            // stays false and UserId and AlertMail keep their defaults, so the caller keeps UserId
            // 0. A null channelName throws.
            var result = new IncomingRouteResult();

            result.RouteKey = routeKey;

            IncomingChannel channel;
            if(channels.TryGetValue(channelName.ToLower(), out channel))
            {
                result.IsChannelExist = true;

                // A caller-supplied route key wins. Otherwise the channel's keySelector regex is
                // matched against the lowercased content, and no match yields an empty key.
                if(String.IsNullOrEmpty(result.RouteKey))
                {
                    result.RouteKey = channel.Regex.Match(messageContent.ToLower()).Value;                                            
                }

                // For channel name "5133" the map is looked up by the whole lowercased content
                // instead of the route key. The comparison is exact, so "5133" must arrive in that
                // form.
                var imap = channel.FindMap(channelName == "5133" ? messageContent.ToLower () : result.RouteKey.ToLower());
                if(imap != null)
                {
                    result.UserId = imap.UserId;
                    result.AlertMail = imap.AlertMail;
                }                
            }

            return result;
        }

        public void SendAutoReplyMessage(Users.User user, IncomingMessage message)
        {
            // Nothing is sent when the user has no auto-reply text set; this also covers the
            // special-user branch below.
            string autoReplyMessageText = user.Settings.IncomingAutoReplyMesageText;
            Log.InfoFormat("SendAutoReplyMessage USerId:{0}, sender:{1}", user.UserId, message.SenderAddress);
            if (!string.IsNullOrEmpty(autoReplyMessageText))
            {
                // This one user id is routed to the campaign procedure instead of the
                // settings-based reply.
                if (user.UserId == 950000014)
                {
                    RalveTiaIncomingProcedure(user, message);
                }
                else
                {
                    // The message type depends on whether the text contains any of these Turkish
                    // letters. For example, text containing "ş" gets a Turkish SMS type, while
                    // plain ASCII text goes as "sms".
                    string[] turkishCharacterArray = new string[] { "ğ", "ç", "ş", "ü", "ö", "ı", "Ğ", "Ç", "Ş", "Ü", "Ö", "İ" };

                    Message _message;
                    // if route is for gnc template encode is firstly turkish
                    if (user.Settings.ConfigRouteGatewayGroup.Equals("Http-TelvirixCorp"))
                    {
                        if (turkishCharacterArray.Any(autoReplyMessageText.Contains))
                            _message = new Message(user.UserId, "telekomturkcesms");
                        else
                            _message = new Message(user.UserId, "sms");
                    }
                    else
                    {
                        if (turkishCharacterArray.Any(autoReplyMessageText.Contains))
                            _message = new Message(user.UserId, "turkcesms");
                        else
                            _message = new Message(user.UserId, "sms");
                    }

                    // The user's first originator, when there is one, becomes the sender name.
                    if (user.Originators.Originators.Count > 0)
                        _message.FromName = user.Originators.Originators[0];

                    _message.IsAutomated = true;
                    _message.Priority = MessagePriority.Normal;
                    _message.Text = autoReplyMessageText;
                    _message.AddRecipient(message.SenderAddress);
                    _message.UtilName = "IncomingAutoReplyMessage";
                    _message.MessageCategory = MessageCategory.Active;
                    // The message is saved first and then published as a draft; publishing relies
                    // on the saved message.
                    MainSystem.Context.Gateway.Messages.SaveMessage(_message);
                    MainSystem.Context.Gateway.Messages.PublishDraftMessage(_message, null);
                }
            }

        }

        /// <summary>
        /// Replies with caller-supplied text instead of the user's setting. It always uses the
        /// plain "sms" type, sets no sender name and is tagged EmergencyAutoReplyMessage.
        /// </summary>
        public void SendAutoReplyMessage(Users.User user, IncomingMessage message, string autoReplyMessage)
        {
            Log.InfoFormat("SendAutoReplyMessage USerId:{0}, sender:{1}", user.UserId, message.SenderAddress);
            if (!string.IsNullOrEmpty(autoReplyMessage))
            {
                Message _message = new Message(user.UserId, "sms");
                _message.IsAutomated = true;
                _message.Priority = MessagePriority.Normal;
                _message.Text = autoReplyMessage;
                _message.AddRecipient(message.SenderAddress);
                _message.UtilName = "EmergencyAutoReplyMessage";
                _message.MessageCategory = MessageCategory.Active;
                MainSystem.Context.Gateway.Messages.SaveMessage(_message);
                MainSystem.Context.Gateway.Messages.PublishDraftMessage(_message, null);
            }
        }

        /// <summary>
        /// Sends the reply by POSTing an XML packet to the user's HTTP send service instead of
        /// through the gateway. Any failure is logged and swallowed, so the caller never sees it.
        /// </summary>
        public void SendAutoReplyMessageIYS(Users.User user, IncomingMessageIYS message, string autoReplyMessageText, string originator)
        {
            try
            {
                var webClient = new System.Net.WebClient();
                webClient.Encoding = Encoding.UTF8;
                // Every value inserted into the XML is escaped with SecurityElement.Escape so
                // characters such as '<' or '&' cannot break the packet.
                string passwordXml = SecurityElement.Escape(user.Password);
                string requestStr = @"<packet version=""1.0"">
                                                    <header>
                                                        <auth userName=""" + SecurityElement.Escape(user.ResellerId.ToString() + "-" + user.UserName) + @""" password=""" + passwordXml + @""" />
                                                    </header>
                                                    <body>
                                                        <sendMessage useGrouping=""1"">
                                                            <type>Sms</type>
                                                            <senderid>" + SecurityElement.Escape(originator) + @"</senderid>
                                                            <recipients>" + SecurityElement.Escape(message.SenderAddress) + @"</recipients>
                                                            <content>" + SecurityElement.Escape(autoReplyMessageText) + @"</content>
                                                        </sendMessage>
                                                    </body>
                                                </packet>";
                // The service host is derived from the user's redirect URL through a fixed lookup.
                // An empty or unlisted value falls back to the default service host, and the path
                // is always /xml/default.aspx.
                string serviceSendMessageAddress = "https://" + (String.IsNullOrEmpty(user.Settings.RedirectServerUrl) ? "service.smsplatform.example" : user.Settings.RedirectServerUrl.Equals("user.smsplatform.example") ? "service.smsplatform.example" : user.Settings.RedirectServerUrl.Equals("user2.smsplatform.example") ? "service2.smsplatform.example" : user.Settings.RedirectServerUrl.Equals("user3.smsplatform.example") ? "service3.smsplatform.example" : user.Settings.RedirectServerUrl.Equals("test.smsplatform.example") ? "testservice.smsplatform.example" : user.Settings.RedirectServerUrl.Equals("user7.smsplatform.example") ? "service7.smsplatform.example" : user.Settings.RedirectServerUrl.Equals("user6.smsplatform.example") ? "service6.smsplatform.example" : "service.smsplatform.example") + "/xml/default.aspx";
                // A configured IncomingReplyServiceUrl replaces the derived host for every user.
                if (!String.IsNullOrEmpty(MainSystem.Context.Gateway.Variables.IncomingReplyServiceUrl))
                    serviceSendMessageAddress = MainSystem.Context.Gateway.Variables.IncomingReplyServiceUrl + "/xml/default.aspx";
                // Only the logged copy has its password attribute replaced with asterisks; the
                // request itself still carries it.
                string loggedRequestStr = requestStr.Replace(@"password=""" + passwordXml + @"""", @"password=""***""");
                Log.InfoFormat("SendAutoReplyMessageIYS UserId:{0}, sender:{1}, req:{2}, serviceAddress:{3}", user.UserId, message.SenderAddress, loggedRequestStr, serviceSendMessageAddress);
                //send request to service send xml controller, request send with utf8 type
                var response = webClient.UploadString(serviceSendMessageAddress, "POST", requestStr);
                Log.Error(response);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        // for optin message
        public void SendAutoReplyMessageIYS(Users.User user, IncomingMessageIYS message, string autoReplyMessageText, string originator, bool sendByOTP)
        {
            // Picks the OptIn service host from substrings of the redirect URL, with later
            // matching checks overriding earlier ones. For example, "user8.x" ends on the user7
            // host, and "panel.x" keeps the panel host because the else branches below only run
            // when the user9 check fails. A configured IncomingReplyServiceUrl overrides the
            // choice.
            string redirectUrl = user.Settings.RedirectServerUrl ?? string.Empty;
            string serverUrl = "https://user.smsplatform.example";

            if (redirectUrl.Contains("panel.") || redirectUrl.Contains("user6."))
            {
                serverUrl = "https://panel.smsplatform.example";
            }
            if (redirectUrl.Contains("user7.") || redirectUrl.Contains("user7."))
            {
                serverUrl = "https://user7.smsplatform.example";
            }
            if (redirectUrl.Contains("user8.") || redirectUrl.Contains("user8."))
            {
                serverUrl = "https://user7.smsplatform.example";
            }
            if (redirectUrl.Contains("user9.") || redirectUrl.Contains("user9."))
            {
                serverUrl = "https://user7.smsplatform.example";
            }
            else if (String.IsNullOrEmpty(redirectUrl) || redirectUrl.Contains("user."))
            {
                serverUrl = "https://user.smsplatform.example";
            }
            else if (String.IsNullOrEmpty(redirectUrl) || redirectUrl.Contains("test."))
            {
                serverUrl = "https://test.smsplatform.example";
            }

            if (!String.IsNullOrEmpty(MainSystem.Context.Gateway.Variables.IncomingReplyServiceUrl))
                serverUrl = MainSystem.Context.Gateway.Variables.IncomingReplyServiceUrl;

            var mpClient = new RestClient(serverUrl);
            var optinRequest = new RestRequest("/Services/LocalServices/OptIn.asmx/SendOptInMessage", Method.POST);
            optinRequest.RequestFormat = DataFormat.Json;
            // The JSON body carries only the user id, the sender address and the message code; the
            // reply text and originator arguments are not sent.
            optinRequest.AddBody(new
                      {
                          userId = user.UserId,
                          senderAddress = message.SenderAddress,
                          code = message.Code
                      });

            // Failures are logged and swallowed, as in the XML overload.
            try
            {
                Log.InfoFormat("SendAutoReplyMessageIYS UserId:{0}, sender:{1}, serviceAddress:{2}", user.UserId, message.SenderAddress, mpClient.BaseUrl);
                var response = mpClient.Execute(optinRequest);
                Log.Error(response.Content);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

		public DataTable GetListByUserId(int UserId, int pageIndex, int pageSize, out int totalCount)
		{
			List<SqlParameter> lstParams = new List<SqlParameter>();
			lstParams.Add(new SqlParameter("@UserId", UserId) { Direction = ParameterDirection.Input });
			lstParams.Add(new SqlParameter("@PageIndex", pageIndex) { Direction = ParameterDirection.Input });
			lstParams.Add(new SqlParameter("@PageSize", pageSize) { Direction = ParameterDirection.Input });
			SqlParameter spTotalCount = new SqlParameter("@TotalCount", SqlDbType.Int) { Direction = ParameterDirection.Output };
			lstParams.Add(spTotalCount);

			DataTable dt = MainSystem.Context.Databases.System.ExecuteDataTable("IncomingMessagesList",
												CommandType.StoredProcedure, lstParams.ToArray());
			
			totalCount = (int)spTotalCount.Value;
			return dt;
		}

		/// <summary>
		/// Deletes the row outright, so the message can no longer be loaded with GetMessage.
		/// </summary>
		public void RollbackIncomingMessage(int messageId)
		{
			const string sql = "delete from IncomingMessages where [MessageId]=@MessageId";

			MainSystem.Context.Databases.System.ExecuteNonQuery(
				sql,
				CommandType.Text,
				new SqlParameter("@MessageId", messageId));
		}

		/// <summary>
		/// The opt-out lookups below use the user database and stored procedures, not the system
		/// database's IncomingMessages table used above.
		/// </summary>
		public int[] GetUserOptOutWaitMsgIds(int userId, int count)
		{
			var _result = new List<int>();

			// Up to count unpushed ids are returned, as the procedure decides.
			MainSystem.Context.Databases.User.ExecuteReader(
				"IncomingMessage_GetWaitMsgIds",
				CommandType.StoredProcedure,
				CommandBehavior.Default,
				new[] { new SqlParameter("@Count", count), new SqlParameter("@UserId", userId) },
				delegate(SqlDataReader _reader)
				{
					while (_reader.Read())
						_result.Add((int)_reader[0]);
				});

			return _result.ToArray();
		}


		/// <summary>
		/// Loads the incoming message
		/// </summary>
		/// <param name="messageId"></param>
		/// <returns></returns>
		public IncomingMessage GetOptOutMessage(int messageId)
		{
			try
			{
				IncomingMessage _incomingMessage = null;

				// Same contract as GetMessage: the first row is mapped, and a missing row throws
				// ItemNotFoundException, which is logged and rethrown.
				MainSystem.Context.Databases.User.ExecuteReader(
					"IncomingMessage_GetMessage",
					CommandType.StoredProcedure,
					CommandBehavior.Default,
					new[] { new SqlParameter("@MessageId", messageId) },
					reader =>
					{
						if (!reader.Read())
							throw new ItemNotFoundException("Message couldn't be found.", typeof(IncomingMessage));

						_incomingMessage = getMessageFromReader(reader);
					});

				return _incomingMessage;
			}
			catch (Exception ex)
			{
				Log.Error(string.Format("EX incomingprovider: An error occurred while loading message '{0}'.", messageId), ex);
				throw;
			}
		}

		public int[] GetUserOptOutMsgIdsByDate(int userId, DateTime from, DateTime? to)
		{
			var _result = new List<int>();

			// Dates are sent as whole-second text, and a null to means the current UTC time, as in
			// GetUserMsgIdsByDate.
			MainSystem.Context.Databases.User.ExecuteReader(
				"IncomingMessage_GetMessageIdsByDate",
				CommandType.StoredProcedure,
				CommandBehavior.Default,
				new[] { new SqlParameter("@DateFrom", from.ToString("yyyy-MM-dd HH:mm:ss")), new SqlParameter("@DateTo", (to ?? DateTime.UtcNow).ToString("yyyy-MM-dd HH:mm:ss")), new SqlParameter("@UserId", userId) },
				delegate(SqlDataReader _reader)
				{
					while (_reader.Read())
						_result.Add((int)_reader[0]);
				});

			return _result.ToArray();
		}


		/// <summary>
		/// Marks the message as pushed.
		/// </summary>
		/// <param name="messageId">The message id.</param>
		public void MarkOptOutAsPushed(int messageId)
		{
			// Unlike MarkAsPushed, the push date is always the current local time and cannot be
			// cleared.
			MainSystem.Context.Databases.User.ExecuteNonQuery(
				"IncomingMessage_MarkAsPushed",
				CommandType.StoredProcedure,
				new SqlParameter("@PushDate", DateTime.Now),
				new SqlParameter("@MessageId", messageId));
		}

		#endregion
		#region RalveTia

		private void RalveTiaIncomingProcedure(Users.User user, IncomingMessage message)
		{
			// Replies only inside fixed date windows; outside both windows nothing is sent. One of
			// the three content codes, in any letter case, gets the ticket reply and returns
			// early, so it never also gets the password reply.
			if (DateTime.Now > new DateTime(2016, 6, 20) && DateTime.Now < new DateTime(2016, 7, 6))
			{
				if (message.Content.ToUpper().Equals("3GDOM") || message.Content.ToUpper().Equals("3GINT") || message.Content.ToUpper().Equals("5GINT"))
				{
					SifreRalveTiaTicket(user, message);
					return;
				}
			}
			if (DateTime.Now > new DateTime(2016, 6, 10) && DateTime.Now < new DateTime(2016, 7, 1))
			{
				SifreRalveTia(user, message);
			}
		}

		private void SifreRalveTia(Users.User user, IncomingMessage message)
		{
			// The earlier-request check runs before the ticket is fetched, so a sender's first
			// request gets the first text and any later request gets the repeat text.
			bool isSenderRequestBefore = RalveTiaIsSenderRequestBefore(message.SenderAddress);
			string ticket = "";
			// The shared static lock keeps concurrent replies from calling the ticket procedure at
			// the same time.
			lock (incomingServiceLockObj)
			{
				ticket = RalveTiaGetTicket(message.SenderAddress);
			}

			string replyContent = !isSenderRequestBefore ? "RALVETIA %25 INDIRIM ŞİFRENİZ: " + ticket + "\r\n" + "Kampanya detayları: http://campaign.example/details \r\n" :
				"KAMPANYA KAPSAMINDA IKINCI SIFRE ALAMAMAKTASINIZ, ONCEKI SIFRENIZ: " + ticket;
			Message _message = new Message(user.UserId, "sms");

			if (user.Originators.Originators.Count > 0)
				_message.FromName = user.Originators.Originators[0];

			_message.IsAutomated = true;
			_message.Priority = MessagePriority.Normal;
			_message.Text = replyContent;
			_message.AddRecipient(message.SenderAddress);
			_message.UtilName = "IncomingAutoReplyMessage";
			_message.MessageCategory = MessageCategory.Active;
			MainSystem.Context.Gateway.Messages.SaveMessage(_message);
			MainSystem.Context.Gateway.Messages.PublishDraftMessage(_message, null);
		}

		private string RalveTiaGetTicket(string senderAddress)
		{
			string storedProcedureName = "RALVETIA_GetSifre";
			// Returns the first column of the procedure's first row as a string.
			return (string)MainSystem.Context.Databases.System.ExecuteScalar(storedProcedureName, CommandType.StoredProcedure,
										new[] { new SqlParameter("@SenderAddress", senderAddress) });
		}

		private bool RalveTiaIsSenderRequestBefore(string senderAddress)
		{
			string sqlQuery = @"Select count(0) from RALVETIASIFRE WHERE MobilePhone = @SenderAddress";
			// The count is cast to int, so any row for the sender makes this true.
			return (int)MainSystem.Context.Databases.System.ExecuteScalar(sqlQuery, CommandType.Text,
										new[] { new SqlParameter("@SenderAddress", senderAddress) }) > 0;
		}

		private void SifreRalveTiaTicket(Users.User user, IncomingMessage message)
		{
			string ticket = "";
			// The ticket lookup is serialized on the same shared lock as SifreRalveTia.
			lock (incomingServiceLockObj)
			{
				ticket = RalveTiaGetOtelTicket(message.SenderAddress, message.Content);
			}

			string replyContent = string.Empty;
			// Content was already checked against these three codes before this method is called,
			// so one branch always applies here.
			if (message.Content.ToUpper().Equals("3GDOM"))
			{
				replyContent = "3 gece konaklamalarda ic hat bileti hediye sifreniz " + ticket;
			}
			else if (message.Content.ToUpper().Equals("3GINT"))
			{
				replyContent = "3 gece konaklamalarda dis hat bileti %50 indirim sifreniz " + ticket;
			}
			else if (message.Content.ToUpper().Equals("5GINT"))
			{
				replyContent = "5 gece konaklamalarda dis hat bileti hediye sifreniz " + ticket;
			}
			Message _message = new Message(user.UserId, "sms");

			if (user.Originators.Originators.Count > 0)
				_message.FromName = user.Originators.Originators[0];

			_message.IsAutomated = true;
			_message.Priority = MessagePriority.Normal;
			_message.Text = replyContent;
			_message.AddRecipient(message.SenderAddress);
			_message.UtilName = "IncomingAutoReplyMessage";
			_message.MessageCategory = MessageCategory.Active;
			MainSystem.Context.Gateway.Messages.SaveMessage(_message);
			MainSystem.Context.Gateway.Messages.PublishDraftMessage(_message, null);
		}

		private string RalveTiaGetOtelTicket(string senderAddress, string routeKey)
		{
			// Three fixed sender addresses are replaced by other fixed addresses before the
			// lookup; every other sender is passed unchanged.
			string dummyAddress = senderAddress.Equals("5550000001") ? "5550000002" :
				senderAddress.Equals("5550000003") ? "5550000004" :
				senderAddress.Equals("5550000005") ? "5550000006" :
				senderAddress;
			string storedProcedureName = "RALVETIA_GetOtelSifre";
			// The message content is passed as the route key.
			return (string)MainSystem.Context.Databases.System.ExecuteScalar(storedProcedureName, CommandType.StoredProcedure,
										new[] {
											new SqlParameter("@SenderAddress", dummyAddress),
											new SqlParameter("@RouteKey", routeKey)
										});
		}
		#endregion

		/// <summary>
		/// Matches a SQL LIKE-style pattern by turning it into a regex. The text is escaped, %
		/// becomes a lazy ".*?", _ becomes ".", and escaped '[', ']' and '^' are restored so
		/// bracket classes still work. The regex is not anchored, so the pattern may match
		/// anywhere: "a%c" becomes "a.*?c" and matches "xabcx".
		/// </summary>
		public bool IsSqlLikeMatch(string input, string pattern)
		{
			pattern = Regex.Escape(pattern);
			pattern = pattern.Replace("%", ".*?").Replace("_", ".");
			pattern = pattern.Replace(@"\[", "[").Replace(@"\]", "]").Replace(@"\^", "^");

			return Regex.IsMatch(input, pattern);
		}

        #region IYS

        public IncomingMessageIYS GetMessageIYSByCode(string code)
        {
            try
            {
                IncomingMessageIYS _incomingMessage = null;

                // Looks up by Code in the user database; only the first matching row is read, and
                // no match throws ItemNotFoundException, which is logged and rethrown.
                MainSystem.Context.Databases.User.ExecuteReader(
                    "SELECT * FROM IncomingMessages WHERE Code=@Code",
                    CommandType.Text,
                    CommandBehavior.Default,
                    new[] { new SqlParameter("@Code", code) },
                    reader =>
                    {
                        if (!reader.Read())
                            throw new ItemNotFoundException("Message couldn't be found.", typeof(IncomingMessage));

                        _incomingMessage = GetIYSMessageFromReader(reader);
                    });

                return _incomingMessage;
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("EX incomingprovider: An error occurred while loading code '{0}'.", code), ex);
                throw;
            }
        }

        /// <summary>
        /// Maps the same columns and NULL markers as getMessageFromReader, plus IYSType and Code.
        /// IYSType is cast to byte, so it must come back as a tinyint.
        /// </summary>
        private static IncomingMessageIYS GetIYSMessageFromReader(SqlDataReader reader)
        {
            return new IncomingMessageIYS
            {
                MessageId = (int)reader["MessageId"],
                UserId = reader["UserId"] == DBNull.Value ? 0 : (int)reader["UserId"],
                Channel = (string)reader["Channel"],
                RouteKey = (string)reader["RouteKey"],
                RemoteMsgId = (string)reader["RemoteMsgId"],
                CreateDate = reader["CreateDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["CreateDate"],
                ReciveDate = reader["ReciveDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["ReciveDate"],
                SendDate = reader["SendDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["SendDate"],
                ReadDate = reader["ReadDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["ReadDate"],
                PushDate = reader["PushDate"] == DBNull.Value ? DateTime.MinValue : (DateTime)reader["PushDate"],
                SenderAddress = (string)reader["SenderAddress"],
                RecipientAddress = (string)reader["RecipientAddress"],
                MessageType = MainSystem.Context.Gateway.MessageTypes.GetMessageTypeById(Convert.ToByte(reader["MessageType"])).Key,
                Subject = (string)reader["Subject"],
                Content = (string)reader["Content"],
                iysType = (byte)reader["IYSType"],
                Code = (string)reader["Code"]
            };
        }
        #endregion
    }
}
