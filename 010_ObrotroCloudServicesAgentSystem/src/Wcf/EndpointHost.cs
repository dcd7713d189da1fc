/*
 * Hosts one WCF service provider on a local named pipe, using Windows authentication and a
 * claims-based authorization policy. The non-generic base lets hosts of different contract types
 * share one list. Start builds a fresh ServiceHost and tries to open it until it opens, the token
 * is cancelled or the restart limit is reached. Stop closes the host with a timeout and aborts it
 * if closing fails, and Dispose aborts it. A cancellable provider is started once, and its
 * cancellation event stops the host.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentSystem.Contracts;
using System;
using System.Collections.Generic;
using System.IdentityModel.Policy;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentSystem.Wcf
{
    /// <summary>
    /// Exposes the path and lifetime calls that AgentSystemHost uses on every endpoint, whatever
    /// its contract type.
    /// </summary>
    internal abstract class EndpointHost : IDisposable
    {
        /// <summary>
        /// The named-pipe path of the endpoint, set once by the constructor.
        /// </summary>
        protected string ChannelServicePath;
        /// <summary>
        /// True only after an open attempt succeeds; it is reset to false at the start of each new
        /// attempt.
        /// </summary>
        public bool IsOpen { get; protected set; }

        public string ServicePath()
        {
            return ChannelServicePath;
        }

        public abstract Task Start(bool isRestart, CancellationToken cancellationToken);
        public abstract void Stop();
        public abstract void Stop(TimeSpan timeout);
        public abstract void Dispose();
    }

    /// <summary>
    /// T is the contract interface; it must carry ServiceContractAttribute, and the endpoint is
    /// added for typeof(T).
    /// </summary>
    internal sealed class EndpointHost<T> : EndpointHost where T : class
    {
        private readonly ILogContext _logContext;
        private readonly T _provider;
        private readonly ICancellableProvider _cancellableProvider;
        private readonly IContractClaims _claims;
        private ServiceHost _serviceHost;

        /// <summary>
        /// Set once, under _lockCancellation, before the cancellable provider is started.
        /// </summary>
        private bool _cancellationRegistered;

        /// <summary>
        /// Held while a ServiceHost is replaced and opened, so at most one Start rebuilds the host
        /// at a time.
        /// </summary>
        private readonly object _lockUpdate = new object();
        private readonly object _lockCancellation = new object();

        public EndpointHost(ILogContext logContext, T provider, string servicePath, IContractClaims claims, ICancellableProvider cancellableProvider = null)
        {
            if (logContext == null)
            {
                throw new ArgumentNullException(nameof(logContext));
            }

            if (provider == null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            if (servicePath == null)
            {
                throw new ArgumentNullException(nameof(servicePath));
            }

            if (claims == null)
            {
                throw new ArgumentNullException(nameof(claims));
            }

            // Checks the contract type T, not the provider's runtime type.
            if (!typeof(T).GetCustomAttributes(typeof(ServiceContractAttribute), true).Any())
            {
                throw new ArgumentException($"{nameof(provider)} must be annotated with {nameof(ServiceContractAttribute)}");
            }

            _logContext = logContext;
            _provider = provider;
            _cancellableProvider = provider as ICancellableProvider;
            ChannelServicePath = servicePath;
            _claims = claims;
            // A cancellableProvider passed in takes precedence over the value found by casting
            // the provider just above; otherwise that value is kept.
            _cancellableProvider = cancellableProvider ?? _cancellableProvider;
        }

        public override void Stop()
        {
            // Passes a zero timeout to Close.
            Stop(new TimeSpan());
        }

        public override void Stop(TimeSpan timeout)
        {
            _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Stopping.");

            // A missing or already closed host is skipped, but Stopping and Stopped are still
            // logged.
            if (_serviceHost != null && _serviceHost.State != CommunicationState.Closed)
            {
                try
                {
                    _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Closing.");
                    _serviceHost.Close(timeout);
                    _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Closed.");
                }
                catch (Exception ex)
                {
                    _logContext.Log.Warning("EndpointHost<{0}> : Closing failed. : {1}", typeof(T), ex);
                    _logContext.Log.Warning($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Aborting.");
                    // Abort ends the host at once, so a failed close, including a timeout, still
                    // releases the pipe.
                    _serviceHost.Abort();
                    _logContext.Log.Warning($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Aborted.");
                }
            }

            _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Stopped.");
        }

        /// <summary>
        /// Takes _lockUpdate without blocking. A restart gives up as soon as the lock is busy,
        /// while a first start keeps retrying.
        /// </summary>
        public override async Task Start(bool isRestart, CancellationToken cancellationToken)
        {
            _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Start Requested. Is restart: {isRestart}");

            // The unlocked check skips the lock on later calls, and the check inside the lock
            // makes sure only one caller registers the handler and starts the provider.
            if (_cancellableProvider != null && !_cancellationRegistered)
            {
                bool registerCancellation = false;

                lock (_lockCancellation)
                {
                    if (!_cancellationRegistered)
                    {
                        _cancellationRegistered = true;

                        // When the provider marks itself for cancellation, the host is closed with
                        // a one-second timeout.
                        _cancellableProvider.OnMarkedForCancellation += (s, e) => Stop(TimeSpan.FromSeconds(1));

                        registerCancellation = true;
                    }
                }

                if (registerCancellation)
                {
                    try
                    {
                        // The flag is already set, so a later Start does not call StartAsync
                        // again, even if this call throws.
                        await _cancellableProvider.StartAsync(cancellationToken).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        _logContext.Log.Information("EndpointHost<{0}> : Unable to start cancellable provider. : {1}", typeof(T), ex);
                        throw;
                    }
                }
            }

            // A restart makes 15 attempts, numbered 0 to 14. A first start has no practical limit
            // and ends only when the host opens or the token is cancelled.
            int maxRetryAttempts = isRestart ? 15 : int.MaxValue;
            
            int attempt = 0;

            while (attempt < maxRetryAttempts)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Canceled.");
                    return;
                }

                // A first start always uses 1 s. A restart uses 1 s for attempts 0 to 9 and 5 s
                // for attempts 10 to 14.
                TimeSpan openTimeout = TimeSpan.FromSeconds(attempt < 10 || !isRestart ? 1 : 5);

                // Each attempt is paced to last at least openTimeout. For example, if the open
                // fails after 0.3 s with a 1 s timeout, the loop waits another 0.7 s.
                DateTime next = DateTime.UtcNow + openTimeout;

                if (Monitor.TryEnter(_lockUpdate))
                {
                    try
                    {
                        IsOpen = false;
                        if (_serviceHost != null)
                        {
                            // A closed or faulted ServiceHost cannot be opened again, so each
                            // attempt aborts the old host and builds a new one.
                            _serviceHost.Abort();
                            _serviceHost = null;
                        }

                        _serviceHost = _provider.GetType() == typeof(IRecoveryCmdProvider) 
                            ? BuildServiceHost(InstanceContextMode.PerCall, ConcurrencyMode.Multiple) 
                            : BuildServiceHost();

                         _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Starting.");

                        _serviceHost.Open(openTimeout);
                        if (_serviceHost.State == CommunicationState.Opened)
                        {
                            _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Attempt:{attempt} Start succeeded");

                            IsOpen = true;
                            // Leaving the try block here still runs the finally block, which
                            // releases the lock.
                            break;
                        }
                    }
                    catch (TimeoutException ex)
                    {
                        _logContext.Log.Warning("EndpointHost<{0}> : Attempt:{1} Timed out while opening the WCF connection : {2}", typeof(T), attempt, ex);
                    }
                    catch (Exception ex)
                    {
                        _logContext.Log.Error("EndpointHost<{0}> : Attempt:{1} An unexpected exception occurred while opening the WCF connection : {2}", typeof(T), attempt, ex);
                    }
                    finally
                    {
                        Monitor.Exit(_lockUpdate);
                    }
                }
                else
                {
                    // A first start that finds the lock busy simply waits and tries again.
                    if (isRestart)
                    {
                        _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Unable to acquire lock. Exiting..");
                        return;
                    }
                }

                try
                {
                    TimeSpan delayTimeSpan = next - DateTime.UtcNow;
                    if (delayTimeSpan <= TimeSpan.Zero)
                    {
                        await Task.Yield();
                    }
                    else
                    {
                        // Cancellation during the wait is caught below; the loop then counts the
                        // attempt and returns at the cancellation check at the top.
                        await Task.Delay(delayTimeSpan, cancellationToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Canceled.");
                }

                attempt++;
            }

            // True only when the loop ran out of attempts; a successful open breaks out earlier
            // with attempt below the limit.
            if (attempt == maxRetryAttempts)
            {
                _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Failed to recreate after {attempt} attempts.");
            }
        }

        /// <summary>
        /// Both modes default to Single, which matches the single provider instance passed to the
        /// ServiceHost constructor.
        /// </summary>
        private ServiceHost BuildServiceHost(InstanceContextMode instanceMode = InstanceContextMode.Single,
            ConcurrencyMode concurrencyMode = ConcurrencyMode.Single)
        {
            var uriBuilder = new UriBuilder
            {
                Scheme = "net.pipe",
                Host = "localhost",
                Path = ChannelServicePath
            };

            var serviceHost = new ServiceHost(_provider);
            var serviceBehavior = serviceHost.Description.Behaviors.Find<ServiceBehaviorAttribute>();
            serviceBehavior.InstanceContextMode = instanceMode;
            serviceBehavior.ConcurrencyMode = concurrencyMode;

            // Requests are authorized by the claims given to this endpoint, checked by the custom
            // manager, and callers are authenticated with Windows credentials and mapped to
            // Windows groups.
            serviceHost.Authorization.ExternalAuthorizationPolicies =
                new List<IAuthorizationPolicy> { new CustomAuthorizationPolicy(_claims) }.AsReadOnly();
            serviceHost.Authorization.ServiceAuthorizationManager = new CustomAuthorizationManager(_logContext);
            serviceHost.Authentication.AuthenticationSchemes = AuthenticationSchemes.IntegratedWindowsAuthentication;
            serviceHost.Authorization.PrincipalPermissionMode = PrincipalPermissionMode.UseWindowsGroups;

            // Transport security over the named pipe, five-minute send and receive timeouts, and
            // message and buffer sizes raised to int.MaxValue.
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport)
            {
                SendTimeout = TimeSpan.FromMinutes(5),
                ReceiveTimeout = TimeSpan.FromMinutes(5),
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue
            };

            // Increase data limits
            binding.ReaderQuotas.MaxDepth = 64;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = 4096;
            binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;

            serviceHost.AddServiceEndpoint(typeof(T), binding, uriBuilder.Uri);

            // Each lifetime event of the new host is logged with the contract type.
            serviceHost.Closed        += (s, e) => _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Closed.");
            serviceHost.Closing       += (s, e) => _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Closing.");
            serviceHost.Faulted       += (s, e) => _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Faulted.");
            serviceHost.Opened        += (s, e) => _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Opened.");
            serviceHost.Opening       += (s, e) => _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : Opening.");
            serviceHost.UnknownMessageReceived += (s, e) => _logContext.Log.Information($"{nameof(EndpointHost<T>)}<{typeof(T)}> : UnknownMessageReceived.");

            return serviceHost;
        }

        public override void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Aborts without a graceful close and clears the reference, so a later Stop finds no host
        /// and only logs.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(!disposing) 
            { 
                return;
            }

            if (_serviceHost != null)
            {
                _serviceHost.Abort();
                _serviceHost = null;
            }
        }
    }
}
