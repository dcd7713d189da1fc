// Stand-in for WCF's service-side runtime (System.ServiceModel): operation context, caller security context,
// authorization and the dispatch of requests to a service or callback object.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Threading.Tasks;

namespace System.ServiceModel
{
    public sealed class OperationContext
    {
        private static readonly AsyncLocal<OperationContext> CurrentContext = new AsyncLocal<OperationContext>();
        private readonly Session _session;

        internal OperationContext(Session session, Message request, bool oneWay)
        {
            _session = session;
            IncomingMessageHeaders = request.Headers;
            RequestContext = oneWay ? null : new RequestContext(request);
        }

        public static OperationContext Current
        {
            get => CurrentContext.Value;
            set => CurrentContext.Value = value;
        }

        public MessageHeaders IncomingMessageHeaders { get; }
        public RequestContext RequestContext { get; }
        public ServiceSecurityContext ServiceSecurityContext => _session.SecurityContext;
        public ServiceHostBase Host => _session.Host;

        public T GetCallbackChannel<T>() => (T)_session.GetCallbackChannel(typeof(T));
    }

    /// <summary>A security identifier as text; on Linux it stands for one entry of a caller's token groups.</summary>
    public sealed class CallerSid
    {
        internal CallerSid(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }

    /// <summary>
    /// The caller's account as its Windows identity would give it (a WindowsIdentity cannot be built off Windows):
    /// root is the local system account in the Administrators group, any other user S-1-22-1-&lt;uid&gt; in
    /// S-1-22-2-&lt;gid&gt;; everyone who connects over a pipe is in Everyone and Authenticated Users.
    /// </summary>
    public sealed class CallerIdentity : IIdentity
    {
        internal CallerIdentity(string name, string userSid, IEnumerable<string> groupSids, bool authenticated)
        {
            Name = name;
            User = userSid == null ? null : new CallerSid(userSid);
            Groups = groupSids.Select(s => new CallerSid(s)).ToList().AsReadOnly();
            IsAuthenticated = authenticated;
        }

        public string Name { get; }
        public string AuthenticationType => IsAuthenticated ? "Peer" : string.Empty;
        public bool IsAuthenticated { get; }
        public CallerSid User { get; }
        public ReadOnlyCollection<CallerSid> Groups { get; }

        /// <summary>A role is a group's account name or SID, e.g. BUILTIN\Administrators or S-1-5-32-544.</summary>
        public bool IsInRole(string role)
            => Groups.Any(g => string.Equals(g.Value, role, StringComparison.OrdinalIgnoreCase)
                               || (WellKnownNames.TryGetValue(g.Value, out var name) && string.Equals(name, role, StringComparison.OrdinalIgnoreCase)));

        private static readonly Dictionary<string, string> WellKnownNames = new Dictionary<string, string>
        {
            ["S-1-5-32-544"] = @"BUILTIN\Administrators",
            ["S-1-1-0"] = "Everyone",
            ["S-1-5-11"] = @"NT AUTHORITY\Authenticated Users",
        };

        /// <summary>
        /// Whether the caller meets one of the [PrincipalPermission] demands on the operation or its implementation.
        /// </summary>
        internal bool Meets(IEnumerable<System.Security.Permissions.PrincipalPermissionAttribute> demands)
        {
            var list = demands.ToList();
            return list.Count == 0 || list.Any(d => (!d.Authenticated || IsAuthenticated)
                                                    && (d.Name == null || string.Equals(d.Name, Name, StringComparison.OrdinalIgnoreCase))
                                                    && (d.Role == null || IsInRole(d.Role)));
        }

        internal static CallerIdentity Of(PeerCredentials peer)
        {
            if (peer == null)
            {
                return new CallerIdentity(string.Empty, null, Enumerable.Empty<string>(), false);
            }
            if (peer.UserId == 0)
            {
                return new CallerIdentity(@"NT AUTHORITY\SYSTEM", "S-1-5-18", new[] { "S-1-5-32-544", "S-1-1-0", "S-1-5-11" }, true);
            }
            return new CallerIdentity(UserName(peer.UserId), "S-1-22-1-" + peer.UserId, new[] { "S-1-22-2-" + peer.GroupId, "S-1-1-0", "S-1-5-11" }, true);
        }

        private static string UserName(int uid)
        {
            try
            {
                var entry = File.ReadLines("/etc/passwd").Select(l => l.Split(':')).FirstOrDefault(f => f.Length > 2 && f[2] == uid.ToString());
                if (entry != null)
                {
                    return Environment.MachineName + "\\" + entry[0];
                }
            }
            catch (IOException)
            {
            }
            return Environment.MachineName + "\\" + uid;
        }

