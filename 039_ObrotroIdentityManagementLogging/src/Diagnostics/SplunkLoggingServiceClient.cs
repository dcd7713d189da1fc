using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.IdentityManagement.Logging.Diagnostics
{
    /// <summary>
    /// Sends data to the Splunk logging service.
    /// </summary>
    internal sealed class SplunkLoggingServiceClient : Disposable, ILoggingServiceClient
    {
        private readonly Uri _loggingServiceUri;
        private readonly RetrySettings _settings;
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="uri">The logging service uri.</param>
        /// <param name="token">The logging service token.</param>
        /// <param name="settings">Retry settings.</param>
        public SplunkLoggingServiceClient(string uri, string token, RetrySettings settings)
        {
            _loggingServiceUri = new Uri(uri);
            _settings = new RetrySettings(settings);
            _httpClient = new HttpClient();
            // Every request carries the header "Authorization: Splunk <token>".
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Splunk", token);
        }

        /// <summary>
        /// Sends serialized data to logging service. Retrys with interval, if failed.
        /// </summary>
        /// <param name="content">Data to be SplunkPushed.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>True, if data was successfully sent.</returns>
        public async Task<bool> SendAsync(string content, CancellationToken cancellationToken)
        {
            CheckDisposed();

            int attempts = 0;
            bool success = false;

            // The initial delay runs on every send, not just the first.
            await Task.Delay(_settings.InitialDelay, cancellationToken).ConfigureAwait(false);
            // RetryCount is the total number of attempts, so zero means no request is made and the
            // result is false.
            while (!cancellationToken.IsCancellationRequested && attempts < _settings.RetryCount && !success)
            {
                try
                {
                    // Secrets are scrubbed on every attempt before the content leaves the process.
                    using (var response = await _httpClient.PostAsync(_loggingServiceUri, new StringContent(Scrubber.ScrubSecrets(content)), cancellationToken).ConfigureAwait(false))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            success = true;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                }

                // Cancellation during this delay throws instead of returning false; the aggregate
                // client catches it.
                await Task.Delay(_settings.Interval, cancellationToken).ConfigureAwait(false);
                attempts++;
            }

            return success;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected override void DisposeCore(bool disposing)
        {
            if (disposing)
            {
                _httpClient.Dispose();
            }
        }
    }
}
