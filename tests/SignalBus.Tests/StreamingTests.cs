/*
 * Tests SignalBusStreamingConnection, which joins messages carrying an X-CC-Stream header into one
 * readable request stream for its handler and sends what the handler writes back as a stream of
 * messages. The client side is a plain SignalBusConnection. SendChunk sends each chunk with a
 * hand-written sequence header, and OpenClient gathers the reply chunks by sequence until the last
 * one. One test sends chunks out of order and expects the echoed, reordered text back with an
 * end-of-stream mark. The other sends a reset and expects the handler's read to abort and the
 * reply to end with a reset mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Client;
using Obrotro.CloudServices.SignalBus.Client.Models;
using Obrotro.CloudServices.SignalBus.Client.Streams;
using Xunit;
using static SignalBus.Tests.TestSupport;

namespace SignalBus.Tests
{
    public class StreamingTests
    {
        /// <summary>
        /// The header value is a sequence number starting at 0. On the last chunk it is followed by
        /// ";eos" (end of stream) or ";rst" (reset), as the chunks below show.
        /// </summary>
        private const string StreamHeader = "X-CC-Stream";

        [Fact]
        public async Task OutOfOrderStreamIsReassembledAndTheReplyStreamsBack()
        {
            await using var standIn = await StartAnonymousStandIn();
            var uri = SocketUri(standIn);
            // The agent reads the whole request stream and writes "echo:" plus the text to the
            // reply stream, so "abcdef" in gives "echo:abcdef" out.
            using var agent = new SignalBusStreamingConnection(new StreamingConnectionParameters(uri, new Obrotro.CloudServices.SignalBus.Client.Auth.NoAuthentication("customer1"), "webrelay-agent/1"), async streamed =>
            {
                var text = await new StreamReader(streamed.Request.Payload).ReadToEndAsync();
                var reply = Encoding.UTF8.GetBytes("echo:" + text);
                await streamed.Reply.Payload.WriteAsync(reply, 0, reply.Length);
            });
            var (client, replies) = await OpenClient(uri);
            using (client)
            {
                await agent.OpenAsync(CancellationToken.None);
                await WaitUntil(() => standIn.Relay.CountConnections("webrelay-agent/1") == 1);

                // Chunks arrive as 0, 2, 1 and the ";eos" chunk is not the last one sent. The
                // handler must still read "abcdef", so the stream waits for sequence 1 before
                // passing on "ef".
                await SendChunk(client, "0", "ab");
                await SendChunk(client, "2;eos", "ef");
                await SendChunk(client, "1", "cd");

                var reply = await replies.Task.WaitAsync(WaitTime);
                Assert.EndsWith(";eos", reply.Last().Headers[StreamHeader]);
                // The ?? treats a reply message without payload as empty, so a chunk that only
                // carries a mark adds nothing to the text.
                Assert.Equal("echo:abcdef", string.Concat(reply.Select(m => Encoding.UTF8.GetString(m.Payload ?? Array.Empty<byte>()))));
            }
        }

        [Fact]
        public async Task ResetFromTheSenderAbortsTheReadAndTheReplyIsReset()
        {
            await using var standIn = await StartAnonymousStandIn();
            var uri = SocketUri(standIn);
            var aborted = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using var agent = new SignalBusStreamingConnection(new StreamingConnectionParameters(uri, new Obrotro.CloudServices.SignalBus.Client.Auth.NoAuthentication("customer1"), "webrelay-agent/1"), async streamed =>
            {
                try
                {
                    // The reset arrives before any end of stream, so the read fails with
                    // StreamAbortedException instead of returning text.
                    await new StreamReader(streamed.Request.Payload).ReadToEndAsync();
                }
                catch (StreamAbortedException)
                {
                    aborted.TrySetResult(true);
                    // Rethrowing lets the handler fail, and the test then expects the reply stream
                    // to end with ";rst".
                    throw;
                }
            });
            var (client, replies) = await OpenClient(uri);
            using (client)
            {
                await agent.OpenAsync(CancellationToken.None);
                await WaitUntil(() => standIn.Relay.CountConnections("webrelay-agent/1") == 1);

                await SendChunk(client, "0", "ab");
                // The reset chunk is sequence 1 and carries an empty payload.
                await SendChunk(client, "1;rst", string.Empty);

                Assert.True(await aborted.Task.WaitAsync(WaitTime));
                var reply = await replies.Task.WaitAsync(WaitTime);
                Assert.EndsWith(";rst", reply.Last().Headers[StreamHeader]);
            }
        }

        /// <summary>
        /// A plain connection that gathers the stream reply, in sequence order, until its last
        /// message (end of stream or reset).
        /// </summary>
        private static async Task<(SignalBusConnection, TaskCompletionSource<List<ProtocolMessage>>)> OpenClient(Uri uri)
        {
            // Holds received chunks by sequence number. A repeated sequence overwrites its entry
            // and does not raise the count.
            var parts = new Dictionary<int, ProtocolMessage>();
            var done = new TaskCompletionSource<List<ProtocolMessage>>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Stays -1 until a chunk with a ";" suffix arrives, and then holds that chunk's
            // sequence number.
            var last = -1;
            var client = new SignalBusConnection(Parameters(uri, "portal"), p =>
            {
                // Every message this client receives must carry the stream header, or the indexer
                // throws inside the handler.
                var header = p.Request.Headers[StreamHeader];
                var sequence = int.Parse(header.Split(';')[0]);
                // The lock keeps parts, last and the completion check consistent if callbacks run
                // at the same time.
                lock (parts)
                {
                    parts[sequence] = new ProtocolMessage { Headers = p.Request.Headers, Payload = p.Request.Payload };
                    // Any ";" suffix marks the last chunk, whether it is ";eos" or ";rst".
                    if (header.Contains(';'))
                    {
                        last = sequence;
                    }

                    // Completes only when every sequence 0..last is present. For example, with
                    // last = 2 it needs three entries, so a final chunk that arrives early waits
                    // for the missing ones.
                    if (last >= 0 && parts.Count == last + 1)
                    {
                        // Sorting by key puts the chunks back in sequence order, whatever order
                        // they arrived in.
                        done.TrySetResult(parts.OrderBy(x => x.Key).Select(x => x.Value).ToList());
                    }
                }

                return Task.FromResult<Message>(null);
            });
            await client.OpenAsync(CancellationToken.None);
            return (client, done);
        }

        private static Task SendChunk(SignalBusConnection client, string streamHeader, string text)
        {
            // Every chunk carries the same TransactionId, MessageId and namespace. Only the stream
            // header and payload differ between chunks.
            return client.SendAsync(new ProtocolMessage
            {
                TransactionId = "tx-s",
                MessageId = "stream-1",
                Namespace = "webrelay-agent/1",
                Headers = new Dictionary<string, string> { [StreamHeader] = streamHeader },
                Payload = Encoding.UTF8.GetBytes(text)
            });
        }
    }
}