        internal ClaimSet ToClaimSet()
        {
            var claims = new List<Claim>();
            if (User != null)
            {
                claims.Add(new Claim(ClaimTypes.Sid, User.Value, Rights.Identity));
                claims.Add(new Claim(ClaimTypes.Sid, User.Value, Rights.PossessProperty));
                claims.Add(new Claim(ClaimTypes.Name, Name, Rights.PossessProperty));
            }
            claims.AddRange(Groups.Select(g => new Claim(ClaimTypes.Sid, g.Value, Rights.PossessProperty)));
            return new DefaultClaimSet(ClaimSet.Windows, claims);
        }
    }

    public class ServiceSecurityContext
    {
        internal ServiceSecurityContext(AuthorizationContext authorizationContext, CallerIdentity identity)
        {
            AuthorizationContext = authorizationContext;
            WindowsIdentity = identity;
        }

        public AuthorizationContext AuthorizationContext { get; }
        public IIdentity PrimaryIdentity => WindowsIdentity;
        public CallerIdentity WindowsIdentity { get; }
        public bool IsAnonymous => !WindowsIdentity.IsAuthenticated;
    }

    public class ServiceAuthorizationManager
    {
        public virtual bool CheckAccess(OperationContext operationContext) => CheckAccessCore(operationContext);

        protected virtual bool CheckAccessCore(OperationContext operationContext) => true;
    }

    public sealed class UnknownMessageReceivedEventArgs : EventArgs
    {
        internal UnknownMessageReceivedEventArgs(Message message)
        {
            Message = message;
        }

        public Message Message { get; }
    }

    /// <summary>What one connection shares between its calls: caller, per-session instance, callback channels.</summary>
    internal sealed class Session
    {
        private readonly ConcurrentDictionary<Type, object> _callbacks = new ConcurrentDictionary<Type, object>();
        private readonly Lazy<ServiceSecurityContext> _securityContext;

        public Session(Connection connection, Binding binding, ServiceHostBase host, IEnumerable<IAuthorizationPolicy> policies)
        {
            Connection = connection;
            Binding = binding;
            Host = host;
            _securityContext = new Lazy<ServiceSecurityContext>(() =>
            {
                var caller = CallerIdentity.Of(connection.Peer);
                var callerClaims = caller.IsAuthenticated ? new[] { caller.ToClaimSet() } : Array.Empty<ClaimSet>();
                return new ServiceSecurityContext(PolicyEvaluation.Evaluate(callerClaims, policies), caller);
            });
        }

        public Connection Connection { get; }
        public Binding Binding { get; }
        public ServiceHostBase Host { get; }
        public object Instance { get; set; }
        public SemaphoreSlim InstanceLock { get; } = new SemaphoreSlim(1, 1);
        public ServiceSecurityContext SecurityContext => _securityContext.Value;

        public object GetCallbackChannel(Type contract)
            => _callbacks.GetOrAdd(contract, c => ChannelProxy.Create(c, new ServiceChannel(ContractDescription.GetContract(c), Binding, Connection)));
    }

    /// <summary>Runs the requests of one contract against the object that implements it.</summary>
    internal sealed class OperationDispatcher
    {
        private const string InternalError = "The server was unable to process the request due to an internal error. For more information about the error, either turn on IncludeExceptionDetailInFaults (either from ServiceBehaviorAttribute or from the <serviceDebug> configuration behavior) on the server in order to send the exception information back to the client, or turn on tracing as per the Microsoft .NET Framework SDK documentation and inspect the server trace logs.";

        private readonly Dictionary<string, OperationDescription> _operations;
        private readonly Func<Session, object> _instance;
        private readonly Func<Session, SemaphoreSlim> _instanceLock;

        public OperationDispatcher(ContractDescription contract, Func<Session, object> instance, Func<Session, SemaphoreSlim> instanceLock)
        {
            _operations = contract.Operations.GroupBy(o => o.Action).ToDictionary(g => g.Key, g => g.First());
            _instance = instance;
            _instanceLock = instanceLock;
        }

        public ServiceAuthorizationManager AuthorizationManager { get; set; }
        public Type ServiceType { get; set; }
        public bool PrincipalPermissions { get; set; }
        public ChannelDispatcher ChannelDispatcher { get; set; }
        public bool IncludeExceptionDetailInFaults { get; set; }
        public Action<Message> UnknownMessage { get; set; }
        public Action<object> Release { get; set; }

