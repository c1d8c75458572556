/*
 * Builds an MM7 SubmitReq SOAP envelope from an options dictionary, wraps it with a
 * caller-supplied MIME part in a multipart HTTP body, posts it over a raw TCP connection and
 * parses the per-recipient status reply. BaseXml holds the shared flow. CreateXml() builds the
 * envelope shell, lets the subclass fill the body and supply the transaction ID, then writes that
 * ID into the header. Request() writes the request line, lets the subclass append headers and
 * body, sends them, skips the response headers and passes the body to GetResponse. SubmitReq's
 * Request override calls CreateXml() itself, so the XML is generated during sending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using CMFNET.MMS.Mime;
using CMFNET.MMS.Enums;
using System.Net.Sockets;
using System.IO;
using CMFNET.MMS;
using CMFNET.MMS.WAP;
using CMFNET.MMS.MM7;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using CMFNET.MMS.Mime.MediaTypes;
using CMFNET.MMS.Mime.MediaTypes.Application;
using CMFNET.MMS.Mime.MediaTypes.Image;
namespace SMSCenter.Gateway.Gateways.TurkcellMMSGateway.TurkcellXmls
{
	/// <summary>
	/// Status of one recipient in a submit reply. The three-argument constructor leaves Recipient
	/// null, and all fields are read-only after construction.
	/// </summary>
	public class SubmitReqReplyItem
	{
		protected int m_StatusCode;
		protected string m_StatusText;
		protected string m_MessageID;
		protected string m_Recipient;

		public int StatusCode
		{
			get { return m_StatusCode; }
		}

		public string StatusText
		{
			get { return m_StatusText; }
		}

		public string MessageID
		{
			get { return m_MessageID; }
		}

		public string Recipient
		{
			get { return m_Recipient; }
		}

		public SubmitReqReplyItem(int statusCode, string statusText, string MessageID)
		{
			m_StatusCode = statusCode;
			m_StatusText = statusText;
			m_MessageID = MessageID;
		}

		public SubmitReqReplyItem(string recipient, int statusCode, string statusText, string MessageID)
		{
			m_Recipient = recipient;
			m_StatusCode = statusCode;
			m_StatusText = statusText;
			m_MessageID = MessageID;
		}
	}

	#region BaseXml

	/// <summary>
	/// Options is the only state shared between the envelope, the request and the subclass. Keys
	/// are read with the dictionary indexer, so a missing key throws KeyNotFoundException at the
	/// point of use.
	/// </summary>
	public abstract class BaseXml
	{
		protected Dictionary<string, object> m_Options;
		
		public Dictionary<string, object> Options
		{
			get { return m_Options; }
			set { m_Options = value; }
		}

		public BaseXml(Dictionary<string, object> options)
		{
			m_Options = options;
		}

		/// <summary>
		/// The header's TransactionID is assigned only after the subclass has filled the body,
		/// because the ID comes back through the out parameter of the abstract CreateXml.
		/// </summary>
		public string CreateXml()
		{
			XmlDocument doc = new XmlDocument();

			// The prefixed XPath below resolves only through this manager, and its URIs must match
			// those declared in the literal envelope.
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("env", "http://schemas.xmlsoap.org/soap/envelope/");
			nsmgr.AddNamespace("mm7", "http://www.3gpp.org/ftp/Specs/archive/23_series/23.140/schema/REL-5-MM7-1-2");
			doc.LoadXml(@"<?xml version=""1.0"" ?>
									<env:Envelope xmlns:env=""http://schemas.xmlsoap.org/soap/envelope/"">
										<env:Header>
											<mm7:TransactionID xmlns:mm7=""http://www.3gpp.org/ftp/Specs/archive/23_series/23.140/schema/REL-5-MM7-1-2"" env:mustUnderstand=""1"">
											</mm7:TransactionID>
										</env:Header>
										<env:Body>
										</env:Body>
									</env:Envelope>");
			string transactionId;
			CreateXml(doc.SelectSingleNode("env:Envelope/env:Body", nsmgr), out transactionId);
			doc.SelectSingleNode("env:Envelope/env:Header/mm7:TransactionID", nsmgr).InnerText = transactionId;
			return doc.OuterXml;
		}

		/// <summary>
		/// Connection, send and read run synchronously on the calling thread. The response body
		/// must be a SOAP document that GetResponse can parse, or parsing throws.
		/// </summary>
		public SubmitReqReply Request()
		{
			StringBuilder builder = new StringBuilder();
			// Plain HTTP/1.0 on port 80 (or the port after the server address, "host:port") is
			// used, so the server closes the connection after replying and ReadToEnd can read the body.
			builder.AppendLine("POST /Mmsgroup/servlet/messagerouter HTTP/1.0");
			this.Request(builder);
			TcpClient client = new TcpClient();
			// "name:8080" splits into ["name", "8080"] and connects to port 8080. A value with no
			// colon connects to port 80, and a non-numeric port throws FormatException.
			string[] server = ((string)this.Options["serverAddress"]).Split(':');
			client.Connect(server[0], server.Length > 1 ? int.Parse(server[1]) : 80);
			NetworkStream stream = client.GetStream();
			string requestText = builder.ToString();
			object password;
			// Only the logged copy is masked: every occurrence of the password text becomes
			// "****", while the bytes written to the socket come from the unmasked builder.
			if (this.Options.TryGetValue("Password", out password) && !string.IsNullOrEmpty(password as string))
			{
				requestText = requestText.Replace((string)password, "****");
			}
			SMSCenter.SystemClasses.LogManager.TurkcellMMSServiceLog.Info("sending mms : " + requestText);
			StreamWriter writer = new StreamWriter(stream);
			writer.Write(builder.ToString());
			writer.Flush();
			StreamReader reader = new StreamReader(stream);
			string message;
			// Reads lines until the blank line that ends the HTTP headers, or until ReadLine
			// returns null at end of stream. The status line is not inspected.
			do
			{
				message = reader.ReadLine();
			}
			while (!string.IsNullOrEmpty(message));
			message = reader.ReadToEnd();
			writer.Close();
			reader.Close();
			SMSCenter.SystemClasses.LogManager.TurkcellMMSServiceLog.Info("sending mms response : " + message);
			return this.GetResponse(message);
		}

		protected abstract void CreateXml(XmlNode xmlNode, out string transactionId);
		protected abstract void Request(StringBuilder stringBuilder);
		protected abstract SubmitReqReply GetResponse(string response);
	}

	#endregion

	#region SubmitReq
	public class SubmitReq : BaseXml
	{
		public SubmitReq(Dictionary<string, object> options) : base(options)
		{

		}

		/// <summary>
		/// This manager maps mm7 to urn:mm7SubmitReq, which differs from the header's mm7 URI. The
		/// body paths must therefore use this manager and not the one in the base class.
		/// </summary>
		protected override void CreateXml(XmlNode xmlNode, out string transactionId)
		{
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
			nsmgr.AddNamespace("mm7", "urn:mm7SubmitReq");

			xmlNode.InnerXml = @"<mm7:SubmitReq xmlns:mm7=""urn:mm7SubmitReq"">
									<MM7Version>5.3.0</MM7Version>
									<SenderIdentification>
										<VASPID></VASPID>
										<VASID></VASID>
										<SenderAddress></SenderAddress>
									</SenderIdentification>
                                    <COMMERCIAL></COMMERCIAL>
                                    <BRAND_CODE></BRAND_CODE>
                                    <RECIPIENT_TYPE></RECIPIENT_TYPE>
									<Recipients>										
									</Recipients>
									<Subject></Subject>
									<DeliveryReport></DeliveryReport>
									<Turkcell>
										<ServiceId></ServiceId>
										<UserName></UserName>
										<Password></Password>
										<Content></Content>
										<Multiplier></Multiplier>
										<Reference></Reference>
									</Turkcell>
								</mm7:SubmitReq>";
			// VASPID is "UserName:Password" and VASID is "SenderAddress:Content:Multiplier". For
			// example, user "u" with password "p" gives "u:p".
			xmlNode.SelectSingleNode("mm7:SubmitReq/SenderIdentification/VASPID", nsmgr).InnerText = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", ((string)this.Options["UserName"]), ((string)this.Options["Password"]));
			xmlNode.SelectSingleNode("mm7:SubmitReq/SenderIdentification/VASID", nsmgr).InnerText = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2}", ((string)this.Options["SenderAddress"]), ((string)this.Options["Content"]), ((string)this.Options["Multiplier"]));
			xmlNode.SelectSingleNode("mm7:SubmitReq/SenderIdentification/SenderAddress", nsmgr).InnerText = (string)this.Options["SenderAddress"];

			string __bccs = string.Empty;

			// Each comma-separated number becomes one Bcc element, so "a,b" gives two elements and
			// an empty string gives one Bcc with an empty Number. Numbers go into markup
			// unescaped, so they must be plain XML-safe text.
			foreach (string r in ((string)Options["Recipients"]).Split(','))
			{
				__bccs += string.Format(CultureInfo.InvariantCulture, "<Bcc><Number>{0}</Number></Bcc>", r);
			}

			xmlNode.SelectSingleNode("mm7:SubmitReq/COMMERCIAL", nsmgr).InnerText = (string)this.Options["COMMERCIAL"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/BRAND_CODE", nsmgr).InnerText = (string)this.Options["BRAND_CODE"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/RECIPIENT_TYPE", nsmgr).InnerText = (string)this.Options["RECIPIENT_TYPE"];
			// InnerXml parses the concatenated string, so the Bcc entries become real child
			// elements rather than escaped text.
			xmlNode.SelectSingleNode("mm7:SubmitReq/Recipients", nsmgr).InnerXml = __bccs;
			xmlNode.SelectSingleNode("mm7:SubmitReq/Subject", nsmgr).InnerText = (string)this.Options["Subject"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/DeliveryReport", nsmgr).InnerText = (string)this.Options["DeliveryReport"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/Turkcell/ServiceId", nsmgr).InnerText = (string)this.Options["ServiceId"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/Turkcell/UserName", nsmgr).InnerText = (string)this.Options["UserName"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/Turkcell/Password", nsmgr).InnerText = (string)this.Options["Password"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/Turkcell/Content", nsmgr).InnerText = (string)this.Options["Content"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/Turkcell/Multiplier", nsmgr).InnerText = (string)this.Options["Multiplier"];
			xmlNode.SelectSingleNode("mm7:SubmitReq/Turkcell/Reference", nsmgr).InnerText = (string)this.Options["Reference"];
			// Handed back to the base CreateXml, which copies it into the SOAP header.
			transactionId = (string)Options["TransactionId"];
		}

		/// <summary>
		/// The SOAPAction header is attached to the multipart root. The first part is the SOAP XML
		/// built by CreateXml(), and the second is the IPart stored under "mimePart", whose content
		/// this class does not inspect.
		/// </summary>
		protected override void Request(StringBuilder stringBuilder)
		{
			// Prepare MIME multipart structure
			Multipart root = new Multipart("Root");
            root.LinesAfterHeaders = 2;
            root.Headers.Add("SOAPAction", "\"urn:mm7SubmitReq\"");

			root.Parts.Add(new ContentPart("text/xml; charset=utf-8", "main.smil", ETransferEncodingTypes.Binary, Encoding.UTF8.GetBytes(CreateXml())));
			root.Parts.Add((IPart)Options["mimePart"]);
			
			stringBuilder.Append(root.Compile(true, true));
		}

		/// <summary>
		/// Status elements in the reply body are unqualified, so only the envelope prefix matters
		/// in these paths. A missing node makes InnerText throw NullReferenceException, and
		/// non-numeric codes make int.Parse throw.
		/// </summary>
		protected override SubmitReqReply GetResponse(string response)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs or entities referenced by the reply are not fetched.
			doc.XmlResolver = null;
			doc.LoadXml(response);

			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("SOAP-ENV", "http://schemas.xmlsoap.org/soap/envelope/");
			nsmgr.AddNamespace("xsi", "http://www.w3.org/1999/XMLSchema-instance");
			nsmgr.AddNamespace("xsd", "http://www.w3.org/1999/XMLSchema");
			nsmgr.AddNamespace("mm7", "http://www.3gpp.org/ftp/Specs/archive/23_series/23.140/schema/REL-5-MM7-1-2");

			SubmitReqReply statusItem = new SubmitReqReply();
			statusItem.StatusCode = int.Parse(doc.SelectSingleNode("SOAP-ENV:Envelope/SOAP-ENV:Body/Status/StatusCode", nsmgr).InnerText);
			statusItem.StatusText = doc.SelectSingleNode("SOAP-ENV:Envelope/SOAP-ENV:Body/Status/StatusText", nsmgr).InnerText;
			// A reply with no Response nodes yields an empty ReplyItemList, leaving only the
			// overall status. The child element is looked up under the spelling "Recepient".
			foreach (XmlNode recNode in doc.SelectNodes("SOAP-ENV:Envelope/SOAP-ENV:Body/Turkcell/Responses/Response", nsmgr))
			{
				string recipient = recNode.SelectSingleNode("Recepient", nsmgr).InnerText;
				int code = int.Parse(recNode.SelectSingleNode("Status/StatusCode", nsmgr).InnerText);
				string text = recNode.SelectSingleNode("Status/StatusText", nsmgr).InnerText;
				string messageID = recNode.SelectSingleNode("MessageID", nsmgr).InnerText;
				SubmitReqReplyItem recReplyItem = new SubmitReqReplyItem(recipient, code, text, messageID);
				statusItem.ReplyItemList.Add(recReplyItem);
			}
			return statusItem;
		}
	}
	#endregion
}
