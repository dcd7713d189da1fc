using System;

namespace Obrotro.IMA.Framework
{
    /// <summary>
    /// Transport side of a message port: receives messages addressed to the port id and hands
    /// each to <see cref="OnMessageReceived"/> once started.
    /// </summary>
    public abstract class MessagePortImpl : IDisposable
    {
        private readonly ushort portId;

        protected MessagePortImpl(ushort portId)
        {
            this.portId = portId;
        }

        public ushort PortId
        {
            get { return this.portId; }
        }

        internal event Action<MessageImpl> MessageReceived;

        public abstract void Start();

        /// <summary>
        /// Called by the transport for every message that arrives on the port.
        /// </summary>
        protected void OnMessageReceived(MessageImpl message)
        {
            Action<MessageImpl> handler = MessageReceived;
            if (handler != null)
                handler(message);
        }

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
    /// A port on which a subsystem receives its requests. Each request is handed to the owning
    /// subsystem and the reply it builds is sent back.
    /// </summary>
    public sealed class MessagePort : IDisposable
    {
        private readonly MessagePortImpl impl;
        private SubSystem owner;

        public MessagePort(TransportFactory factory, ushort portId)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");
            this.impl = factory.CreateMessagePortImpl(portId);
            this.impl.MessageReceived += Dispatch;
        }

        public ushort PortId
        {
            get { return this.impl.PortId; }
        }

        internal SubSystem Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        public void Start()
        {
            this.impl.Start();
        }

        public void Dispose()
        {
            this.impl.MessageReceived -= Dispatch;
            this.impl.Dispose();
        }

        private void Dispatch(MessageImpl received)
        {
            SubSystem target = this.owner;
            if (target == null)
                throw new InvalidOperationException("Message port " + PortId + " has no subsystem");
            Message reply = target.HandleMessage(new Message(received, PortId));
            if (reply != null)
                reply.SendReply();
        }
    }

    /// <summary>
    /// The transport a client or hub runs over: creates messages and ports, registers services,
    /// and hands out the native system services.
    /// </summary>
    public abstract class TransportFactory
    {
        private SystemServiceRegistrar serviceRegistrar;

        public abstract MessageImpl CreateMessageImpl(MessageCode code, ushort version);

        public abstract MessageImpl CreateMessageImpl(MessageImpl requestMessage, ushort version);

        public abstract MessagePortImpl CreateMessagePortImpl(ushort portId);

        public abstract void RegisterService(ServiceId serviceId, SubSystem subSystem);

        public abstract void UnregisterService(ServiceId serviceId, SubSystem subSystem);

        public abstract EventNotificationContext RegisterForEvents(object handler);

        public abstract HostRecord ThisHost { get; }

        public abstract IntPtr GetSystemService(SystemServiceId id);

        public abstract void ReleaseSystemService(SystemServiceId id, IntPtr handle);

        public SystemServiceRegistrar ServiceRegistrar
        {
            get
            {
                if (this.serviceRegistrar == null)
                    this.serviceRegistrar = new SystemServiceRegistrar(this);
                return this.serviceRegistrar;
            }
        }
    }

}

namespace Obrotro.IMA
{
    /// <summary>
    /// Registration for notification events; disposing it ends the registration.
    /// </summary>
    public abstract class EventNotificationContext : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected abstract void Dispose(bool disposing);
    }
}
