using System;
using System.Threading;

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
    }
}
