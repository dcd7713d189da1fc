using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Obrotro.CloudServices.Logging;
using Obrotro.CloudServices.ServiceRuntime;
using Obrotro.CloudServices.ServiceRuntime.Logging;
using Xunit;

namespace ServiceRuntime.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void The_service_logger_writes_role_context_to_the_local_log_and_scrubs_secrets()
        {
            var folder = Path.Combine(TestEnvironment.Folder, "logs");
            LoggingConfiguration.IsLocalLoggingEnabled = true;
            LoggingConfiguration.LocalLoggingDirectory = folder;
            var logger = new ServiceLogger(new ServiceLoggerContext { TransactionId = "tx-1" });

            logger.Write("customer created: a=b", LoggingLevel.Warn);
            logger.Write("login with password=hunter2");

            var lines = ReadLines(Path.Combine(folder, "ServiceRuntime.log"));
            var created = lines.Single(l => l.Contains("customer created"));
            Assert.Contains("Level=WARN", created);
            Assert.Contains("LoggingType=Diagnostic DeploymentId=deployment-1 RoleId=WebRole_IN_0 ServiceName=WebRole TransactionId=tx-1", created);
            Assert.Contains(@"Message=customer created: a\=b", created);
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
            Assert.Equal("{\"Error\":{\"Type\":\"TooManyRequests\",\"Message\":\"Too many requests have been received from this client. Please try again later.\"}}",
                await response.Content.ReadAsStringAsync());
        }

        private static string[] ReadLines(string path)
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd().Split('\n').Where(l => l.Length > 0).ToArray();
        }
    }
}
