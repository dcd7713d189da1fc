using System;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// One streamed exchange handed to the receiver: read Request.Payload as it arrives, write the
    /// answer to Reply.Payload. The reply is ended when the receiver's callback returns; the
    /// session then disposes both.
    /// </summary>
    public sealed class StreamedMessage : IDisposable
    {
        internal StreamedMessage(StreamedRequestMessage request, StreamedReplyMessage reply)
        {
            Request = request;
            Reply = reply;
        }

        public StreamedRequestMessage Request { get; }

        public StreamedReplyMessage Reply { get; }

        public void Dispose()
        {
            Request.Dispose();
            Reply.Dispose();
        }
    }
}
