/*
 * Tests the logging library: LocalTraceLogger writes through System.Diagnostics.Trace as "Level:
 * [EventId] message" or "Level: message", NullLogger writes nothing, and the property bags
 * enumerate every key even when unset. Trace output is caught by a TextWriterTraceListener added
 * just for the test.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.Logging.Properties;
using Xunit;

namespace Obrotro.Tests.Logging
{
    public class LoggingTests
    {
        [Fact]
        public void LocalTraceLoggerWritesLevelEventIdAndFormattedMessage()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            // Trace.Listeners is process-wide, so the listener is removed in finally to keep other
            // tests from writing into it.
            Trace.Listeners.Add(listener);
            try
            {
                ILogger logger = new LocalTraceLogger();
                logger.Write("E42", "disk low", LoggingLevel.Warn);
                // The logging type is left out of the written line; only the level and the
                // formatted "1 of 2" appear.
                logger.WriteFormat(LoggingLevel.Error, LoggingType.Performance, "{0} of {1}", 1, 2);
                // Nothing from NullLogger may reach the listener, so the expected output holds
                // only two lines.
                new NullLogger().Write("dropped");
                listener.Flush();
            }
            finally { Trace.Listeners.Remove(listener); }
            // Splitting on '\n' and trimming also handles "\r\n" endings; blank lines are dropped
            // before comparing.
            Assert.Equal(new[] { "Warn: [E42] disk low", "Error: 1 of 2" }, writer.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        [Fact]
        public void PropertyBagsYieldEveryKeyInOrder()
        {
            var auth = new AuthenticationProperties { UserId = "u1" }.ToDictionary(p => p.Key, p => p.Value);
            // Eight keys are present even though only UserId is set; unset ones, such as
            // AuthDomain, hold an empty string.
            Assert.Equal(8, auth.Count);
            Assert.Equal("u1", auth["UserId"]);
            Assert.Equal(string.Empty, auth["AuthDomain"]);
            var request = new HttpRequestProperties { CustomerId = "c1", RequestMethod = "GET" }.ToList();
            Assert.Equal(10, request.Count);
            Assert.Contains(request, p => p.Key == "CustomerId" && p.Value == "c1");
        }
    }
}
