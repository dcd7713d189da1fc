/*
 * Tests for ServiceLog, LogEntry and Scrubber. A ServiceLog writes to a unique temp file, and the
 * test checks the exact field order of a normal line and that a line carrying a secret is replaced
 * by a scrub notice. LogConfiguration sets only the file name and size limits and leaves every
 * keyword list null. Other tests cover Safe entries built from run-time strings and the static
 * Scrubber.ScrubSecrets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.IdentityManagement.Context;
using Obrotro.IdentityManagement.Logging;
using Xunit;

namespace Identity.Tests
{
    public sealed class LogConfiguration : IServiceLogConfiguration
    {
        public string LogFileName { get; set; }
        /// <summary>
        /// 1 MiB per file and at most two files.
        /// </summary>
        public long LogFileSizeLimit { get; set; } = 1024 * 1024;
        public int LogFileCountLimit { get; set; } = 2;
        public IEnumerable<string> KeywordsToScrubMessage => null;
        public IEnumerable<string> FalsePositiveKeywordsNotToScrubMessage => null;
        public IEnumerable<string> PropertiesToPreserveWhenScrubbing => null;
    }

    public class LoggingTests
    {
        [Fact]
        public void ServiceLog_WritesEntryLinesThroughTheFileWriter_AndScrubsSecrets()
        {
            // The Guid makes the file name unique, and the file is deleted once its lines are
            // read.
            var file = Path.Combine(Path.GetTempPath(), "im-log-" + Guid.NewGuid().ToString("N") + ".log");
            var context = new ObrotroRequestContext(localRegion: "West US") { ClientId = "c1" };

            // The using ends before File.ReadAllLines, so the file is read only after the log is
            // disposed.
            using (var log = new ServiceLog(new LogConfiguration { LogFileName = file }, new ObrotroServiceContext("Identity", "n1")))
            {
                // The layered log adds Layer=Api to each entry, and it appears after ClientId in
                // the first line.
                var layered = log.AddProperties(LogEntryProperty.Create(new SafeLog("Layer"), new SafeLog("Api")));
                // The exact pattern fixes the field order, normalises the region to westus, and
                // names the calling test method as Method.
                layered.Write(LogEntry.Safe(context, "Started").Unsafe("User", "bob"));
                layered.Write(LogEntry.Unsafe(LogEntryType.Error, context, "failed").Unsafe("ClientSecret", "s3cr3t"));
            }

            var lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal(2, lines.Length);
            Assert.Matches(
                "^EventTime=\\S+Z EventType=Information ServiceName=Identity NodeName=n1 TransactionId=" + context.TransactionId +
                " SessionId=" + context.SessionId + " RegionSessionId=westus:" + context.SessionId +
                " ClientId=c1 Layer=Api User=bob Method=LoggingTests\\.ServiceLog_WritesEntryLinesThroughTheFileWriter_AndScrubsSecrets Message=Started$",
                lines[0]);
            Assert.DoesNotContain("s3cr3t", lines[1]);
            Assert.Contains("EventType=Error ServiceName=Identity TransactionId=" + context.TransactionId, lines[1]);
            Assert.EndsWith("PropertyName=ClientSecret Message=Original message was scrubbed because it could contain sensitive data.", lines[1]);
        }

        [Fact]
        public void Safe_MessageBuiltAtRunTime_IsReplacedByPlaceholder()
        {
            // Concatenation makes a run-time string, which Safe replaces with the placeholder
            // while Unsafe keeps it.
            var built = "user " + Guid.NewGuid();

            Assert.Equal("<Removed unsafe log string>", LogEntry.Safe(message: built).Message);
            Assert.Equal(built, LogEntry.Unsafe(message: built).Message);
        }

        [Fact]
        public void ScrubSecrets_ReplacesOnlyLinesWithSecrets_AndKeepsFalsePositives()
        {
            // The instance is thrown away; ScrubSecrets is static, so the constructor is called
            // only for its effects.
            new Scrubber(new LogConfiguration());

            // The first line's consistency token holds "a=1" and is kept. The second line has a
            // password-named header with spaces around '=' and is replaced.
            var result = Scrubber.ScrubSecrets("TransactionId=7 Note=x ObrotroConsistencyToken=a=1\r\nEventType=Error Caller=me X-Client-Password = abc");

            // The lines come back joined with Environment.NewLine, even though the input used
            // \r\n.
            var lines = result.Split(Environment.NewLine);
            Assert.Equal("TransactionId=7 Note=x ObrotroConsistencyToken=a=1", lines[0]);
            Assert.StartsWith("EventType=Error ScrubPattern=", lines[1]);
            Assert.Contains("PropertyName=X-Client-Password Message=Original message was scrubbed", lines[1]);
            Assert.DoesNotContain("abc", lines[1]);
        }
    }
}
