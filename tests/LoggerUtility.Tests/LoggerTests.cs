/*
 * Tests Logger by capturing its log4net output in one static MemoryAppender attached to the
 * repository of Logger's assembly, then checking the newest event's level, message and properties.
 * Tests fake web requests by setting HttpContext.Current and clear it afterwards.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Web.Services;
using Xunit;
namespace LoggerUtility.Tests
{
    public class LoggerTests
    {
        static MemoryAppender appender = new MemoryAppender();
        /// <summary>
        /// Calling a Logger member first runs any static initialization Logger has before the
        /// appender is attached.
        /// </summary>
        static LoggerTests()
        {
            Logger.GetClientIP();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Logger).Assembly), appender);
        }
        /// <summary>
        /// xUnit runs tests in one class one at a time, so the newest event comes from the current
        /// test; Last throws if nothing was logged.
        /// </summary>
        static LoggingEvent LastEvent()
        {
            return appender.GetEvents().Last();
        }
        [Fact]
        public void InfoLogsMessageWithServerIp()
        {
            Logger.Info("started");
            Assert.Equal(Level.Info, LastEvent().Level);
            Assert.Equal("started", LastEvent().RenderedMessage);
            Assert.NotEmpty((string)LastEvent().LookupProperty("ServerIp"));
        }
        [Fact]
        public void ErrorLogsGivenNameAndEmptyClientOutsideRequest()
        {
            Logger.Error("Orders.Get", "failed");
            Assert.Equal(Level.Error, LastEvent().Level);
            Assert.Equal("Orders.Get", LastEvent().LookupProperty("MethodName"));
            Assert.Equal("", LastEvent().LookupProperty("ClientIp"));
        }
        /// <summary>
        /// The helper frame lacks WebMethod, so the expected name skips it and resolves to this
        /// attributed test.
        /// </summary>
        [Fact, WebMethod]
        public void ErrorWithoutNameNamesWebMethod()
        {
            LogErrorWithoutName();
            Assert.Equal("LoggerUtility.Tests.LoggerTests.ErrorWithoutNameNamesWebMethod", LastEvent().LookupProperty("MethodName"));
        }
        static void LogErrorWithoutName()
        {
            Logger.Error("", "failed");
        }
        /// <summary>
        /// With no WebMethod frame on the stack, the expected name is the direct caller.
        /// </summary>
        [Fact]
        public void ErrorWithoutNameNamesCaller()
        {
            Logger.Error("", "failed");
            Assert.Equal("LoggerUtility.Tests.LoggerTests.ErrorWithoutNameNamesCaller", LastEvent().LookupProperty("MethodName"));
        }
        /// <summary>
        /// Adds an X-Forwarded-For header on top of the base request's remote address.
        /// </summary>
        class ForwardedRequest : SimpleWorkerRequest
        {
            public ForwardedRequest() : base("/", "/", "", "", TextWriter.Null) { }
            public override string[][] GetUnknownRequestHeaders()
            {
                return new[] { new[] { "X-Forwarded-For", "203.0.113.7" } };
            }
        }
        [Fact]
        public void GetClientIPPrefersForwardedForOverRemoteAddr()
        {
            try
            {
                HttpContext.Current = new HttpContext(new ForwardedRequest());
                Assert.Equal("203.0.113.7", Logger.GetClientIP());
                HttpContext.Current = new HttpContext(new SimpleWorkerRequest("/", "/", "", "", TextWriter.Null));
                Assert.Equal("127.0.0.1", Logger.GetClientIP());
            }
            finally
            {
                // Clearing the context keeps later tests outside a request, where ClientIp is
                // expected to be empty.
                HttpContext.Current = null;
            }
        }
    }
}
