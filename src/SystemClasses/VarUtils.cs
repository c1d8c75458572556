/*
 * Formats values as SQL literals for text commands: DateTime.MinValue and a null string become
 * NULL, dates use the fixed form yyyy-MM-dd HH:mm:ss, and single quotes in a string are doubled,
 * e.g. O'Neil becomes 'O''Neil'.
 */
using System;

namespace SMSCenter.SystemClasses
{
    public static class VarUtils
    {
        public static string ToSql(DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue) return "NULL";
            return "'" + dateTime.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss") + "'";
        }

        public static string ToSql(string str)
        {
            if (str == null) return "NULL";
            return "'" + str.Replace("'", "''") + "'";
        }
    }
}