        public async Task HandleAsync(Frame request, Session session)
        {
            var oneWay = request.Kind == FrameKind.OneWay;
            var message = request.ToMessage();
            if (!_operations.TryGetValue(request.Action ?? string.Empty, out var operation))
            {
                UnknownMessage?.Invoke(message);
                await ReplyAsync(session, request, oneWay, new Frame
                {
                    Kind = FrameKind.Fault,
                    FaultCode = FaultCodes.ActionNotSupported,
                    FaultReason = $"The message with Action '{request.Action}' cannot be processed at the receiver, due to a ContractFilter mismatch at the EndpointDispatcher."
                }).ConfigureAwait(false);
                return;
            }

            var context = new OperationContext(session, message, oneWay);
            OperationContext.Current = context;
            SemaphoreSlim instanceLock = null;
            object instance = null;
            try
            {
                // UseWindowsGroups is enforced here by checking the [PrincipalPermission] demands
                // directly, and Thread.CurrentPrincipal is left as it was. WCF instead sets
                // Thread.CurrentPrincipal to a WindowsPrincipal for the caller and leaves those
                // demands to the runtime.
                if ((AuthorizationManager != null && !AuthorizationManager.CheckAccess(context))
                    || (PrincipalPermissions && !session.SecurityContext.WindowsIdentity.Meets(Demands(operation))))
                {
                    await ReplyAsync(session, request, oneWay, new Frame { Kind = FrameKind.Fault, FaultCode = FaultCodes.AccessDenied, FaultReason = "Access is denied." })
                        .ConfigureAwait(false);
                    return;
                }
                var quotas = session.Binding.Quotas;
                var parameters = operation.Method.GetParameters();
                var args = new object[parameters.Length];
                for (var i = 0; i < parameters.Length; i++)
                {
                    args[i] = i < request.Body.Count && request.Body[i] != null
                        ? Wire.Deserialize(parameters[i].ParameterType, request.Body[i], quotas, operation.MaxItemsInObjectGraph)
                        : parameters[i].ParameterType.IsValueType ? Activator.CreateInstance(parameters[i].ParameterType) : null;
                }

                instanceLock = _instanceLock(session);
                if (instanceLock != null)
                {
                    await instanceLock.WaitAsync().ConfigureAwait(false);
                }
                instance = _instance(session);
                object result;
                try
                {
                    result = operation.Method.Invoke(instance, args);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
                if (result is Task task)
                {
                    await task.ConfigureAwait(false);
                    result = operation.ResultType == null ? null : task.GetType().GetProperty("Result").GetValue(task);
                }
                var reply = new Frame { Kind = FrameKind.Reply };
                if (operation.ResultType != null)
                {
                    reply.Body.Add(Wire.Serialize(operation.ResultType, result, operation.MaxItemsInObjectGraph));
                }
                await ReplyAsync(session, request, oneWay, reply).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await FaultAsync(session, request, oneWay, operation, ex).ConfigureAwait(false);
            }
            finally
            {
                instanceLock?.Release();
                if (instance != null)
                {
                    Release?.Invoke(instance);
                }
            }
        }

        private IEnumerable<System.Security.Permissions.PrincipalPermissionAttribute> Demands(OperationDescription operation)
        {
            var demands = operation.Method.GetCustomAttributes<System.Security.Permissions.PrincipalPermissionAttribute>();
            if (ServiceType != null && operation.Method.DeclaringType.IsAssignableFrom(ServiceType))
            {
                var map = ServiceType.GetInterfaceMap(operation.Method.DeclaringType);
                var implementation = map.TargetMethods[Array.IndexOf(map.InterfaceMethods, operation.Method)];
                demands = demands.Concat(implementation.GetCustomAttributes<System.Security.Permissions.PrincipalPermissionAttribute>());
            }
            return demands;
        }

        /// <summary>
        /// The error handlers may replace the fault; an exception that is not a FaultException and that no handler
        /// reports as handled ends the session after the fault is sent.
        /// </summary>
        private async Task FaultAsync(Session session, Frame request, bool oneWay, OperationDescription operation, Exception error)
        {
            var handlers = ChannelDispatcher?.ErrorHandlers.ToList() ?? new List<IErrorHandler>();
            var faultMessage = error is FaultException faultException
                ? Message.CreateMessage(MessageVersion.Default, faultException.CreateMessageFault(), operation.Action)
                : null;
            var handled = false;
            try
            {
                foreach (var handler in handlers)
                {
                    handler.ProvideFault(error, MessageVersion.Default, ref faultMessage);
                }
                foreach (var handler in handlers)
                {
                    handled |= handler.HandleError(error);
                }
            }
            catch (Exception)
            {
                handled = false;
            }
            // With IncludeExceptionDetailInFaults on, this stub's fault carries only the
            // exception's message. WCF sends a FaultException<ExceptionDetail> that also holds the
            // exception type, stack trace and inner exceptions.
            var fault = faultMessage?.Fault
                        ?? new MessageFault(IncludeExceptionDetailInFaults ? error.Message : InternalError, FaultCodes.InternalServiceFault, null, null);
            try
            {
                await ReplyAsync(session, request, oneWay, Wire.Fault(request.Id, operation.Action, fault)).ConfigureAwait(false);
            }
            catch (CommunicationException)
            {
                // The caller is gone.
            }
            if (!(error is FaultException) && !handled)
            {
                session.Connection.Dispose();
            }
        }

        private static Task ReplyAsync(Session session, Frame request, bool oneWay, Frame reply)
        {
            if (oneWay)
            {
                return Task.CompletedTask;
            }
            reply.Id = request.Id;
            reply.Action ??= request.Action;
            return session.Connection.SendAsync(reply);
        }
    }
}
