using System;

namespace SMSCenter.Gateway.Messages
{
	/// <summary>
	/// Category type of messages. A general usage where system manages and stores the messages
	/// </summary>
	[Serializable]
	public enum MessageCategory : byte
	{
		/// <summary>
		/// Draft is 0, so an unset category field reads as Draft, not as an error.
		/// </summary>
		Draft=0,
		Active=1,
		Archive=2,

		PanelInvisible=3,

		//4 ** error
		ErrorState=4,

		//5 ** paused
		Paused=5,
		Cancelled=6,
		Expired=7,

		SentAndWaitReport=8,

		InWebServiceRecipientsProcessing = 9,

		InWebServiceRecipients = 10
	}
}
