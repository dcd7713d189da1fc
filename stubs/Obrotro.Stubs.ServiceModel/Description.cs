// Stand-in for WCF's description, dispatcher and message model (System.ServiceModel.Description, .Dispatcher, .Channels):
// contracts are read from [ServiceContract]/[OperationContract] by reflection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Policy;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;

namespace System.Collections.Generic
{
    public class KeyedByTypeCollection<TItem> : KeyedCollection<Type, TItem>
    {
        public T Find<T>() => this.OfType<T>().FirstOrDefault();

        public Collection<T> FindAll<T>() => new Collection<T>(this.OfType<T>().ToList());

        protected override Type GetKeyForItem(TItem item) => item.GetType();
    }
}

namespace System.ServiceModel.Channels
{
    public interface IChannel : ICommunicationObject
    {
    }

    public interface IChannelFactory : ICommunicationObject
    {
    }

    public interface IChannelFactory<TChannel> : IChannelFactory
    {
        TChannel CreateChannel(EndpointAddress to);
        TChannel CreateChannel(EndpointAddress to, Uri via);
    }

    public abstract class Binding
    {
        public string Name { get; set; }
        public TimeSpan OpenTimeout { get; set; } = TimeSpan.FromMinutes(1);
        public TimeSpan CloseTimeout { get; set; } = TimeSpan.FromMinutes(1);
        public TimeSpan SendTimeout { get; set; } = TimeSpan.FromMinutes(1);
        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);
        public abstract string Scheme { get; }
        internal abstract long MaxMessageSize { get; }
        internal abstract XmlDictionaryReaderQuotas Quotas { get; }
    }

    public class BindingParameterCollection : KeyedByTypeCollection<object>
    {
    }

    public sealed class MessageVersion
    {
        private MessageVersion() { }

        public static MessageVersion Default { get; } = new MessageVersion();
    }

    public class MessageHeader
    {
        internal MessageHeader(string name, string ns, byte[] data)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Namespace = ns ?? string.Empty;
            Data = data;
        }

        public string Name { get; }
        public string Namespace { get; }
        internal byte[] Data { get; }

        public static MessageHeader CreateHeader(string name, string ns, object value)
            => new MessageHeader(name, ns, Wire.Serialize(value?.GetType() ?? typeof(object), value, int.MaxValue));
    }

    public sealed class MessageHeaders
    {
        private readonly List<MessageHeader> _headers = new List<MessageHeader>();

        internal MessageHeaders(MessageVersion version)
        {
            MessageVersion = version;
        }

        public MessageVersion MessageVersion { get; }
        public string Action { get; set; }
        public Uri To { get; set; }
        public int Count => _headers.Count;

        internal IEnumerable<MessageHeader> All => _headers;

        public void Add(MessageHeader header) => _headers.Add(header ?? throw new ArgumentNullException(nameof(header)));

        public int FindHeader(string name, string ns)
            => _headers.FindIndex(h => h.Name == name && h.Namespace == (ns ?? string.Empty));

        public T GetHeader<T>(int index)
        {
            if (index < 0 || index >= _headers.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return (T)Wire.Deserialize(typeof(T), _headers[index].Data, null, int.MaxValue);
        }
    }

    public sealed class MessageFault
    {
        internal MessageFault(string reason, string code, object detail, Type detailType)
        {
            Reason = reason;
            Code = code;
            Detail = detail;
            DetailType = detailType;
        }

        internal string Reason { get; }
        internal string Code { get; }
        internal object Detail { get; }
        internal Type DetailType { get; }

        public bool HasDetail => DetailType != null;

        /// <summary>
        /// Returns the stored detail object by a plain cast, so a T that does not match the thrown
        /// FaultException&lt;TDetail&gt; detail type gives InvalidCastException. WCF's
        /// GetDetail&lt;T&gt; instead deserializes the fault's detail XML with a
        /// DataContractSerializer for T.
        /// </summary>
        public T GetDetail<T>() => (T)Detail;
    }

    public class Message
    {
        internal Message(MessageVersion version, string action)
        {
            Headers = new MessageHeaders(version) { Action = action };
        }

        public MessageHeaders Headers { get; }
        public MessageVersion Version => Headers.MessageVersion;
        public bool IsFault => Fault != null;
        internal MessageFault Fault { get; private set; }

        public static Message CreateMessage(MessageVersion version, MessageFault fault, string action)
            => new Message(version, action) { Fault = fault ?? throw new ArgumentNullException(nameof(fault)) };
    }

    public class RequestContext
    {
        internal RequestContext(Message requestMessage)
        {
            RequestMessage = requestMessage;
        }

        public Message RequestMessage { get; }
    }
}

