/*
 * Holds one CSV report request for a message: who asked, for which message and message type, when
 * it was created, and two progress flags. Both constructors end with the current local time as
 * CreateDate and both flags set to false. ReportId and MessageId stay 0 until they are set.
 */
using System;
using SMSCenter.Gateway.MessageTypes;

namespace SMSCenter.Gateway.Messages
{
	/// <summary>
	/// CSV report request record of a message.
	/// </summary>
	[Serializable]
	public class MessageCsvReport
	{
		/// <summary>
		/// Chains to the parameterless constructor first, so the date and flags are set before the
		/// user and type are assigned.
		/// </summary>
		public MessageCsvReport(int _userId, MessageType _messageType):this()
		{
            this.userId = _userId;
            this.messageType = _messageType;
		}

        public MessageCsvReport()
		{
            // DateTime.Now gives the local server time with Kind Local, not UTC.
            this.createDate = DateTime.Now;
            this.isComplate = false;
            this.isTry = false;
		}

		#region Class Member Variables

        private int reportId;
        private int userId;
        private int messageId;
        private MessageType messageType;
        private DateTime createDate;
        private bool isComplate;
        private bool isTry;
		#endregion

        #region Public Properties

        public int ReportId
        {
            set{ reportId = value; }
            get{ return reportId; }
        }

        public int UserId
        {
            set{ userId = value; }
            get{ return userId; }
        }

        public int MessageId
        {
            set{ messageId = value; }
            get{ return messageId; }
        }

        public MessageType MessageType
        {
            set{ messageType = value; }
            get{ return messageType; }
        }

        public DateTime CreateDate
        {
            set{ createDate = value; }
            get{ return createDate; }
        }

        public bool IsComplate
        {
            set{ isComplate = value; }
            get{ return isComplate; }
        }

        public bool IsTry
        {
            set{ isTry = value; }
            get{ return isTry; }
        }

        #endregion

	}
}
