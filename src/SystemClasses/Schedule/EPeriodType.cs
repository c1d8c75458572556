/*
 * Repeat period for a schedule, in steps of ten from Daily = 10 to Yearly = 40.
 */
using System.Xml.Serialization;

namespace SMSCenter.SystemClasses.Schedule
{
	public enum EPeriodType
	{
		Daily = 10
		,Weekly = 20
		,Monthly = 30
		,Yearly = 40
	}
}