namespace System.ServiceModel.Description
{
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;

    public enum PrincipalPermissionMode { None, UseWindowsGroups, UseAspNetRoles, Custom, Always }

    public interface IOperationBehavior
    {
    }

    public interface IEndpointBehavior
    {
        void Validate(ServiceEndpoint endpoint);
        void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters);
        void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher);
        void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime);
    }

    public interface IServiceBehavior
    {
        void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase);
        void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters);
        void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase);
    }

    public class DataContractSerializerOperationBehavior : IOperationBehavior
    {
        public DataContractSerializerOperationBehavior(OperationDescription operation)
        {
        }

        public int MaxItemsInObjectGraph { get; set; } = int.MaxValue;
    }

    public class OperationDescription
    {
        internal OperationDescription(string name, string action, MethodInfo method, bool isOneWay, IEnumerable<Type> faultTypes)
        {
            Name = name;
            Action = action;
            Method = method;
            IsOneWay = isOneWay;
            FaultTypes = faultTypes.ToList();
            IsTask = typeof(Task).IsAssignableFrom(method.ReturnType);
            ResultType = IsTask
                ? (method.ReturnType.IsGenericType ? method.ReturnType.GetGenericArguments()[0] : null)
                : (method.ReturnType == typeof(void) ? null : method.ReturnType);
            Behaviors.Add(new DataContractSerializerOperationBehavior(this));
        }

        public string Name { get; }
        public bool IsOneWay { get; }
        public KeyedByTypeCollection<IOperationBehavior> Behaviors { get; } = new KeyedByTypeCollection<IOperationBehavior>();
        internal string Action { get; }
        internal MethodInfo Method { get; }
        internal bool IsTask { get; }
        internal Type ResultType { get; }
        internal IReadOnlyList<Type> FaultTypes { get; }

        internal int MaxItemsInObjectGraph => Behaviors.Find<DataContractSerializerOperationBehavior>()?.MaxItemsInObjectGraph ?? int.MaxValue;
    }

    public class ContractDescription
    {
        private ContractDescription(Type contractType, ServiceContractAttribute attribute)
        {
            ContractType = contractType;
            Name = attribute.Name ?? contractType.Name;
            Namespace = attribute.Namespace ?? "http://tempuri.org/";
            SessionMode = attribute.SessionMode;
            CallbackContractType = attribute.CallbackContract;
        }

        public string Name { get; }
        public string Namespace { get; }
        public Type ContractType { get; }
        public Type CallbackContractType { get; }
        public SessionMode SessionMode { get; }
        public Collection<OperationDescription> Operations { get; } = new Collection<OperationDescription>();

        public static ContractDescription GetContract(Type contractType)
        {
            if (contractType == null)
            {
                throw new ArgumentNullException(nameof(contractType));
            }
            var attribute = contractType.GetCustomAttribute<ServiceContractAttribute>(false)
                ?? throw new InvalidOperationException($"Attempted to get contract type for {contractType.Name}, but that type is not a ServiceContract, nor does it inherit a ServiceContract.");
            var contract = new ContractDescription(contractType, attribute);
            // Operations of inherited contracts keep their own contract's name and namespace in their actions.
            foreach (var type in new[] { contractType }.Concat(contractType.GetInterfaces()))
            {
                var typeAttribute = type.GetCustomAttribute<ServiceContractAttribute>(false);
                if (typeAttribute == null)
                {
                    continue;
                }
                var ns = typeAttribute.Namespace ?? "http://tempuri.org/";
                var contractName = typeAttribute.Name ?? type.Name;
                foreach (var method in type.GetMethods())
                {
                    var operation = method.GetCustomAttribute<OperationContractAttribute>();
                    if (operation == null)
                    {
                        continue;
                    }
                    var name = operation.Name ?? method.Name;
                    // WCF treats a synchronous method Foo and a Task-returning FooAsync on the
                    // same contract as one operation. This loop adds both as separate
                    // OperationDescriptions with the same name and action, and it does no
                    // duplicate or one-way return-type checks.
                    if (operation.Name == null && typeof(Task).IsAssignableFrom(method.ReturnType) && name.EndsWith("Async", StringComparison.Ordinal))
                    {
                        name = name.Substring(0, name.Length - "Async".Length);
                    }
                    var action = operation.Action ?? ns + (ns.EndsWith("/") ? string.Empty : "/") + contractName + "/" + name;
                    var faults = method.GetCustomAttributes<FaultContractAttribute>().Select(f => f.DetailType);
                    contract.Operations.Add(new OperationDescription(name, action, method, operation.IsOneWay, faults));
                }
            }
            return contract;
        }
    }

    public class ServiceEndpoint
    {
        public ServiceEndpoint(ContractDescription contract, Binding binding, EndpointAddress address)
        {
            Contract = contract ?? throw new ArgumentNullException(nameof(contract));
            Binding = binding;
            Address = address;
        }

        public ContractDescription Contract { get; }
        public Binding Binding { get; set; }
        public EndpointAddress Address { get; set; }
        public KeyedByTypeCollection<IEndpointBehavior> EndpointBehaviors { get; } = new KeyedByTypeCollection<IEndpointBehavior>();
    }

    public class ServiceDescription
    {
        internal ServiceDescription(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
        public KeyedByTypeCollection<IServiceBehavior> Behaviors { get; } = new KeyedByTypeCollection<IServiceBehavior>();
        public Collection<ServiceEndpoint> Endpoints { get; } = new Collection<ServiceEndpoint>();
    }

    /// <summary>
    /// Unlike WCF's class, this one does not implement IServiceBehavior. It therefore cannot be
    /// stored in ServiceDescription.Behaviors or found there with Find, and setting its properties
    /// has no effect on any host through that collection.
    /// </summary>
    public sealed class ServiceAuthorizationBehavior
    {
        public ReadOnlyCollection<IAuthorizationPolicy> ExternalAuthorizationPolicies { get; set; }
        public ServiceAuthorizationManager ServiceAuthorizationManager { get; set; }
        public PrincipalPermissionMode PrincipalPermissionMode { get; set; } = PrincipalPermissionMode.UseWindowsGroups;
    }

    /// <summary>
    /// Like ServiceAuthorizationBehavior here, this does not implement IServiceBehavior as WCF's
    /// class does. It therefore cannot be placed in ServiceDescription.Behaviors.
    /// </summary>
    public sealed class ServiceAuthenticationBehavior
    {
        public AuthenticationSchemes AuthenticationSchemes { get; set; }
    }
}

