/*
 * Holds an outgoing streamed reply: a header map that starts empty and a ReplyStream payload drawn
 * from the shared memory pool, released on Dispose.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.Protocol.Streams;
using Microsoft.IO;
using System;
using Obrotro.CloudServices.SignalBus.Client.Streams;

namespace Obrotro.CloudServices.SignalBus.Client
{
    public sealed class StreamedReplyMessage : IDisposable
    {
        internal StreamedReplyMessage()
        {
            // The payload buffers come from the shared pool, so callers must dispose the message
            // to return them.
            Payload = new ReplyStream(SharedMemoryPool.GetBufferPool());
            Headers = new Dictionary<string, string>(0);
        }

        public IDictionary<string, string> Headers { get; }

        public ReplyStream Payload { get; }

        public void Dispose()
        {
            Payload?.Dispose();
        }
    }
}
