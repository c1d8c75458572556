/*
 * Converts times between UTC and a system time zone given by its id. DateTime.MinValue and
 * MaxValue are returned unchanged in both directions, because shifting them by a zone offset could
 * go outside the DateTime range.
 */
using System;

namespace SMSCenter.SystemClasses
{
    public class TimeZoneUtil : MarshalByRefObject
    {
        public TimeZoneUtil()
        {
        }

        public DateTime ToUserTime(string timeZoneId, DateTime utcTime)
        {
            if (utcTime == DateTime.MinValue || utcTime == DateTime.MaxValue)
                return utcTime;

            return TimeZoneInfo.ConvertTimeFromUtc(utcTime, GetTimeZone(timeZoneId));
        }

        public DateTime ToUtcTime(string timeZoneId, DateTime userDateTime)
        {
            if (userDateTime == DateTime.MinValue || userDateTime == DateTime.MaxValue)
                return userDateTime;

            return TimeZoneInfo.ConvertTimeToUtc(userDateTime, GetTimeZone(timeZoneId));
        }

        public TimeZoneInfo GetTimeZone(string timeZoneId)
        {
            // FindSystemTimeZoneById throws TimeZoneNotFoundException when the id is unknown, so
            // both conversions throw for such an id unless the time is one of the two sentinels.
            return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
        }
    }
}
