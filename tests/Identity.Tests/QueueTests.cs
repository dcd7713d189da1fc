/*
 * Runs QueueManager against the shared Azurite fixture, with a fresh queue name for each test. The
 * first test adds lines to a storage queue, runs the upload loop until it posts them once to each
 * of two LocalHttpEndpoint receivers with secrets scrubbed, and checks that the queue is emptied.
 * The second test adds to a queue that was never created and checks the success, failure and retry
 * counts.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Obrotro.IdentityManagement.Logging;
using Obrotro.IdentityManagement.Logging.QueueManagement;
using Xunit;

namespace Identity.Tests
{
    [Collection("Azurite")]
    public class QueueTests
    {
        /// <summary>
        /// "im-logs-" plus 12 hex characters makes a 20-character name of lowercase letters, digits
        /// and hyphens, which fits storage queue naming.
        /// </summary>
        private static string NewQueueName() => "im-logs-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        [Fact]
        public async Task QueueManager_UploadsQueuedLines_ToSumoLogicAndSplunk()
        {
            // Created for its effects, as in LoggingTests, so that scrubbing during upload has a
            // configuration.
            new Scrubber(new LogConfiguration());
            var queueName = NewQueueName();
            var cloudQueue = CloudStorageAccount.Parse(AzuriteQueue.ConnectionString).CreateCloudQueueClient().GetQueueReference(queueName);
            // The queue is created before the manager adds to it; the second test leaves this out
            // on purpose.
            await cloudQueue.CreateIfNotExistsAsync();

            using (var sumo = new LocalHttpEndpoint(r => (200, "")))
            using (var splunk = new LocalHttpEndpoint(r => (200, "")))
            using (var manager = new QueueManager(AzuriteQueue.ConnectionString, queueName, sumo.Url + "receiver/v1/http/abc", splunk.Url + "services/collector/raw", "tok"))
            {
                // SuccessCount follows the first argument: 2 here for two lines, and in the second
                // test 3 failures for a single line given 3.
                await manager.AddContentAsync(2, "EventType=Information Message=one\nEventType=Error ApiKey=k1");
                Assert.Equal(2, manager.SuccessCount);

                using (var cts = new CancellationTokenSource())
                {
                    var upload = manager.UploadAsync(cts.Token);
                    var watch = Stopwatch.StartNew();
                    // Waits for a third success, meaning the 2 lines added plus 1 from the upload,
                    // or for 30 seconds; the loop is then cancelled and awaited, and the await
                    // must not throw.
                    while (manager.SuccessCount < 3 && watch.Elapsed < TimeSpan.FromSeconds(30))
                    {
                        await Task.Delay(100);
                    }

                    cts.Cancel();
                    await upload;
                }

                Assert.Equal(3, manager.SuccessCount);
                Assert.Equal(0, manager.FailureCount);
                // Exactly one post per receiver means both lines went in one body.
                var sumoPost = Assert.Single(sumo.Requests);
                var splunkPost = Assert.Single(splunk.Requests);
                Assert.Equal("POST", sumoPost.Method);
                Assert.Equal("/receiver/v1/http/abc", sumoPost.PathAndQuery);
                Assert.Equal("Splunk tok", splunkPost.Headers["Authorization"]);
                // Only the Splunk post carries an Authorization header, "Splunk tok", built from
                // the token argument.
                Assert.Null(sumoPost.Headers["Authorization"]);
                foreach (var post in new[] { sumoPost, splunkPost })
                {
                    var lines = post.Body.Split(Environment.NewLine);
                    Assert.Equal("EventType=Information Message=one", lines[0]);
                    // The line with ApiKey=k1 is replaced by a scrub line before it is sent.
                    Assert.StartsWith("EventType=Error ScrubPattern=", lines[1]);
                    Assert.DoesNotContain("k1", lines[1]);
                }
            }

            // Fetched again after the manager is disposed; a count of 0 shows that uploaded
            // messages were removed from the queue.
            await cloudQueue.FetchAttributesAsync();
            Assert.Equal(0, cloudQueue.ApproximateMessageCount);
        }

        [Fact]
        public async Task QueueManager_AddToMissingQueue_CountsRetriesAndFailureByLines()
        {
            // The queue is never created, and the receiver URLs and token are null because nothing
            // is uploaded.
            using (var manager = new QueueManager(AzuriteQueue.ConnectionString, NewQueueName(), null, null, null))
            {
                await manager.AddContentAsync(3, "EventType=Information Message=lost");

                Assert.Equal(0, manager.SuccessCount);
                Assert.Equal(3, manager.FailureCount);
                // A single add with count 3 is expected to record 15 retries.
                Assert.Equal(15, manager.RetryCount);
            }
        }
    }
}
