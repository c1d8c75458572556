using System;

namespace SMSCenter.Gateway.Incoming
{
    /// <summary>
	/// Incoming Message properties
	/// </summary>
    [Serializable()]
	public class IncomingMessage 
	{
		#region Private fields
		/// <summary>
		/// Ids start at zero and strings start empty rather than null, so unset values read as 0 or
		/// empty text.
		/// </summary>
		private Int32    messageId         = 0;
        private Int32    userId         = 0;
        private String   channel           = String.Empty;
        private String   routeKey          = String.Empty;
        private String   remoteMsgId       = String.Empty;       
        /// <summary>
        /// DateTime.MinValue marks a date that has not been set yet; only the receive date is
        /// filled in at construction.
        /// </summary>
        private DateTime createDate        = DateTime.MinValue;
        private DateTime reciveDate        = DateTime.MinValue;
        private DateTime sendDate          = DateTime.MinValue;
        private DateTime readDate          = DateTime.MinValue;
        private DateTime pushDate          = DateTime.MinValue;
        private String   senderAddress     = String.Empty;
        private String   recipientAddress  = String.Empty;
        /// <summary>
        /// Messages default to the "sms" type unless a caller sets another.
        /// </summary>
        private String   messageType       = "sms";
    
        private String   subject           = String.Empty;
        private String   content           = String.Empty;
               
		#endregion
		
        /// <summary>
        /// The receive date is stamped in UTC, so any dates compared with it should also be UTC.
        /// </summary>
        public IncomingMessage()
        {
            ReciveDate = DateTime.UtcNow;
        }
		#region Public Properties
		/// <summary>
		/// Identifier of the message
		/// </summary>
		public Int32 MessageId 
		{
			get { return messageId; }
			set { messageId = value; }
		}
        public Int32 UserId
        {
            get { return userId; }
            set { userId = value; }
        }
		/// <summary>
		/// Identifier of the message at remote end
		/// </summary>
		public String RemoteMsgId 
		{
			get { return remoteMsgId; }
			set { remoteMsgId = value; }
		}
        public string Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        public string RouteKey
        {
            get { return routeKey; }
            set { routeKey = value; }
        }   
		/// <summary>
		/// Date when the message was generated
		/// </summary>
		public DateTime CreateDate 
		{
			get { return createDate; }
			set { createDate = value; }
		}
		/// <summary>
		/// Date when the message has been received
		/// </summary>
		public DateTime ReciveDate 
		{
			get { return reciveDate; }
			set { reciveDate = value; }
		}
		/// <summary>
		/// Date when the message has been sent to end user
		/// </summary>
		public DateTime SendDate 
		{
			get { return sendDate; }
			set { sendDate = value; }
		}
		/// <summary>
		/// Date when the message has been read by end user
		/// </summary>
		public DateTime ReadDate 
		{
			get { return readDate; }
			set { readDate = value; }
		}
        /// <summary>
        /// Date when the message send to destination
        /// </summary>
        public DateTime PushDate
        {
            get { return pushDate; }
            set { pushDate = value; }
        }
		/// <summary>
		/// Source address
		/// </summary>
		public String SenderAddress 
		{
			get { return senderAddress; }
			set { senderAddress = value; }
		}
		/// <summary>
		/// Destination address
		/// </summary>
		public String RecipientAddress 
		{
			get { return recipientAddress; }
			set { recipientAddress = value; }
		}
        /// <summary>
        /// Content type
        /// </summary>
        public String MessageType
        {
            get { return messageType; }
            set { messageType = value; }
        }
		/// <summary>
		/// Subject
		/// </summary>
		public String Subject 
		{
			get { return subject; }
			set { subject = value; }
		}
        /// <summary>
        /// Content of the message
        /// </summary>
        public String Content
        {
            get { return content; }
            set { content = value; }
        }
		#endregion
	}
}
