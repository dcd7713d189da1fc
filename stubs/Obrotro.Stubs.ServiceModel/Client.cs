// Stand-in for WCF's client side (System.ServiceModel): channel factories, ClientBase and the channel that carries a
// contract's calls, built as a DispatchProxy over the contract and IClientChannel.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading.Tasks;

namespace System.ServiceModel
{
    public abstract class ChannelFactory : CommunicationObject, IChannelFactory
    {
        private readonly List<ServiceChannel> _channels = new List<ServiceChannel>();

        public ServiceEndpoint Endpoint { get; protected set; }
        internal ClientRuntime ClientRuntime { get; } = new ClientRuntime();

        protected override TimeSpan DefaultOpenTimeout => Endpoint?.Binding?.OpenTimeout ?? base.DefaultOpenTimeout;
        protected override TimeSpan DefaultCloseTimeout => Endpoint?.Binding?.CloseTimeout ?? base.DefaultCloseTimeout;

        /// <summary>The endpoint behaviors present now shape every channel; later additions are not applied.</summary>
        protected override void OnOpen(TimeSpan timeout)
        {
            if (Endpoint.Binding == null)
            {
                throw new InvalidOperationException("The binding on the ServiceEndpoint cannot be null.");
            }
            // Only endpoint behaviors are validated and applied here. WCF also applies the
            // contract behaviors and each operation's behaviors to the client runtime when a
            // factory opens, so those have no effect on this stub's channels.
            foreach (var behavior in Endpoint.EndpointBehaviors.ToList())
            {
                behavior.Validate(Endpoint);
                behavior.ApplyClientBehavior(Endpoint, ClientRuntime);
            }
        }

        protected override void OnClose(TimeSpan timeout)
        {
            foreach (var channel in TakeChannels())
            {
                channel.Close(timeout);
            }
        }

        protected override void OnAbort()
        {
            foreach (var channel in TakeChannels())
            {
                channel.Abort();
            }
        }

        internal object CreateServiceChannel(Type contract, EndpointAddress address, InstanceContext callback)
        {
            if (address == null)
            {
                throw new InvalidOperationException("The address property on ChannelFactory.Endpoint was null. The ChannelFactory's Endpoint must have a valid Address specified.");
            }
            if (State == CommunicationState.Created)
            {
                Open();
            }
            ThrowIfNotUsable();
            var channel = new ServiceChannel(Endpoint.Contract, Endpoint.Binding, address, ClientRuntime, callback);
            lock (_channels)
            {
                _channels.Add(channel);
            }
            channel.Closed += (s, e) =>
            {
                lock (_channels)
                {
                    _channels.Remove(channel);
                }
            };
            return ChannelProxy.Create(contract, channel);
        }

        private List<ServiceChannel> TakeChannels()
        {
            lock (_channels)
            {
                var channels = _channels.ToList();
                _channels.Clear();
                return channels;
            }
        }
    }

    public class ChannelFactory<TChannel> : ChannelFactory, IChannelFactory<TChannel>
    {
        public ChannelFactory(Binding binding) : this(binding, (EndpointAddress)null) { }

        public ChannelFactory(Binding binding, string remoteAddress) : this(binding, new EndpointAddress(remoteAddress)) { }

        public ChannelFactory(Binding binding, EndpointAddress remoteAddress)
            : this(new ServiceEndpoint(ContractDescription.GetContract(typeof(TChannel)), binding, remoteAddress))
        {
        }

        public ChannelFactory(ServiceEndpoint endpoint)
        {
            Endpoint = endpoint ?? throw new ArgumentNullException(nameof(endpoint));
        }

        internal virtual InstanceContext CallbackInstance => null;

        public TChannel CreateChannel() => CreateChannel(Endpoint.Address);

        public virtual TChannel CreateChannel(EndpointAddress address) => (TChannel)CreateServiceChannel(typeof(TChannel), address, CallbackInstance);

        /// <summary>
        /// A non-null via replaces the address outright, so the To header set in CallAsync also
        /// becomes the via URI. In WCF, via is only the transport address, and the To header keeps
        /// the logical address.
        /// </summary>
        public virtual TChannel CreateChannel(EndpointAddress address, Uri via) => CreateChannel(via == null ? address : new EndpointAddress(via));
    }

    public class DuplexChannelFactory<TChannel> : ChannelFactory<TChannel>
    {
        private readonly InstanceContext _callbackInstance;

        public DuplexChannelFactory(object callbackObject, Binding binding) : this(new InstanceContext(callbackObject), binding) { }

        public DuplexChannelFactory(InstanceContext callbackInstance, Binding binding) : this(callbackInstance, binding, (EndpointAddress)null) { }

        public DuplexChannelFactory(InstanceContext callbackInstance, Binding binding, string remoteAddress)
            : this(callbackInstance, binding, new EndpointAddress(remoteAddress))
        {
        }

