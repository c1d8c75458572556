using System;

namespace SMSCenter.SystemClasses.Schedule
{
	/// <summary>
	/// Filter Types for RecipientFilter
	/// </summary>
	[Flags]
	public enum RecipientFilterType:byte
	{
		/// <summary>
		/// As flags, BirthDate | CustomDate is 3, so values must stay powers of two.
		/// </summary>
		BirthDate = 1,
		CustomDate = 2
	}
}
