/*
 * Sends one payload to each configured logging service and combines their outcomes into one
 * boolean. The constructor keeps only the services whose settings are present, so the client array
 * can hold zero, one or two entries. SendAsync starts every send without awaiting, so they run
 * concurrently, and then awaits each in turn. A false result or an exception counts as failure,
 * but a cancellation does not. Disposal is passed on to each client that is disposable.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.IdentityManagement.Logging.Diagnostics
{
    /// <summary>
    /// Sends data to all configured logging services.
    /// </summary>
    internal sealed class LoggingServiceClient : Disposable, ILoggingServiceClient
    {
        private readonly ILoggingServiceClient[] _clients;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sumoLogicLoggingServiceUri">The logging service uri.</param>
        /// <param name="splunkLoggingServiceUri">The splunk logging service uri.</param>
        /// <param name="splunkLoggingServiceToken">The splunk logging service token.</param>
        /// <param name="settings">Retry settings.</param>
        public LoggingServiceClient(string sumoLogicLoggingServiceUri, string splunkLoggingServiceUri, string splunkLoggingServiceToken, RetrySettings settings)
        {
            // A Splunk client needs both a uri and a token. A missing value yields null, which the
            // Where filter drops, so later loops never see null entries.
            _clients = new ILoggingServiceClient[]
            {
                !string.IsNullOrEmpty(sumoLogicLoggingServiceUri) ? new SumoLogicLoggingServiceClient(sumoLogicLoggingServiceUri, settings) : null,
                !string.IsNullOrEmpty(splunkLoggingServiceUri) && !string.IsNullOrEmpty(splunkLoggingServiceToken) ? new SplunkLoggingServiceClient(splunkLoggingServiceUri, splunkLoggingServiceToken, settings) : null,
            }.Where(x => x != null).ToArray();
        }

        /// <summary>
        /// Sends serialized data to logging service. Retrys with interval, if failed.
        /// </summary>
        /// <param name="content">Data to beSent.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>True, if data was successfully sent.</returns>
        public async Task<bool> SendAsync(string content, CancellationToken cancellationToken)
        {
            CheckDisposed();

            // Slots stay aligned with _clients by index, so the second loop can name the client
            // behind each task. A slot stays null when starting that send threw.
            Task<bool>[] sendTasks = new Task<bool>[_clients.Length];
            bool overallSuccess = true;

            for (int i = 0; i < _clients.Length; ++i)
            {
                ILoggingServiceClient client = _clients[i];
                try
                {
                    // The task is not awaited here, so every send starts before any is waited on.
                    sendTasks[i] = client.SendAsync(content, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // The cancellation is traced but leaves overallSuccess unchanged.
                    System.Diagnostics.Trace.WriteLine($"{GetType().Name}: {client.GetType().Name}.SendAsync call cancelled.");
                }
                catch (Exception ex)
                {
                    overallSuccess = false;
                    System.Diagnostics.Trace.WriteLine($"{GetType().Name}: {client.GetType().Name}.SendAsync call failed. Exception={ex}");
                }
            }

            for (int i = 0; i < sendTasks.Length; ++i)
            {
                Task<bool> sendTask = sendTasks[i];
                // A null slot means the start already threw or was cancelled, which the first loop
                // handled.
                if (sendTask != null)
                {
                    try
                    {
                        // Awaiting in order still collects every result, because all tasks are
                        // already running.
                        if (!await sendTask.ConfigureAwait(false))
                        {
                            overallSuccess = false;
                            System.Diagnostics.Trace.WriteLine($"{GetType().Name}: {_clients[i].GetType().Name}.SendAsync returned false.");
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        System.Diagnostics.Trace.WriteLine($"{GetType().Name}: {_clients[i].GetType().Name}.SendAsync await cancelled.");
                    }
                    catch (Exception ex)
                    {
                        overallSuccess = false;
                        System.Diagnostics.Trace.WriteLine($"{GetType().Name}: {_clients[i].GetType().Name}.SendAsync await failed. Exception={ex}");
                    }
                }
            }

            // True when every client succeeded or was cancelled, and also when no client is
            // configured.
            return overallSuccess;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected override void DisposeCore(bool disposing)
        {
            if (disposing)
            {
                // OfType skips clients that are not disposable.
                foreach (IDisposable client in _clients.OfType<IDisposable>())
                {
                    client.Dispose();
                }
            }
        }
    }
}