        public DuplexChannelFactory(InstanceContext callbackInstance, Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
            _callbackInstance = callbackInstance ?? throw new ArgumentNullException(nameof(callbackInstance));
            if (Endpoint.Contract.CallbackContractType == null)
            {
                throw new InvalidOperationException($"The contract '{Endpoint.Contract.Name}' has no CallbackContract, so it cannot be used with a DuplexChannelFactory.");
            }
        }

        internal override InstanceContext CallbackInstance => _callbackInstance;
    }

    public abstract class ClientBase<TChannel> : ICommunicationObject, IDisposable where TChannel : class
    {
        private TChannel _channel;

        protected ClientBase(ServiceEndpoint endpoint)
        {
            ChannelFactory = new ChannelFactory<TChannel>(endpoint);
        }

        protected ClientBase(Binding binding, EndpointAddress remoteAddress)
        {
            ChannelFactory = new ChannelFactory<TChannel>(binding, remoteAddress);
        }

        public ChannelFactory<TChannel> ChannelFactory { get; }
        public ServiceEndpoint Endpoint => ChannelFactory.Endpoint;
        public CommunicationState State => ChannelFactory.State;

        protected TChannel Channel => _channel ??= ChannelFactory.CreateChannel();

        public event EventHandler Closed { add => ChannelFactory.Closed += value; remove => ChannelFactory.Closed -= value; }
        public event EventHandler Closing { add => ChannelFactory.Closing += value; remove => ChannelFactory.Closing -= value; }
        public event EventHandler Faulted { add => ChannelFactory.Faulted += value; remove => ChannelFactory.Faulted -= value; }
        public event EventHandler Opened { add => ChannelFactory.Opened += value; remove => ChannelFactory.Opened -= value; }
        public event EventHandler Opening { add => ChannelFactory.Opening += value; remove => ChannelFactory.Opening -= value; }

        public void Open() => Open(ChannelFactory.Endpoint.Binding.OpenTimeout);
        public void Open(TimeSpan timeout) => ((ICommunicationObject)Channel).Open(timeout);
        public void Close() => ChannelFactory.Close();
        public void Close(TimeSpan timeout) => ChannelFactory.Close(timeout);
        public void Abort() => ChannelFactory.Abort();

        /// <summary>
        /// A faulted client is aborted here instead of closed. WCF's ClientBase Dispose calls
        /// Close, which throws CommunicationObjectFaultedException on a faulted client. State here
        /// is the factory's, so a faulted channel under a factory that is still open takes the
        /// Close branch.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (State == CommunicationState.Faulted)
            {
                Abort();
            }
            else
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Carries the calls of one contract over one connection. A client channel connects when first used; a callback
    /// channel on the service side rides the caller's connection.
    /// </summary>
    internal sealed class ServiceChannel : CommunicationObject, IClientChannel
    {
        private readonly Binding _binding;
        private readonly EndpointAddress _address;
        private readonly ClientRuntime _runtime;
        private readonly InstanceContext _callback;
        private readonly Dictionary<MethodInfo, OperationDescription> _operations;
        private readonly ContractDescription _contract;
        private readonly bool _ownsConnection;
        private Connection _connection;

        public ServiceChannel(ContractDescription contract, Binding binding, EndpointAddress address, ClientRuntime runtime, InstanceContext callback)
        {
            _contract = contract;
            _binding = binding;
            _address = address;
            _runtime = runtime;
            _callback = callback;
            _ownsConnection = true;
            _operations = contract.Operations.ToDictionary(o => o.Method);
            OperationTimeout = binding.SendTimeout;
        }

        public ServiceChannel(ContractDescription contract, Binding binding, Connection connection)
            : this(contract, binding, new EndpointAddress(connection.Address), new ClientRuntime(), null)
        {
            _connection = connection;
            _ownsConnection = false;
            Open();
        }

        public TimeSpan OperationTimeout { get; set; }

        protected override TimeSpan DefaultOpenTimeout => _binding.OpenTimeout;
        protected override TimeSpan DefaultCloseTimeout => _binding.CloseTimeout;

        void IDisposable.Dispose() => Close();

        protected override void OnOpen(TimeSpan timeout)
        {
            if (_connection != null)
            {
                return;
            }
            var connection = new Connection(Transport.Connect(_address.Uri, timeout), _address.Uri, _binding.MaxMessageSize);
            if (_callback != null)
            {
                var callbackContract = ContractDescription.GetContract(_contract.CallbackContractType);
                var dispatcher = new OperationDispatcher(callbackContract, s => _callback.GetServiceInstance(), s => null);
                var session = new Session(connection, _binding, null, null);
                connection.RequestHandler = frame => dispatcher.HandleAsync(frame, session);
            }
            connection.Closed += error =>
            {
                if (State == CommunicationState.Opened || State == CommunicationState.Opening)
                {
                    Fault();
                }
            };
            _connection = connection;
            connection.Start(null);
        }

