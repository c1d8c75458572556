using System;

namespace SMSCenter.Gateway.Messages
{
	/// <summary>
	/// Update type of message status for specific use
	/// </summary>
	[Serializable]
	public enum EMessageStatusUpdateType
	{
		/// <summary>
		/// all recipients that have status update
		/// </summary>
		MessageIdOrderId = 1,
		/// <summary>
		/// all recipients in a specific packId that have status update
		/// </summary>
		PackId = 2,

		/// <summary>
		/// a specific recipient that has a MessageId
		/// </summary>
		RemoteMessageId = 3,

		OnQueu = 4,
        /// <summary>
        /// 5 is distinct from RemoteMessageId 3, so code matching on 3 will not catch this one.
        /// </summary>
        RemoteMessageId_FixedAddress = 5,
	}
}
