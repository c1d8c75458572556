/*
 * Stops the whole running program with a log4net MemoryAppender attached to the root logger. It
 * checks that every service reports Stopped and that the "MainSystem stopped" messages come in
 * reverse start order. It then starts the program again on the fixture's system folder, so later
 * tests in the collection find it running.
 */
using System.Linq;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using SMSCenter.SystemClasses.Services;
using Xunit;

namespace SMSCenter.Tests
{
    [Collection("system")]
    public class StartTests
    {
        /// <summary>
        /// Kept only for the system folder handed back to Start.
        /// </summary>
        private readonly SystemFixture system;

        public StartTests(SystemFixture system)
        {
            this.system = system;
        }

        [Fact]
        public void StopStopsTheServicesInReverseOrderAndStartBringsThemBack()
        {
            Service[] services = { MainSystem.Context.Authorize, MainSystem.Context.Gateway, MainSystem.Context.DbJobCommander, MainSystem.Context.ScheduleManager };
            Assert.All(services, s => Assert.Equal(ServiceStatus.Running, s.Status));
            MemoryAppender log = new MemoryAppender();
            ((Hierarchy)log4net.LogManager.GetRepository()).Root.AddAppender(log);
            // The appender is removed in finally, so a throwing Stop does not leave it collecting
            // every later log event.
            try
            {
                MainSystem.Context.Stop();
            }
            finally
            {
                ((Hierarchy)log4net.LogManager.GetRepository()).Root.RemoveAppender(log);
            }
            Assert.All(services, s => Assert.Equal(ServiceStatus.Stopped, s.Status));
            string[] stopped = log.GetEvents().Select(e => e.RenderedMessage).Where(m => m.StartsWith("MainSystem stopped ")).ToArray();
            // Five messages although four services are checked: the bulk mail provider also logs
            // its stop.
            Assert.Equal(new[] { "MainSystem stopped ScheduleManager", "MainSystem stopped DBJobCommander", "MainSystem stopped BulkMailGatewayProvider", "MainSystem stopped GatewayProvider", "MainSystem stopped AuthorizeManager" }, stopped);

            // Start takes the same folder the fixture started from.
            MainSystem.Context.Start(system.SystemFolder);
            Assert.Equal(ServiceStatus.Running, MainSystem.Context.Authorize.Status);
            Assert.Equal(ServiceStatus.Running, MainSystem.Context.Gateway.Status);
            Assert.Equal(ServiceStatus.Running, MainSystem.Context.DbJobCommander.Status);
            Assert.Equal(ServiceStatus.Running, MainSystem.Context.ScheduleManager.Status);
        }
    }
}
