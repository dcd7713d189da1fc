// Stand-in for WCF's service host (System.ServiceModel.ServiceHost): listens on each endpoint's address and dispatches
// the requests of every connection (a session) to the service object.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Threading.Tasks;

namespace System.ServiceModel
{
    public abstract class ServiceHostBase : CommunicationObject
    {
        private readonly List<Socket> _listeners = new List<Socket>();
        private readonly List<string> _socketFiles = new List<string>();
        private readonly List<Connection> _connections = new List<Connection>();
        private readonly List<Uri> _baseAddresses;
        private readonly SemaphoreSlim _singletonLock = new SemaphoreSlim(1, 1);
        private object _singleton;

        protected ServiceHostBase(Type serviceType, object singletonInstance, Uri[] baseAddresses)
        {
            SingletonInstance = singletonInstance;
            _baseAddresses = (baseAddresses ?? Array.Empty<Uri>()).ToList();
            Description = new ServiceDescription(serviceType);
            foreach (var behavior in serviceType.GetCustomAttributes(true).OfType<IServiceBehavior>())
            {
                Description.Behaviors.Add(behavior);
            }
            if (Description.Behaviors.Find<ServiceBehaviorAttribute>() == null)
            {
                Description.Behaviors.Add(new ServiceBehaviorAttribute());
            }
        }

        public ServiceDescription Description { get; }
        public ServiceAuthorizationBehavior Authorization { get; } = new ServiceAuthorizationBehavior();
        public ServiceAuthenticationBehavior Authentication { get; } = new ServiceAuthenticationBehavior();
        public Collection<ChannelDispatcherBase> ChannelDispatchers { get; } = new Collection<ChannelDispatcherBase>();
        public ReadOnlyCollection<Uri> BaseAddresses => _baseAddresses.AsReadOnly();
        protected object SingletonInstance { get; }

        public event EventHandler<UnknownMessageReceivedEventArgs> UnknownMessageReceived;

        public ServiceEndpoint AddServiceEndpoint(Type implementedContract, Binding binding, string address)
            => AddServiceEndpoint(implementedContract, binding, new Uri(address, UriKind.RelativeOrAbsolute));

        /// <summary>A relative address is taken from the base address of the binding's scheme.</summary>
        public ServiceEndpoint AddServiceEndpoint(Type implementedContract, Binding binding, Uri address)
        {
            if (binding == null)
            {
                throw new ArgumentNullException(nameof(binding));
            }
            if (!implementedContract.IsAssignableFrom(Description.ServiceType))
            {
                throw new InvalidOperationException($"The contract name '{implementedContract.Name}' could not be found in the list of contracts implemented by the service '{Description.ServiceType.Name}'.");
            }
            if (!address.IsAbsoluteUri)
            {
                var baseAddress = _baseAddresses.FirstOrDefault(b => b.Scheme == binding.Scheme)
                    ?? throw new InvalidOperationException($"Could not find a base address that matches scheme {binding.Scheme} for the endpoint with binding {binding.GetType().Name}.");
                address = new Uri(new Uri(baseAddress.ToString().TrimEnd('/') + "/"), address);
            }
            if (address.Scheme != binding.Scheme)
            {
                throw new ArgumentException($"The provided URI scheme '{address.Scheme}' is invalid; expected '{binding.Scheme}'.", nameof(address));
            }
            var endpoint = new ServiceEndpoint(ContractDescription.GetContract(implementedContract), binding, new EndpointAddress(address));
            Description.Endpoints.Add(endpoint);
            return endpoint;
        }

        /// <summary>
        /// The timeout argument is ignored in this stub, unlike WCF, where Open throws a
        /// TimeoutException if opening takes longer than the timeout.
        /// </summary>
        protected override void OnOpen(TimeSpan timeout)
        {
            var behavior = Description.Behaviors.Find<ServiceBehaviorAttribute>();
            if (Description.Endpoints.Count == 0)
            {
                throw new InvalidOperationException($"Service '{Description.ServiceType.FullName}' has zero application (non-infrastructure) endpoints.");
            }
            if (SingletonInstance != null && behavior.InstanceContextMode != InstanceContextMode.Single)
            {
                throw new InvalidOperationException("In order to use one of the ServiceHost constructors that takes a service instance, the InstanceContextMode of the service must be set to InstanceContextMode.Single.");
            }

            var parameters = new BindingParameterCollection();
            foreach (var serviceBehavior in Description.Behaviors.ToList())
            {
                serviceBehavior.Validate(Description, this);
                serviceBehavior.AddBindingParameters(Description, this, Description.Endpoints, parameters);
            }
            ChannelDispatchers.Clear();
            var dispatchers = new List<(ServiceEndpoint Endpoint, ChannelDispatcher Dispatcher)>();
            foreach (var endpoint in Description.Endpoints)
            {
                var endpointDispatcher = new EndpointDispatcher(endpoint);
                foreach (var endpointBehavior in endpoint.EndpointBehaviors.ToList())
                {
                    endpointBehavior.Validate(endpoint);
                    endpointBehavior.ApplyDispatchBehavior(endpoint, endpointDispatcher);
                }
                var channelDispatcher = new ChannelDispatcher(endpointDispatcher);
                ChannelDispatchers.Add(channelDispatcher);
                dispatchers.Add((endpoint, channelDispatcher));
            }
            foreach (var serviceBehavior in Description.Behaviors.ToList())
            {
                serviceBehavior.ApplyDispatchBehavior(Description, this);
            }

            try
            {
                foreach (var (endpoint, channelDispatcher) in dispatchers)
                {
                    var listener = Transport.Listen(endpoint.Address.Uri);
                    _listeners.Add(listener);
                    if (endpoint.Address.Uri.Scheme == "net.pipe")
                    {
                        _socketFiles.Add(Transport.SocketFile(endpoint.Address.Uri));
                    }
                    _ = Task.Run(() => AcceptAsync(listener, endpoint, channelDispatcher, behavior));
                }
            }
            catch
            {
                StopListening();
                throw;
            }
        }

