/*
 * Periodically reports, through the event logger, whether one controller's monitored endpoint is
 * connected. Start launches DoWork on the thread pool. DoWork first waits
 * IntervalBeforeFirstStatusCheck, then checks every IntervalBeforeNextStatusCheck until the token
 * is cancelled. Each pass takes the first monitoring endpoint, asks the controller whether it is
 * connected and writes a connected or unable-to-connect event. It adds the default proxy address
 * when the adapter reports the address is not bypassed. DoWork sets and clears the _isStarted
 * flag, which keeps Start from launching a second loop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentWatchDog.Logging;
using Obrotro.CloudServices.AgentWatchDog.ServiceBus;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.Wcf
{
    public class ServiceEndpointStatusChecker
    {
        private readonly IController _controller;
        private readonly ILogContext _logContext;
        private readonly IEventLogger _eventLogger;
        private readonly IAgentWatchDogSettings _settings;
        private readonly IWebRequestAdapter _webRequestAdapter;
        /// <summary>
        /// The token is fixed at construction, so once it is cancelled, Start refuses for the life
        /// of the instance.
        /// </summary>
        private readonly CancellationToken _cancellation;

        private bool _isStarted;

        public ServiceEndpointStatusChecker(IController controller, ILogContext logContext, IAgentWatchDogSettings settings, IWebRequestAdapter webRequestAdapter, IEventLogger eventLogger, CancellationToken cancellation)
        {
            _controller = controller;
            _logContext = logContext;
            _settings = settings;
            _webRequestAdapter = webRequestAdapter;
            _eventLogger = eventLogger;
            _cancellation = cancellation;
        }

        public void Start()
        {
            _logContext.Log.Information($"ServiceEndpointStatusChecker : Starting.");
            if (_cancellation.IsCancellationRequested || _isStarted)
            {
                _logContext.Log.Information($"ServiceEndpointStatusChecker : Cancellation requested or already started.");
                return;
            }

            try
            {
                // The returned task is neither awaited nor kept; Start returns at once, and
                // exceptions leaving DoWork are not seen here.
                Task.Run(() => DoWork(_cancellation), _cancellation);
            }
            catch (TaskCanceledException)
            {
                _logContext.Log.Information($"ServiceEndpointStatusChecker : Task cancelled.");
            }
        }

        private async Task DoWork(CancellationToken cancellationToken)
        {
            _isStarted = true;

            try
            {
                _logContext.Log.Information($"ServiceEndpointStatusChecker : Waiting before checking initial status.");
                await Task.Delay(_settings.IntervalBeforeFirstStatusCheck, cancellationToken).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                _logContext.Log.Information($"ServiceEndpointStatusChecker : Task cancelled.");
                return;
            }

            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // ShouldMonitor is read on every pass, so a controller can pause reporting
                    // without stopping the loop; false just skips to the delay.
                    if (_controller.ShouldMonitor)
                    {
                        _logContext.Log.Information($"ServiceEndpointStatusChecker : Checking status.");
                        var uriString = new Lazy<string>(() => _controller.MonitoringEndpoints.FirstOrDefault());

                        // A null or empty endpoint list still produces an unable-to-connect event,
                        // with an empty address and no proxy.
                        if (_controller?.MonitoringEndpoints == null || !_controller.MonitoringEndpoints.Any())
                        {
                            this.WriteUnableToConnectLog(string.Empty);
                        }
                        else if (_controller.IsConnected)
                        {
                            this.WriteConnectedLog(uriString.Value, GetProxiedAddress(uriString.Value));
                        }
                        else
                        {
                            this.WriteUnableToConnectLog(uriString.Value, GetProxiedAddress(uriString.Value));
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    _logContext.Log.Information($"ServiceEndpointStatusChecker : Task cancelled.");
                    // TaskCanceledException derives from OperationCanceledException, so it has to
                    // be caught first; both end the loop.
                    break;
                }
                catch (OperationCanceledException)
                {
                    _logContext.Log.Information($"ServiceEndpointStatusChecker : Task cancelled.");
                    break;
                }
                catch (Exception e)
                {
                    // Any other exception is logged, and the loop carries on to the next delay.
                    _logContext.Log.Error("ServiceEndpointStatusChecker : An unexpected exception occurred : {0}", e);
                }

                await Task.Delay(_settings.IntervalBeforeNextStatusCheck, cancellationToken).ConfigureAwait(false);
            }

            _isStarted = false;
        }

        /// <summary>
        /// Null, relative or unparsable strings all yield null: "relative/path" fails the absolute
        /// parse in ToUri, and the null then selects the event overload without a proxy.
        /// </summary>
        private string GetProxiedAddress(string uriString)
        {
            if (uriString == null)
            {
                return null;
            }

            try
            {
                return this.GetProxiedAddress(ToUri(uriString));
            }
            catch
            {
                return null;
            }
        }

        private string GetProxiedAddress(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }

            // When the default proxy is bypassed for this address, there is no proxy to report.
            if (_webRequestAdapter.IsDefaultProxyBypassed(uri))
            {
                return null;
            }

            try
            {
                // Any failure while resolving the proxy is swallowed and treated as no proxy.
                return ToString(_webRequestAdapter.GetDefaultProxiedUri(uri));
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// A null proxy address selects the one-argument ConnectedToMessagingService overload.
        /// </summary>
        private void WriteConnectedLog(string messagingUriString, string webProxyAddress = null)
        {
            if (webProxyAddress == null)
            {
                _eventLogger.ConnectedToMessagingService(messagingUriString);
            }
            else
            {
                _eventLogger.ConnectedToMessagingService(messagingUriString, webProxyAddress);
            }
        }

        private void WriteUnableToConnectLog(string messagingUriString, string webProxyAddress = null)
        {
            if (webProxyAddress == null)
            {
                _eventLogger.UnableToConnectToMessagingService(messagingUriString);
            }
            else
            {
                _eventLogger.UnableToConnectToMessagingService(messagingUriString, webProxyAddress);
            }
        }

        /// <summary>
        /// Returns null rather than throwing for strings that are not absolute URIs.
        /// </summary>
        private static Uri ToUri(string str) => Uri.TryCreate(str, UriKind.Absolute, out Uri uri) ? uri : null;

        private static string ToString(Uri uri) => uri?.ToString();
    }
}
