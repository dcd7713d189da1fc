/*
 * Hosts one service object as a WCF endpoint on a local named pipe for the contract TContract. The
 * endpoint is secured with Windows transport security, Windows-group principals, and a custom
 * authorization policy and manager. HostEndpointAsync builds and opens a ServiceHost, retrying
 * after an interval read from RegistryHelper until opening succeeds or cancellation is requested;
 * CloseEndpoint and Dispose tear it down. The _host field is the shared state: HostEndpointAsync
 * does nothing while it is set, and CloseEndpoint clears it, so hosting can start again after a
 * close. ServicePath and the timeout properties must be set before HostEndpointAsync runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentWatchDog.Properties;
using RegistryHelper = Obrotro.CloudServices.AgentFoundation.Common.Registry.RegistryHelper;

namespace Obrotro.CloudServices.AgentWatchDog.ServiceBus
{
    //
    // Summary:
    //     Controller in charge of hosting a given named pipe endpoint
    //
    // Type parameters:
    //   TContract:
    //     Type of contract it will host.
    public sealed class NamedPipeHostController<TContract> : IController, IDisposable
    {
        /// <summary>
        /// Null until hosting starts and again after CloseEndpoint. A host that failed to open is
        /// aborted but stays assigned until the next retry replaces it.
        /// </summary>
        private ServiceHost _host;
        /// <summary>
        /// Makes Dispose close the endpoint at most once.
        /// </summary>
        private bool _disposed;
        private readonly ILogContext _trace;

        /// <summary>
        /// Handed to a new CustomAuthorizationPolicy each time a host is built.
        /// </summary>
        private readonly IContractClaims _claims;

        //
        // Summary:
        //     Create an instance of NamedPipeHostController<TContract>
        //
        // Parameters:
        //   service:
        //     Service impleemntation used to handle calls
        //
        //   traceSource:
        //     Trace source used for logging
        //
        // Exceptions:
        //   T:System.ArgumentNullException:
        //     If service is null
        //
        //   T:System.InvalidOperationException:
        //     If service type doesn't implement the contract
        public NamedPipeHostController(object service, ILogContext traceSource, IContractClaims claims)
        {
            if (service == null)
            {
                throw new ArgumentNullException("service");
            }
            // TContract must be an interface the service type implements, inherited ones included,
            // because GetInterfaces lists only interfaces.
            if (!service.GetType().GetInterfaces().Contains(typeof(TContract)))
            {
                throw new InvalidOperationException(string.Format(Resources.ServiceTypeNeedsContract, service, typeof(TContract)));
            }
            HostedService = service;
            _trace = traceSource;
            _claims = claims;
        }

        //
        // Summary:
        //     Gets or sets the Named Pipe endpoint path
        public string ServicePath { get; set; }

        //
        // Summary:
        //     Gets or sets the send timeout when calling the named pipe host
        public int SendTimeoutInMinutes { get; set; }

        //
        // Summary:
        //     Gets or sets the receive timeout when calling the named pipe host
        public int ReceiveTimeoutInMinutes { get; set; }

        //
        // Summary:
        //     Gets a value indicating whether the named pipe endpoint has been opened and is
        //     listening
        public bool IsConnected { get; private set; }

        //
        // Summary:
        //     Gets a value indicating whether this instance will be checked for status
        public bool ShouldMonitor { get; }

        //
        // Summary:
        //     Gets a value containing the endpoints to be monitored.
        public IEnumerable<string> MonitoringEndpoints => Array.Empty<string>();

        //
        // Summary:
        //     Gets the service instance hosted
        public object HostedService { get; }

        //
        // Summary:
        //     Create a named pipe host listening for the given contract
        //
        // Parameters:
        //   cancellation:
        //     Cancellation token
        //
        // Returns:
        //     Task
        public async Task HostEndpointAsync(System.Threading.CancellationToken cancellation)
        {
            // An existing host is left as is, so a repeated call does not open a second listener
            // on the same pipe.
            if (_host != null)
            {
                return;
            }
            // Loops until Open succeeds. Each failure aborts the host, logs it and waits before
            // rebuilding from scratch; cancellation during that wait throws out of this method
            // with IsConnected still false.
            bool opened = false;
            do
            {
                try
                {
                    _host = new ServiceHost(HostedService);
                    ServiceBehaviorAttribute behavior = _host.Description.Behaviors.Find<ServiceBehaviorAttribute>();
                    // WCF can host an already created instance only in Single mode. Multiple lets
                    // calls run concurrently on that one object, so the hosted service must handle
                    // concurrent calls itself.
                    behavior.InstanceContextMode = InstanceContextMode.Single;
                    behavior.ConcurrencyMode = ConcurrencyMode.Multiple;

                    var policies = new List<System.IdentityModel.Policy.IAuthorizationPolicy>() { new CustomAuthorizationPolicy(_claims) };

                    // Authorization and authentication are set before Open, since a host's
                    // description cannot be changed once it is opened.
                    this._host.Authorization.ExternalAuthorizationPolicies = policies.AsReadOnly();
                    this._host.Authorization.ServiceAuthorizationManager = new CustomAuthorizationManager(this._trace);
                    this._host.Authentication.AuthenticationSchemes = AuthenticationSchemes.IntegratedWindowsAuthentication;
                    // Callers' Windows groups become their roles, so role checks inside the
                    // service see the caller's group memberships.
                    this._host.Authorization.PrincipalPermissionMode = PrincipalPermissionMode.UseWindowsGroups;

                    _trace.Log.Information("Starting On Premise WCF interface " + ServicePath);
                    // Transport mode secures the pipe with Windows credentials.
                    var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport);
                    // Allows messages of up to 2,000,000,000 bytes. Reader quotas are lifted to
                    // int.MaxValue except nesting depth (64) and bytes per read (4096).
                    binding.MaxReceivedMessageSize = 2000000000L;
                    binding.ReaderQuotas.MaxDepth = 64;
                    binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                    binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                    binding.ReaderQuotas.MaxBytesPerRead = 4096;
                    binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;

                    // Only values above one minute are applied, and 0 or 1 keep the binding's
                    // default. For example, 5 sets a 5-minute timeout, while 1 changes nothing.
                    if (SendTimeoutInMinutes > 1)
                    {
                        binding.SendTimeout = TimeSpan.FromMinutes(SendTimeoutInMinutes);
                    }

                    if (ReceiveTimeoutInMinutes > 1)
                    {
                        binding.ReceiveTimeout = TimeSpan.FromMinutes(ReceiveTimeoutInMinutes);
                    }

                    _host.AddServiceEndpoint(typeof(TContract), binding, new Uri(new Uri("net.pipe://localhost"), ServicePath));
                    // These handlers only log the host's lifecycle transitions, tagged with the
                    // contract type.
                    this._host.Closed += delegate (object s, EventArgs e)
                    {
                        _trace.Log.Information($"EndpointHost<{typeof(TContract)}> : Closed.");
                    };
                    this._host.Closing += delegate (object s, EventArgs e)
                    {
                        _trace.Log.Information($"EndpointHost<{typeof(TContract)}> : Closing.");
                    };
                    this._host.Faulted += delegate (object s, EventArgs e)
                    {
                        _trace.Log.Information($"EndpointHost<{typeof(TContract)}> : Faulted.");
                    };
                    this._host.Opened += delegate (object s, EventArgs e)
                    {
                        _trace.Log.Information($"EndpointHost<{typeof(TContract)}> : Opened.");
                    };
                    this._host.Opening += delegate (object s, EventArgs e)
                    {
                        _trace.Log.Information($"EndpointHost<{typeof(TContract)}> : Opening.");
                    };
                    this._host.UnknownMessageReceived += delegate (object s, UnknownMessageReceivedEventArgs e)
                    {
                        _trace.Log.Information($"EndpointHost<{typeof(TContract)}> : UnknownMessageReceived.");
                    };

                    // Open blocks until the listener is up. Any exception from here or from the
                    // setup above is handled by the catch.
                    _host.Open();
                    _trace.Log.Information("Started On Premise WCF interface " + ServicePath);
                    opened = true;
                }
                catch (Exception ex)
                {
                    if (!opened)
                    {
                        // Aborting releases the partly built host before the next iteration
                        // replaces it.
                        _host?.Abort();
                    }
                    _trace.Log.Critical(Resources.AgentFoundationServiceBusError + ex?.ToString());
                }
                if (!opened)
                {
                    _trace.Log.Information($"Waiting {RegistryHelper.LocalHostIntervalInMinutes.TotalMinutes} minutes before retrying");
                    // The delay sits outside the try block, so a cancellation is not swallowed by
                    // the catch and instead ends the retry loop.
                    await Task.Delay(RegistryHelper.LocalHostIntervalInMinutes, cancellation).ConfigureAwait(continueOnCapturedContext: false);
                }
            } while (!opened);
            // Set only after a successful open.
            IsConnected = true;
        }

        //
        // Summary:
        //     CLose host endpoint
        //
        // Parameters:
        //   timeout:
        //     Close timeout
        public void CloseEndpoint(TimeSpan timeout)
        {
            if (_host == null)
            {
                return;
            }
            bool closed = false;
            try
            {
                // A faulted host cannot be closed gracefully, so it is aborted instead.
                if (_host.State == CommunicationState.Faulted)
                {
                    _host.Abort();
                }
                else
                {
                    // Close waits up to timeout for the host to shut down and throws
                    // TimeoutException when the time runs out.
                    _host.Close(timeout);
                }
                closed = true;
                _host = null;
            }
            catch (TimeoutException tex)
            {
                _trace.Log.Critical(string.Format(Resources.TimeoutStopingService, tex));
            }
            catch (Exception ex)
            {
                _trace.Log.Critical(string.Format(Resources.HostingStopError, ex));
            }
            finally
            {
                // On a failed close the host is aborted and cleared, so the field ends up null and
                // hosting can start again.
                if (!closed)
                {
                    _host.Abort();
                    _host = null;
                }
            }
        }

        //
        // Summary:
        //     Dispose this instance
        public void Dispose()
        {
            Dispose(disposing: true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _disposed = true;
                // default(TimeSpan) is zero, so Close gets no waiting time. If it times out, the
                // error is logged and the finally block aborts the host.
                CloseEndpoint(default(TimeSpan));
            }
        }
    }
}
