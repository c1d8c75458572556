using System;

namespace SMSCenter.Gateway.Messages
{
	/// <summary>
	/// Priority type of messages
	/// </summary>
	[Serializable]
	public enum MessagePriority:byte
	{
		/// <summary>
		/// Ascending: 1 is VeryLow and 5 is VeryHigh; 0 names no member.
		/// </summary>
		VeryLow = 1,
		Low = 2,
		Normal = 3,
		High = 4,
		VeryHigh = 5
	}
}