        /// <summary>
        /// Closing here drops every listener and connection at once and ignores the timeout. WCF's
        /// Close lets calls already in progress finish within the timeout before the host shuts
        /// down.
        /// </summary>
        protected override void OnClose(TimeSpan timeout) => StopListening();

        protected override void OnAbort() => StopListening();

        protected override void OnFaulted() => StopListening();

        private async Task AcceptAsync(Socket listener, ServiceEndpoint endpoint, ChannelDispatcher channelDispatcher, ServiceBehaviorAttribute behavior)
        {
            // ConcurrencyMode.Reentrant gets the same lock as Single here, held for the whole call
            // including any outgoing callback. WCF releases the instance lock while a Reentrant
            // service calls out.
            var dispatcher = new OperationDispatcher(endpoint.Contract, session => InstanceFor(session, behavior.InstanceContextMode),
                session => behavior.ConcurrencyMode == ConcurrencyMode.Multiple
                    ? null
                    : behavior.InstanceContextMode == InstanceContextMode.Single ? _singletonLock
                    : behavior.InstanceContextMode == InstanceContextMode.PerSession ? session.InstanceLock : null)
            {
                AuthorizationManager = Authorization.ServiceAuthorizationManager ?? new ServiceAuthorizationManager(),
                ServiceType = Description.ServiceType,
                PrincipalPermissions = Authorization.PrincipalPermissionMode == PrincipalPermissionMode.UseWindowsGroups,
                ChannelDispatcher = channelDispatcher,
                IncludeExceptionDetailInFaults = behavior.IncludeExceptionDetailInFaults,
                UnknownMessage = message => UnknownMessageReceived?.Invoke(this, new UnknownMessageReceivedEventArgs(message)),
                Release = instance =>
                {
                    if (behavior.InstanceContextMode == InstanceContextMode.PerCall)
                    {
                        (instance as IDisposable)?.Dispose();
                    }
                }
            };
            while (true)
            {
                Socket socket;
                try
                {
                    socket = await listener.AcceptAsync().ConfigureAwait(false);
                }
                catch (Exception) when (State != CommunicationState.Opened && State != CommunicationState.Opening)
                {
                    return;
                }
                catch (Exception)
                {
                    Fault();
                    return;
                }
                var connection = new Connection(socket, endpoint.Address.Uri, endpoint.Binding.MaxMessageSize)
                {
                    Sequential = behavior.ConcurrencyMode != ConcurrencyMode.Multiple
                };
                var session = new Session(connection, endpoint.Binding, this, Authorization.ExternalAuthorizationPolicies);
                connection.RequestHandler = frame => dispatcher.HandleAsync(frame, session);
                connection.Closed += error =>
                {
                    lock (_connections)
                    {
                        _connections.Remove(connection);
                    }
                    if (behavior.InstanceContextMode == InstanceContextMode.PerSession)
                    {
                        (session.Instance as IDisposable)?.Dispose();
                    }
                };
                lock (_connections)
                {
                    _connections.Add(connection);
                }
                connection.Start(endpoint.Binding.ReceiveTimeout);
            }
        }

        private object InstanceFor(Session session, InstanceContextMode mode)
        {
            switch (mode)
            {
                case InstanceContextMode.Single:
                    return SingletonInstance ?? LazyInitializer.EnsureInitialized(ref _singleton, () => Activator.CreateInstance(Description.ServiceType));
                case InstanceContextMode.PerSession:
                    return session.Instance ??= Activator.CreateInstance(Description.ServiceType);
                default:
                    return Activator.CreateInstance(Description.ServiceType);
            }
        }

        private void StopListening()
        {
            foreach (var listener in _listeners)
            {
                listener.Dispose();
            }
            _listeners.Clear();
            foreach (var file in _socketFiles)
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
            _socketFiles.Clear();
            List<Connection> connections;
            lock (_connections)
            {
                connections = _connections.ToList();
                _connections.Clear();
            }
            foreach (var connection in connections)
            {
                connection.Dispose();
            }
        }
    }

    public class ServiceHost : ServiceHostBase
    {
        public ServiceHost(object singletonInstance, params Uri[] baseAddresses)
            : base((singletonInstance ?? throw new ArgumentNullException(nameof(singletonInstance))).GetType(), singletonInstance, baseAddresses)
        {
        }

        public ServiceHost(Type serviceType, params Uri[] baseAddresses)
            : base(serviceType ?? throw new ArgumentNullException(nameof(serviceType)), null, baseAddresses)
        {
        }

        public new object SingletonInstance => base.SingletonInstance;
    }
}
