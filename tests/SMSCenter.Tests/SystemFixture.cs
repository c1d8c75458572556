using System;
using System.IO;
using Xunit;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Starts the program once on the repository's system folder, against the MariaDB
    /// that db/start.sh brought up, and stops it after the last test.
    /// </summary>
    public sealed class SystemFixture : IDisposable
    {
        public string SystemFolder { get; }

        public SystemFixture()
        {
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "system", "config")))
            {
                repo = Path.GetDirectoryName(repo);
            }
            SystemFolder = Path.Combine(repo, "system");
            MainSystem.Context.Start(SystemFolder);
        }

        public void Dispose()
        {
            if (MainSystem.Context.IsStarted)
            {
                MainSystem.Context.Stop();
            }
        }
    }

    [CollectionDefinition("system")]
    public class SystemCollection : ICollectionFixture<SystemFixture>
    {
    }
}
