using System;

namespace SMSCenter.SystemClasses.Schedule
{
	/// <summary>
	/// Scheduled Message Item Type
	/// </summary>
	public enum ScheduledMessageItemType : byte
	{
		/// <summary>
		/// Anniversary is 0, so an unset field of this type reads as Anniversary.
		/// </summary>
		Anniversary = 0,
		Daily = 1,
		Monthly = 2
	}
}
