using System;

namespace SMSCenter.SystemClasses.Schedule
{
    /// <summary>
    /// Hours of the day a scheduled item runs at, one flag per hour in order (ScheduleUtil.IsMatch indexes them by hour).
    /// </summary>
    [Flags]
    public enum HourOfDay
    {
        Hour00 = 1 << 0, Hour01 = 1 << 1, Hour02 = 1 << 2, Hour03 = 1 << 3, Hour04 = 1 << 4, Hour05 = 1 << 5,
        Hour06 = 1 << 6, Hour07 = 1 << 7, Hour08 = 1 << 8, Hour09 = 1 << 9, Hour10 = 1 << 10, Hour11 = 1 << 11,
        Hour12 = 1 << 12, Hour13 = 1 << 13, Hour14 = 1 << 14, Hour15 = 1 << 15, Hour16 = 1 << 16, Hour17 = 1 << 17,
        Hour18 = 1 << 18, Hour19 = 1 << 19, Hour20 = 1 << 20, Hour21 = 1 << 21, Hour22 = 1 << 22, Hour23 = 1 << 23
    }

    /// <summary>
    /// Days of the month, one flag per day from the 1st.
    /// </summary>
    [Flags]
    public enum DayOfMonth
    {
        Day01 = 1 << 0, Day02 = 1 << 1, Day03 = 1 << 2, Day04 = 1 << 3, Day05 = 1 << 4, Day06 = 1 << 5, Day07 = 1 << 6,
        Day08 = 1 << 7, Day09 = 1 << 8, Day10 = 1 << 9, Day11 = 1 << 10, Day12 = 1 << 11, Day13 = 1 << 12, Day14 = 1 << 13,
        Day15 = 1 << 14, Day16 = 1 << 15, Day17 = 1 << 16, Day18 = 1 << 17, Day19 = 1 << 18, Day20 = 1 << 19, Day21 = 1 << 20,
        Day22 = 1 << 21, Day23 = 1 << 22, Day24 = 1 << 23, Day25 = 1 << 24, Day26 = 1 << 25, Day27 = 1 << 26, Day28 = 1 << 27,
        Day29 = 1 << 28, Day30 = 1 << 29, Day31 = 1 << 30
    }

    /// <summary>
    /// Months of the year, one flag per month from January.
    /// </summary>
    [Flags]
    public enum MonthOfYear
    {
        January = 1 << 0, February = 1 << 1, March = 1 << 2, April = 1 << 3, May = 1 << 4, June = 1 << 5,
        July = 1 << 6, August = 1 << 7, September = 1 << 8, October = 1 << 9, November = 1 << 10, December = 1 << 11
    }
}

namespace SMSCenter.SystemClasses.Schedule.Flags
{
    /// <summary>
    /// Days of the week, one flag per day from Sunday (the order of System.DayOfWeek, which IsMatch indexes by).
    /// Its own namespace, so ScheduleManager keeps System.DayOfWeek; ScheduleUtil and SchedulePreferences alias it.
    /// </summary>
    [Flags]
    public enum DayOfWeek
    {
        Sunday = 1 << 0, Monday = 1 << 1, Tuesday = 1 << 2, Wednesday = 1 << 3, Thursday = 1 << 4, Friday = 1 << 5, Saturday = 1 << 6
    }
}