namespace System.ServiceModel.Dispatcher
{
    using System.ServiceModel.Channels;

    public interface IClientMessageInspector
    {
        object BeforeSendRequest(ref Message request, IClientChannel channel);
        void AfterReceiveReply(ref Message reply, object correlationState);
    }

    public interface IErrorHandler
    {
        bool HandleError(Exception error);
        void ProvideFault(Exception error, MessageVersion version, ref Message fault);
    }

    public sealed class ClientRuntime
    {
        internal ClientRuntime() { }

        public ICollection<IClientMessageInspector> ClientMessageInspectors { get; } = new List<IClientMessageInspector>();
    }

    public class EndpointDispatcher
    {
        internal EndpointDispatcher(Description.ServiceEndpoint endpoint)
        {
            Endpoint = endpoint;
        }

        internal Description.ServiceEndpoint Endpoint { get; }
    }

    public abstract class ChannelDispatcherBase
    {
    }

    public class ChannelDispatcher : ChannelDispatcherBase
    {
        internal ChannelDispatcher(EndpointDispatcher endpointDispatcher)
        {
            EndpointDispatcher = endpointDispatcher;
        }

        public Collection<IErrorHandler> ErrorHandlers { get; } = new Collection<IErrorHandler>();
        internal EndpointDispatcher EndpointDispatcher { get; }
    }
}
