/*
 * Tests the service runtime's logging helpers. One group covers the local log file: its role
 * context, "=" signs escaped inside messages, and scrubbed secrets. Other tests cover JSON error
 * responses, removing secrets from logged JSON, comparing model properties, and safe text for
 * lists. Local logging is switched on through static LoggingConfiguration, so the file-writing
 * tests share one folder and one ServiceRuntime.log.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.ServiceRuntime;
using Obrotro.CloudServices.ServiceRuntime.Logging;
using Obrotro.CloudServices.ServiceRuntime.Strings;
using Xunit;

namespace ServiceRuntime.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void The_service_logger_writes_role_context_to_the_local_log_and_scrubs_secrets()
        {
            var folder = Path.Combine(TestEnvironment.Folder, "logs");
            // These settings are static and stay switched on for every later test in the process.
            LoggingConfiguration.IsLocalLoggingEnabled = true;
            LoggingConfiguration.LocalLoggingDirectory = folder;
            var logger = new ServiceLogger(new ServiceLoggerContext { TransactionId = "tx-1" });

            logger.Write("customer created: a=b", LoggingLevel.Warn);
            // Written at the default level; the password in it must not reach the file.
            logger.Write("login with password=hunter2");

            var lines = ReadLines(Path.Combine(folder, "ServiceRuntime.log"));
            var created = lines.Single(l => l.Contains("customer created"));
            Assert.Contains("Level=WARN", created);
            Assert.Contains("LoggingType=Diagnostic DeploymentId=deployment-1 RoleId=WebRole_IN_0 ServiceName=WebRole TransactionId=tx-1", created);
            // The "=" in the message is written as \= so that it cannot be read as a key=value
            // separator on the line.
            Assert.Contains(@"Message=customer created: a\=b", created);
            // Taken by position because the scrubbed line no longer holds any of the original text
            // to search for.
            var scrubbed = lines.Last();
            Assert.DoesNotContain("hunter2", scrubbed);
            Assert.Contains("TransactionId=tx-1", scrubbed);
            Assert.Contains("Message=Original message was scrubbed", scrubbed);
        }

        [Fact]
        public async Task An_error_response_carries_the_type_and_its_standard_message()
        {
            using var response = ServiceError.HttpErrorMessage(HttpStatusCode.TooManyRequests, ServiceError.TooManyRequests);

            Assert.Equal(HttpStatusCode.TooManyRequests, response.StatusCode);
            // The body nests Type and Message under Error; Message is the standard text for
            // TooManyRequests.
            Assert.Equal("{\"Error\":{\"Type\":\"TooManyRequests\",\"Message\":\"Too many requests have been received from this client. Please try again later.\"}}",
                await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public void Format_arguments_holding_an_equals_sign_are_escaped_like_the_message()
        {
            var folder = Path.Combine(TestEnvironment.Folder, "logs");
            LoggingConfiguration.IsLocalLoggingEnabled = true;
            LoggingConfiguration.LocalLoggingDirectory = folder;

            // Both logger types format with an argument holding "=", so the escaping has to apply
            // to the formatted message and not only to the template.
            new ServiceLogger(new ServiceLoggerContext()).WriteFormat(LoggingLevel.Info, LoggingType.Diagnostic, "service filter {0} applied", "geo=us");
            new ApiRequestLogger(new ApiRequestLoggerContext()).WriteFormat(LoggingLevel.Info, LoggingType.Diagnostic, "request filter {0} applied", "geo=eu");

            var lines = ReadLines(Path.Combine(folder, "ServiceRuntime.log"));
            // EndsWith works because Message is the last field on a line.
            Assert.Contains(lines, l => l.EndsWith(@"Message=service filter geo\=us applied"));
            Assert.Contains(lines, l => l.EndsWith(@"Message=request filter geo\=eu applied"));
        }

        [Fact]
        public void Secrets_inside_nested_arrays_are_removed_from_logged_json()
        {
            // The password sits in an object inside two nested arrays; the entry is dropped with
            // its key, and the rest keeps its shape.
            var json = ScrubberHelper.SanitizeJson("{\"batches\":[[{\"user\":\"ann\",\"password\":\"hunter2\"}]]}");

            Assert.Equal("{\"batches\":[[{\"user\":\"ann\"}]]}", json);
        }

        [Fact]
        public void Secrets_are_removed_from_logged_json_whose_top_level_is_an_array_or_that_does_not_parse()
        {
            Assert.Equal("[{\"user\":\"ann\"}]", ScrubberHelper.SanitizeJson("[{\"user\":\"ann\",\"password\":\"hunter2\"}]"));
            // The input lacks its closing brace and does not parse; even so, the password must not
            // appear in the result.
            Assert.DoesNotContain("hunter2", ScrubberHelper.SanitizeJson("{\"user\":\"ann\",\"password\":\"hunter2\""));
        }

        [Fact]
        public void Models_differing_in_a_nullable_number_are_reported_different()
        {
            var first = new Quota { Name = "mail", Limit = 5 };
            var second = new Quota { Name = "mail", Limit = 7 };

            // Name is equal on both, so Limit, an int? holding 5 against 7, is the property
            // reported and the only difference found.
            Assert.False(ObjectExtensions.ComparePublicProperties(first, second, out var differentProperty));
            Assert.Equal("Limit", differentProperty);
            Assert.Equal(new[] { "Limit" }, ObjectExtensions.FindDifferences(first, second));
        }

        [Fact]
        public void A_list_is_logged_as_safe_text()
        {
            // A list is rendered by its Capacity and Count, not its items: two adds leave Count 2
            // and grow Capacity from 0 to 4.
            Assert.Equal("Capacity: 4, Count: 2", new List<string> { "a", "b" }.AsSafeString());
        }

        public class Quota
        {
            public string Name { get; set; }

            public int? Limit { get; set; }
        }

        private static string[] ReadLines(string path)
        {
            // FileShare.ReadWrite lets the test read the file while the logger may still hold it
            // open for writing.
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var reader = new StreamReader(stream);
            // Splits on '\n' and drops empty pieces, so a trailing newline does not produce an
            // empty last line.
            return reader.ReadToEnd().Split('\n').Where(l => l.Length > 0).ToArray();
        }
    }
}
