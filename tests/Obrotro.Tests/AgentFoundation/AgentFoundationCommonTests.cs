/*
 * Tests WcfRetry.Do with a synchronous and an asynchronous call, and StreamSplitter reading a file
 * split on a multi-character separator. The retry checks count calls to show one first try plus
 * the given retries, with zero delay. The splitter checks cover a part longer than a small read
 * and a separator whose first character also comes just before it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.AgentFoundation.Common.Utilities;
using Xunit;

namespace Obrotro.Tests.AgentFoundation
{
    public class AgentFoundationCommonTests
    {
        [Fact]
        public async Task WcfRetryRepeatsAFailingCallThenRethrows()
        {
            int calls = 0;
            // The first call makes calls 1, which is below 2, so it throws; the retry makes it 2
            // and returns 2. A zero base delay keeps the test from waiting.
            Assert.Equal(2, WcfRetry.Do(() => ++calls < 2 ? throw new TimeoutException() : calls, retries: 2, baseDelayInSecs: 0));
            calls = 0;
            await Assert.ThrowsAsync<TimeoutException>(() => WcfRetry.Do(async () => { calls++; await Task.Yield(); throw new TimeoutException(); }, retries: 2, baseDelayInSecs: 0));
            // Two retries after the first try make three calls before the last TimeoutException is
            // rethrown.
            Assert.Equal(3, calls);
        }

        [Fact]
        public async Task StreamSplitterSplitsOnTheSeparatorAcrossBlocks()
        {
            var path = Path.GetTempFileName();
            // A 1500-character middle part is meant to span more than one read, so the separator
            // search must carry state across reads.
            var longPart = new string('x', 1500);
            File.WriteAllText(path, "first--" + longPart + "--a-");
            using (var splitter = new StreamSplitter(path, "--"))
            {
                Assert.Equal("first", await splitter.ReadNextAsync());
                Assert.Equal(longPart, splitter.ReadNext());
                // The trailing "a-" has no full separator after it, so its lone dash stays in the
                // last part.
                Assert.Equal("a-", splitter.ReadNext());
                Assert.Null(splitter.ReadNext());
            }
            File.Delete(path);
        }

        [Fact]
        public void StreamSplitterSplitsWhenTheSeparatorFollowsItsOwnFirstCharacter()
        {
            var path = Path.GetTempFileName();
            // The first '<' begins a false match of "<end>"; the second '<' starts the real one,
            // so the first part is "one<".
            File.WriteAllText(path, "one<<end>two");
            using (var splitter = new StreamSplitter(path, "<end>"))
            {
                Assert.Equal("one<", splitter.ReadNext());
                Assert.Equal("two", splitter.ReadNext());
                Assert.Null(splitter.ReadNext());
            }
            File.Delete(path);
        }
    }
}