        protected override void OnClose(TimeSpan timeout)
        {
            if (_ownsConnection)
            {
                _connection?.Dispose();
            }
        }

        protected override void OnAbort() => OnClose(TimeSpan.Zero);

        protected override void OnFaulted()
        {
            if (_ownsConnection)
            {
                _connection?.Dispose();
            }
        }

        public object Call(MethodInfo method, object[] args)
        {
            var operation = _operations[method];
            if (!operation.IsTask)
            {
                return CallAsync(operation, args).GetAwaiter().GetResult();
            }
            if (operation.ResultType == null)
            {
                return CallAsync(operation, args);
            }
            return TypedCall.MakeGenericMethod(operation.ResultType).Invoke(this, new object[] { operation, args });
        }

        private static readonly MethodInfo TypedCall = typeof(ServiceChannel).GetMethod(nameof(CallTypedAsync), BindingFlags.NonPublic | BindingFlags.Instance);

        private async Task<T> CallTypedAsync<T>(OperationDescription operation, object[] args) => (T)await CallAsync(operation, args).ConfigureAwait(false);

        private async Task<object> CallAsync(OperationDescription operation, object[] args)
        {
            lock (_operations)
            {
                if (State == CommunicationState.Created)
                {
                    Open();
                }
            }
            ThrowIfNotUsable();

            // The message that the inspectors see holds only the action and the To header. The
            // request body is serialised from args straight into the frame, so an inspector cannot
            // read or replace the body as it can in WCF. Whatever an inspector changes reaches the
            // wire only through request.SetHeaders.
            var message = new Message(MessageVersion.Default, operation.Action);
            message.Headers.To = _address.Uri;
            var inspectors = _runtime.ClientMessageInspectors.ToList();
            var correlation = inspectors.Select(inspector => inspector.BeforeSendRequest(ref message, this)).ToList();

            var request = new Frame { Kind = operation.IsOneWay ? FrameKind.OneWay : FrameKind.Request };
            request.SetHeaders(message);
            var parameters = operation.Method.GetParameters();
            for (var i = 0; i < parameters.Length; i++)
            {
                request.Body.Add(Wire.Serialize(parameters[i].ParameterType, args?[i], operation.MaxItemsInObjectGraph));
            }

            if (operation.IsOneWay)
            {
                await _connection.SendAsync(request).ConfigureAwait(false);
                return null;
            }

            Frame reply;
            try
            {
                reply = await _connection.RequestAsync(request, OperationTimeout).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                Fault();
                throw;
            }

            var replyMessage = reply.ToMessage();
            for (var i = 0; i < inspectors.Count; i++)
            {
                inspectors[i].AfterReceiveReply(ref replyMessage, correlation[i]);
            }
            if (reply.Kind == FrameKind.Fault)
            {
                throw Wire.ToException(reply, operation, _binding.Quotas);
            }
            return operation.ResultType == null || reply.Body.Count == 0
                ? null
                : Wire.Deserialize(operation.ResultType, reply.Body[0], _binding.Quotas, operation.MaxItemsInObjectGraph);
        }
    }

    /// <summary>The contract-typed face of a <see cref="ServiceChannel"/>.</summary>
    internal class ChannelProxy : DispatchProxy
    {
        private static readonly ConcurrentDictionary<Type, Type> ChannelInterfaces = new ConcurrentDictionary<Type, Type>();
        private static readonly Lazy<ModuleBuilder> Module = new Lazy<ModuleBuilder>(() =>
            AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Obrotro.Stubs.ServiceModel.Channels"), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("Channels"));

        private ServiceChannel _channel;

        internal static object Create(Type contract, ServiceChannel channel)
        {
            var proxy = (ChannelProxy)DispatchProxy.Create(ChannelInterfaces.GetOrAdd(contract, ChannelInterface), typeof(ChannelProxy));
            proxy._channel = channel;
            return proxy;
        }

        /// <summary>An interface joining the contract and IClientChannel, as WCF channels implement both.</summary>
        private static Type ChannelInterface(Type contract)
        {
            // A dynamic assembly cannot extend an interface that is not visible outside its own
            // assembly. So the proxy for such a contract implements the contract alone, and
            // casting it to IClientChannel or ICommunicationObject fails. A WCF channel always
            // implements both.
            if (!contract.IsVisible)
            {
                return contract;
            }
            lock (Module)
            {
                var builder = Module.Value.DefineType("Channel." + contract.FullName, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
                builder.AddInterfaceImplementation(contract);
                builder.AddInterfaceImplementation(typeof(IClientChannel));
                return builder.CreateType();
            }
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            var declaring = targetMethod.DeclaringType;
            if (declaring == typeof(ICommunicationObject) || declaring == typeof(IChannel) || declaring == typeof(IContextChannel)
                || declaring == typeof(IClientChannel) || declaring == typeof(IDisposable))
            {
                try
                {
                    return targetMethod.Invoke(_channel, args);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
            return _channel.Call(targetMethod, args);
        }
    }
}
