using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.CustomMetrics
{
    /// <summary>
    /// This class sends custom metrics to ObrotroLogging
    /// The most convenient way to send metrics is to instantiate this class then
    /// follow the pattern of this below
    ///  
    ///         var metricSender = new CustomMetricSender(TimeSpan.FromMinutes(X), LOGGER, MessageBrokerMetricStore.Instance);
    ///         AppDomain.CurrentDomain.ProcessExit += (sender, evt) => metricSender.Stop();
    ///         var tokenSourceForMetricSender = new CancellationTokenSource();
    ///         var taskRunner = TaskRunner.StartContinuousTask(async cancel => await metricSender.Start(tokenSourceForMetricSender.Token));
    /// </summary>
    public class CustomMetricSender : ICustomMetricSender
    {
        private readonly TimeSpan _sendInterval;
        private readonly ILogger _logger;
        private readonly IMetricStore _metricDataToSend;
        private bool _stopSending;

        /// <summary>
        /// The sender does not own the store; it only reads, logs and resets it, and other code
        /// keeps incrementing it between sends.
        /// </summary>
        public CustomMetricSender(TimeSpan sendInterval, ILogger logger, IMetricStore metricDataToSend)
        {
            _sendInterval = sendInterval;
            _logger = logger;
            _metricDataToSend = metricDataToSend;
        }

        public event EventHandler OnMetricsSent;
        public event EventHandler OnBeforeMetricsSend;


        public async Task Start(CancellationToken cancel)
        {
            // Each pass waits a full interval before sending, so the first line is written one
            // interval after Start, and a Stop call is only seen after the current wait ends.
            while (!cancel.IsCancellationRequested && !_stopSending)
            {
                try
                {
                    await Task.Delay(_sendInterval, cancel);
                    // Raised before the empty check, so handlers run every interval, even when
                    // nothing is logged afterwards.
                    OnBeforeMetricsSend?.Invoke(this, EventArgs.Empty);

                    if (_metricDataToSend.IsEmpty())
                    {
                        // don't log an empty metric JSON, because it will make ELK and other log consumers scream
                        continue;
                    }
                    
                    // Increments made between ToLogLine and Reset are cleared without being
                    // logged.
                    _logger.Information(_metricDataToSend.ToLogLine());
                    _metricDataToSend.Reset();
                    OnMetricsSent?.Invoke(this, EventArgs.Empty);
                }
                catch (TaskCanceledException)
                {
                    _stopSending = true;
                }
                catch (Exception ex)
                {
                    _logger.Error("Cannot send metrics: {0}", ex.Message);
                }
            }
        }

        public void Stop()
        {
            _stopSending = true;
        }
    }
}
