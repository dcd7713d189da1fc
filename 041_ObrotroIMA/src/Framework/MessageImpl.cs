using System;
using System.IO;

namespace Obrotro.IMA.Framework
{
    /// <summary>
    /// Transport side of a message: code, version, payload and the sends a transport implements.
    /// A reply is built from its request and carries the request's code in reply form.
    /// </summary>
    public abstract class MessageImpl : IDisposable
    {
        private MemoryStream payload = new MemoryStream();
        private readonly MessageCode messageCode;
        private readonly ushort version;
        private readonly MessageImpl replyFor;

        protected MessageImpl(MessageCode code, ushort version)
        {
            this.messageCode = code;
            this.version = version;
        }

        protected MessageImpl(MessageImpl requestMessage, ushort version)
        {
            if (requestMessage == null)
                throw new ArgumentNullException("requestMessage");
            this.replyFor = requestMessage;
            this.messageCode = requestMessage.MessageCode.AsReply();
            this.version = version;
        }

        ~MessageImpl()
        {
            Dispose(false);
        }

        public MessageCode MessageCode
        {
            get { return this.messageCode; }
        }

        public ushort Version
        {
            get { return this.version; }
        }

        /// <summary>
        /// The request this message replies to, or null for a request.
        /// </summary>
        public MessageImpl ReplyFor
        {
            get { return this.replyFor; }
        }

        internal Stream Payload
        {
            get { return this.payload; }
        }

        /// <summary>
        /// Replaces the payload with a copy of buffer.
        /// </summary>
        protected void SetBuffer(byte[] buffer)
        {
            this.payload = new MemoryStream();
            if (buffer != null)
                this.payload.Write(buffer, 0, buffer.Length);
            this.payload.Position = 0;
        }

        /// <summary>
        /// A copy of the payload written so far.
        /// </summary>
        public byte[] GetBuffer()
        {
            return this.payload.ToArray();
        }

        public abstract MessageImpl CreateReply(ushort version);

        public abstract MessageImpl Send(ushort sourcePortId, HostId destHost, ushort destPortId);

        public abstract MessageImpl Send(ushort sourcePortId, HostId destHost, ushort destPortId, ThreadPoolType tptype);

        public abstract MessageImpl Send(ushort sourcePortId, ServiceId serviceId);

        public abstract void SendNoReply(ushort sourcePortId, HostId destHost, ushort destPortId);

        public abstract void SendNoReply(ushort sourcePortId, ServiceId serviceId);

        public abstract void SendReply();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A message that only holds a payload, for unmarshalling data that arrived by other means
    /// (an event notification). It cannot be sent; a reply built from it is also buffered only.
    /// </summary>
    public class BufferedMessageImpl : MessageImpl
    {
        public BufferedMessageImpl(MessageCode code, ushort version, byte[] data)
            : base(code, version)
        {
            SetBuffer(data);
        }

        public BufferedMessageImpl(MessageImpl requestMessage, ushort version)
            : base(requestMessage, version)
        {
        }

        public override MessageImpl CreateReply(ushort version)
        {
            return new BufferedMessageImpl(this, version);
        }

        public override MessageImpl Send(ushort sourcePortId, HostId destHost, ushort destPortId)
        {
            throw new NotSupportedException("A buffered message cannot be sent");
        }

        public override MessageImpl Send(ushort sourcePortId, HostId destHost, ushort destPortId, ThreadPoolType tptype)
        {
            throw new NotSupportedException("A buffered message cannot be sent");
        }

        public override MessageImpl Send(ushort sourcePortId, ServiceId serviceId)
        {
            throw new NotSupportedException("A buffered message cannot be sent");
        }

        public override void SendNoReply(ushort sourcePortId, HostId destHost, ushort destPortId)
        {
            throw new NotSupportedException("A buffered message cannot be sent");
        }

        public override void SendNoReply(ushort sourcePortId, ServiceId serviceId)
        {
            throw new NotSupportedException("A buffered message cannot be sent");
        }

        public override void SendReply()
        {
            throw new NotSupportedException("A buffered message cannot be sent");
        }
    }
}
