/*
 * Checks that the TRACE call, which ILog lacks and the imported cOne logging namespace provides,
 * logs at log4net's Trace level with the given message. It uses a private repository whose events
 * land in a MemoryAppender.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using NUnit.Framework;
using Pelvavik.AppServer.cOne.Logging;

namespace Pelvavik.AppServer.cOne.Tests
{
    [TestFixture]
    public class CustomLoggingTest
    {
        [Test]
        public void TraceLogsAtTheTraceLevel()
        {
            // The root level is raised to All because log4net's root defaults to Debug, which
            // would drop Trace events.
            ILoggerRepository repository = LogManager.CreateRepository("CustomLoggingTest");
            ((Hierarchy)repository).Root.Level = Level.All;
            MemoryAppender appender = new MemoryAppender();
            BasicConfigurator.Configure(repository, appender);

            LogManager.GetLogger("CustomLoggingTest", "trace").TRACE(typeof(CustomLoggingTest), "traced");

            LoggingEvent logged = appender.GetEvents()[0];
            Assert.AreEqual(Level.Trace, logged.Level);
            Assert.AreEqual("traced", logged.RenderedMessage);
        }
    }
}
