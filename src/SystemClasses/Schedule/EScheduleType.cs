/*
 * Kind of date a schedule uses: a custom date, a birth date or a custom-field date, numbered 1 to
 * 3.
 */
using System.Xml.Serialization;

namespace SMSCenter.SystemClasses.Schedule
{
	public enum EScheduleType
	{
		CustomDate = 1
		,BirthDate = 2
		,CustomFieldDate = 3
	}
}
