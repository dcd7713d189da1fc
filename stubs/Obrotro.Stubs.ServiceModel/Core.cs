// Stand-in for the WCF contract surface (System.ServiceModel): attributes, enums, exceptions, communication objects,
// addresses and bindings, as the code base uses them.
using System;
using System.Xml;

namespace System.ServiceModel
{
    public enum CommunicationState { Created, Opening, Opened, Closing, Closed, Faulted }
    public enum SessionMode { Allowed, Required, NotAllowed }
    public enum InstanceContextMode { PerSession, PerCall, Single }
    public enum ConcurrencyMode { Single, Reentrant, Multiple }
    public enum NetNamedPipeSecurityMode { None, Transport }
    public enum SecurityMode { None, Transport, Message, TransportWithMessageCredential }

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceContractAttribute : Attribute
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string ConfigurationName { get; set; }
        public SessionMode SessionMode { get; set; }
        public Type CallbackContract { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationContractAttribute : Attribute
    {
        public string Name { get; set; }
        public string Action { get; set; }
        public bool IsOneWay { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public sealed class FaultContractAttribute : Attribute
    {
        public FaultContractAttribute(Type detailType)
        {
            DetailType = detailType ?? throw new ArgumentNullException(nameof(detailType));
        }

        public Type DetailType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceBehaviorAttribute : Attribute, Description.IServiceBehavior
    {
        public InstanceContextMode InstanceContextMode { get; set; } = InstanceContextMode.PerSession;
        public ConcurrencyMode ConcurrencyMode { get; set; } = ConcurrencyMode.Single;
        public bool IncludeExceptionDetailInFaults { get; set; }

        /// <summary>
        /// All three IServiceBehavior members are empty in this stub. In WCF, ApplyDispatchBehavior
        /// applies InstanceContextMode, ConcurrencyMode and IncludeExceptionDetailInFaults to the
        /// dispatch runtime, so here those properties have no effect through this interface.
        /// </summary>
        void Description.IServiceBehavior.Validate(Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        void Description.IServiceBehavior.AddBindingParameters(Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
            System.Collections.ObjectModel.Collection<Description.ServiceEndpoint> endpoints, Channels.BindingParameterCollection bindingParameters)
        {
        }

        void Description.IServiceBehavior.ApplyDispatchBehavior(Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    public enum ImpersonationOption { NotAllowed, Allowed, Required }

    // Caller impersonation is a Windows facility: the stand-in's host runs every operation as its own user.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationBehaviorAttribute : Attribute
    {
        public ImpersonationOption Impersonation { get; set; }
    }

    public class CommunicationException : SystemException
    {
        public CommunicationException() { }
        public CommunicationException(string message) : base(message) { }
        public CommunicationException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class CommunicationObjectFaultedException : CommunicationException
    {
        public CommunicationObjectFaultedException(string message) : base(message) { }
    }

    public class CommunicationObjectAbortedException : CommunicationException
    {
        public CommunicationObjectAbortedException(string message) : base(message) { }
    }

    public class EndpointNotFoundException : CommunicationException
    {
        public EndpointNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class AddressAlreadyInUseException : CommunicationException
    {
        public AddressAlreadyInUseException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ActionNotSupportedException : CommunicationException
    {
        public ActionNotSupportedException(string message) : base(message) { }
    }

    public class QuotaExceededException : SystemException
    {
        public QuotaExceededException(string message) : base(message) { }
    }

    public class FaultException : CommunicationException
    {
        internal const string NoReason = "The creator of this fault did not specify a Reason.";

        public FaultException() : this(NoReason) { }
        public FaultException(string reason) : base(reason) { }

        public virtual Channels.MessageFault CreateMessageFault() => new Channels.MessageFault(Message, null, null, null);
    }

    public class FaultException<TDetail> : FaultException
    {
        public FaultException(TDetail detail) : this(detail, NoReason) { }

        public FaultException(TDetail detail, string reason) : base(reason)
        {
            Detail = detail;
        }

        public TDetail Detail { get; }

        public override Channels.MessageFault CreateMessageFault() => new Channels.MessageFault(Message, null, Detail, typeof(TDetail));
    }

    public interface ICommunicationObject
    {
        CommunicationState State { get; }
        event EventHandler Closed;
        event EventHandler Closing;
        event EventHandler Faulted;
        event EventHandler Opened;
        event EventHandler Opening;
        void Abort();
        void Close();
        void Close(TimeSpan timeout);
        void Open();
        void Open(TimeSpan timeout);
    }

    public interface IContextChannel : Channels.IChannel
    {
        TimeSpan OperationTimeout { get; set; }
    }

    public interface IClientChannel : IContextChannel, IDisposable
    {
    }

    /// <summary>The state machine shared by factories, channels and hosts.</summary>
    public abstract class CommunicationObject : ICommunicationObject
    {
        private readonly object _gate = new object();

        public CommunicationState State { get; private set; }

        public event EventHandler Closed;
        public event EventHandler Closing;
        public event EventHandler Faulted;
        public event EventHandler Opened;
        public event EventHandler Opening;

        protected virtual TimeSpan DefaultOpenTimeout => TimeSpan.FromMinutes(1);
        protected virtual TimeSpan DefaultCloseTimeout => TimeSpan.FromMinutes(1);

        public void Open() => Open(DefaultOpenTimeout);

        public void Open(TimeSpan timeout)
        {
            lock (_gate)
            {
                if (State == CommunicationState.Faulted)
                {
                    throw new CommunicationObjectFaultedException($"The communication object, {GetType().FullName}, cannot be used for communication because it is in the Faulted state.");
                }
                // A Closing or Closed object also reaches this branch and gets
                // InvalidOperationException. For those states WCF throws ObjectDisposedException,
                // or CommunicationObjectAbortedException after an Abort.
                if (State != CommunicationState.Created)
                {
                    throw new InvalidOperationException($"The communication object, {GetType().FullName}, cannot be modified while it is in the {State} state.");
                }
                State = CommunicationState.Opening;
            }
            Opening?.Invoke(this, EventArgs.Empty);
            try
            {
                OnOpen(timeout);
            }
            catch
            {
                Fault();
                throw;
            }
            lock (_gate)
            {
                if (State != CommunicationState.Opening)
                {
                    return;
                }
                State = CommunicationState.Opened;
            }
            Opened?.Invoke(this, EventArgs.Empty);
        }

        public void Close() => Close(DefaultCloseTimeout);

        public void Close(TimeSpan timeout)
        {
            lock (_gate)
            {
                if (State == CommunicationState.Closed || State == CommunicationState.Closing)
                {
                    return;
                }
                // Here a Faulted object makes Close throw and it stays Faulted, so the caller
                // still has to call Abort. In WCF, Close aborts a Faulted object before throwing,
                // so it ends Closed. WCF also aborts instead of calling OnClose when the object is
                // still Created or Opening, while this stub calls OnClose from those states.
                if (State == CommunicationState.Faulted)
                {
                    throw new CommunicationObjectFaultedException($"The communication object, {GetType().FullName}, cannot be used for communication because it is in the Faulted state.");
                }
                State = CommunicationState.Closing;
            }
            Closing?.Invoke(this, EventArgs.Empty);
            // If OnClose throws, State stays Closing and Closed is never raised, with no Abort.
            // WCF aborts the object when its close fails.
            OnClose(timeout);
            State = CommunicationState.Closed;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public void Abort()
        {
            lock (_gate)
            {
                if (State == CommunicationState.Closed)
                {
                    return;
                }
                State = CommunicationState.Closing;
            }
            Closing?.Invoke(this, EventArgs.Empty);
            OnAbort();
            State = CommunicationState.Closed;
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Moves to Faulted (from any state but Closing/Closed); the object then only accepts Abort.</summary>
        protected internal void Fault()
        {
            lock (_gate)
            {
                if (State == CommunicationState.Faulted || State == CommunicationState.Closed || State == CommunicationState.Closing)
                {
                    return;
                }
                State = CommunicationState.Faulted;
            }
            OnFaulted();
            Faulted?.Invoke(this, EventArgs.Empty);
        }

        internal void ThrowIfNotUsable()
        {
            switch (State)
            {
                case CommunicationState.Faulted:
                    throw new CommunicationObjectFaultedException($"The communication object, {GetType().FullName}, cannot be used for communication because it is in the Faulted state.");
                case CommunicationState.Closing:
                case CommunicationState.Closed:
                    throw new ObjectDisposedException(GetType().FullName);
            }
        }

        protected abstract void OnOpen(TimeSpan timeout);
        protected abstract void OnClose(TimeSpan timeout);
        protected abstract void OnAbort();
        protected virtual void OnFaulted() { }
    }

    public class EndpointAddress
    {
        public EndpointAddress(string uri) : this(new Uri(uri ?? throw new ArgumentNullException(nameof(uri))))
        {
        }

        public EndpointAddress(Uri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        public Uri Uri { get; }

        public override string ToString() => Uri.ToString();
    }

    /// <summary>Holds the object that answers a duplex contract's callbacks.</summary>
    public sealed class InstanceContext
    {
        private readonly object _implementation;

        public InstanceContext(object implementation)
        {
            _implementation = implementation ?? throw new ArgumentNullException(nameof(implementation));
        }

        public object GetServiceInstance() => _implementation;
    }

    public class MessageHeader<T>
    {
        public MessageHeader() { }

        public MessageHeader(T content)
        {
            Content = content;
        }

        public T Content { get; set; }

        public Channels.MessageHeader GetUntypedHeader(string name, string ns)
            => new Channels.MessageHeader(name, ns, Channels.Wire.Serialize(typeof(T), Content, int.MaxValue));
    }

    public sealed class NetNamedPipeSecurity
    {
        public NetNamedPipeSecurityMode Mode { get; set; }
    }

    public sealed class NetTcpSecurity
    {
        public SecurityMode Mode { get; set; }
    }

    /// <summary>net.pipe://host/path: a Unix domain socket whose file is named after the path.</summary>
    public class NetNamedPipeBinding : Channels.Binding
    {
        public NetNamedPipeBinding() : this(NetNamedPipeSecurityMode.Transport) { }

        public NetNamedPipeBinding(NetNamedPipeSecurityMode securityMode)
        {
            Security = new NetNamedPipeSecurity { Mode = securityMode };
        }

        public NetNamedPipeSecurity Security { get; }
        public long MaxReceivedMessageSize { get; set; } = 65536;
        public int MaxBufferSize { get; set; } = 65536;
        public XmlDictionaryReaderQuotas ReaderQuotas { get; } = new XmlDictionaryReaderQuotas();
        public override string Scheme => "net.pipe";
        internal override long MaxMessageSize => MaxReceivedMessageSize;
        internal override XmlDictionaryReaderQuotas Quotas => ReaderQuotas;
    }

    /// <summary>net.tcp://host:port/path over TCP; the host listens on the loopback address only.</summary>
    public class NetTcpBinding : Channels.Binding
    {
        public NetTcpBinding() : this(SecurityMode.Transport) { }

        public NetTcpBinding(SecurityMode securityMode)
        {
            Security = new NetTcpSecurity { Mode = securityMode };
        }

        public NetTcpSecurity Security { get; }
        public long MaxReceivedMessageSize { get; set; } = 65536;
        public int MaxBufferSize { get; set; } = 65536;
        public XmlDictionaryReaderQuotas ReaderQuotas { get; } = new XmlDictionaryReaderQuotas();
        public override string Scheme => "net.tcp";
        internal override long MaxMessageSize => MaxReceivedMessageSize;
        internal override XmlDictionaryReaderQuotas Quotas => ReaderQuotas;
    }
}

namespace System.ServiceModel.Security
{
    public class SecurityAccessDeniedException : CommunicationException
    {
        public SecurityAccessDeniedException(string message) : base(message) { }
    }
}

namespace System.IO
{
    /// <summary>A named-pipe transport failure (System.ServiceModel's System.IO.PipeException).</summary>
    public class PipeException : IOException
    {
        public PipeException(string message) : base(message) { }
        public PipeException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace System.Security.Permissions
{
    /// <summary>
    /// Stand-in for the principal demand that a WCF host with PrincipalPermissionMode.UseWindowsGroups honours: the
    /// caller must be authenticated, have the name and be in the role given (the .NET 10 attribute is an error to use).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public sealed class PrincipalPermissionAttribute : Attribute
    {
        public PrincipalPermissionAttribute(SecurityAction action)
        {
            Action = action;
        }

        public SecurityAction Action { get; }
        public bool Authenticated { get; set; } = true;
        public string Name { get; set; }
        public string Role { get; set; }
    }
}
