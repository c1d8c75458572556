using System;
using System.IO;
using Xunit;

namespace SMSCenter.Tests
{
    /// <summary>
    /// Starts the program once on a copy of the repository's system folder, against the MariaDB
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
            SystemFolder = Path.Combine(Path.GetTempPath(), "smscenter-tests-" + Guid.NewGuid().ToString("N"));
            copy(Path.Combine(repo, "system"), SystemFolder);
            MainSystem.Context.Start(SystemFolder);
        }

        public void Dispose()
        {
            if (MainSystem.Context.IsStarted)
            {
                MainSystem.Context.Stop();
            }
        }

        private static void copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(from))
            {
                copy(folder, Path.Combine(to, Path.GetFileName(folder)));
            }
        }
    }

    [CollectionDefinition("system")]
    public class SystemCollection : ICollectionFixture<SystemFixture>
    {
    }
}
