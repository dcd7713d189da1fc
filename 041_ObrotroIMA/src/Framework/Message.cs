/*
 * Pairs a transport MessageImpl with the port it is sent from, so callers build, send and read IMA
 * messages without passing the port on every call. MessageFactory asks its TransportFactory for a
 * new MessageImpl and pairs it with its own port, and replies and sent-message results keep that
 * same source port. The payload is reached through a cached writer over the live payload stream
 * and a cached reader over a copy, so the reader should be taken only after writing is done.
 */
using System;
using System.IO;
using Obrotro.IMA.Framework;

namespace Obrotro.IMA
{
    /// <summary>
    /// An IMA message as the marshalling code sees it: a transport message plus the port that
    /// sends it, with a writer for building the payload and a reader for taking it apart.
    /// </summary>
    public sealed class Message : IDisposable
    {
        private readonly MessageImpl impl;
        private readonly ushort sourcePortId;
        /// <summary>
        /// Each is created on first access and then reused, so successive calls share one instance
        /// and its stream position.
        /// </summary>
        private MessageWriter writer;
        private MessageReader reader;

        public Message(MessageImpl impl, ushort sourcePortId)
        {
            // Every member forwards to impl, so a null one is refused here rather than failing
            // later.
            if (impl == null)
                throw new ArgumentNullException("impl");
            this.impl = impl;
            this.sourcePortId = sourcePortId;
        }

        public MessageImpl Impl
        {
            get { return this.impl; }
        }

        public MessageCode MessageCode
        {
            get { return this.impl.MessageCode; }
        }

        public ushort Version
        {
            get { return this.impl.Version; }
        }

        public ushort SourcePortId
        {
            get { return this.sourcePortId; }
        }

        /// <summary>
        /// Appends to the payload.
        /// </summary>
        public MessageWriter Writer
        {
            get
            {
                if (this.writer == null)
                    this.writer = new MessageWriter(this.impl.Payload);
                return this.writer;
            }
        }

        /// <summary>
        /// Reads the payload from its start; created on first use over the payload at that time.
        /// </summary>
        public MessageReader Reader
        {
            get
            {
                // GetBuffer returns a copy and the stream is read-only, so bytes written after
                // this first access are never seen by this reader.
                if (this.reader == null)
                    this.reader = new MessageReader(new MemoryStream(this.impl.GetBuffer(), false));
                return this.reader;
            }
        }

        public Message CreateReply(ushort version)
        {
            // The reply keeps the request's source port, so it goes out from the port the request
            // came from.
            return new Message(this.impl.CreateReply(version), this.sourcePortId);
        }

        public Message Send(HostId destHost, ushort destPortId)
        {
            return Wrap(this.impl.Send(this.sourcePortId, destHost, destPortId));
        }

        public Message Send(HostId destHost, ushort destPortId, ThreadPoolType threadPool)
        {
            return Wrap(this.impl.Send(this.sourcePortId, destHost, destPortId, threadPool));
        }

        public Message Send(ServiceId serviceId)
        {
            return Wrap(this.impl.Send(this.sourcePortId, serviceId));
        }

        public void SendNoReply(HostId destHost, ushort destPortId)
        {
            this.impl.SendNoReply(this.sourcePortId, destHost, destPortId);
        }

        public void SendNoReply(ServiceId serviceId)
        {
            this.impl.SendNoReply(this.sourcePortId, serviceId);
        }

        public void SendReply()
        {
            this.impl.SendReply();
        }

        public void Dispose()
        {
            // Only impl is disposed; the cached writer and reader are left as they are.
            this.impl.Dispose();
        }

        private Message Wrap(MessageImpl reply)
        {
            // A null from the transport stays null instead of being wrapped.
            return reply == null ? null : new Message(reply, this.sourcePortId);
        }
    }
}

namespace Obrotro.IMA.Framework
{
    /// <summary>
    /// Creates messages on one transport, sent from one port.
    /// </summary>
    public class MessageFactory : IMessageFactory
    {
        private readonly TransportFactory factory;
        private readonly ushort portId;

        public MessageFactory(TransportFactory factory, ushort portId)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            this.factory = factory;
            this.portId = portId;
        }

        public Message CreateMessage(MessageCode messageCode, ushort version)
        {
            // Every message made here is sent from this factory's portId.
            return new Message(this.factory.CreateMessageImpl(messageCode, version), this.portId);
        }
    }
}
