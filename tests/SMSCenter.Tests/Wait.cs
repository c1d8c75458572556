extern alias app;
using System;
using System.Data;
using System.Linq;
using System.Threading;
using SqlParameter = app::System.Data.SqlClient.SqlParameter;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Waits for the running program: the probe's first answer that is not null, or null after a minute.
    /// </summary>
    internal static class Wait
    {
        public static T For<T>(Func<T> probe) where T : class
        {
            for (int i = 0; i < 120; i++)
            {
                T result = probe();
                if (result != null)
                {
                    return result;
                }
                Thread.Sleep(500);
            }
            return null;
        }

        /// <summary>The statuses of a message's recipients, in their order.</summary>
        public static int[] StatusesOf(int messageId)
        {
            return MainSystem.Context.Databases.System.ExecuteDataTable(
                "SELECT StatusId FROM MessageRecipients WHERE MessageId=@MessageId ORDER BY OrderId",
                CommandType.Text, new SqlParameter("@MessageId", messageId)).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["StatusId"])).ToArray();
        }

        /// <summary>The statuses once each of them is done, or as they stand after a minute.</summary>
        public static int[] ForStatuses(int messageId, Func<int, bool> done)
        {
            return For(() =>
            {
                int[] statuses = StatusesOf(messageId);
                return statuses.All(done) ? statuses : null;
            }) ?? StatusesOf(messageId);
        }
    }
}
