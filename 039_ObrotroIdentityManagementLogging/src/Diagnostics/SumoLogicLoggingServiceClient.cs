using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.IdentityManagement.Logging.Diagnostics
{
    /// <summary>
    /// Sends data to the Sumo Logic logging service.
    /// </summary>
    internal sealed class SumoLogicLoggingServiceClient : Disposable, ILoggingServiceClient
    {
        private readonly Uri _loggingServiceUri;
        private readonly RetrySettings _settings;
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="uri">The logging service uri.</param>
        /// <param name="settings">Retry settings.</param>
        public SumoLogicLoggingServiceClient(string uri, RetrySettings settings)
        {
            _loggingServiceUri = new Uri(uri);
            _settings = new RetrySettings(settings);
            _httpClient = new HttpClient();
        }

        /// <summary>
        /// Sends serialized data to logging service. Retrys with interval, if failed.
        /// </summary>
        /// <param name="content">Data to be SumoLogicPushed.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>True, if data was successfully sent.</returns>
        public async Task<bool> SendAsync(string content, CancellationToken cancellationToken)
        {
            CheckDisposed();

            int attempts = 0;
            bool success = false;

            // Every send first waits InitialDelay, 1 second by default, even when the first
            // attempt will succeed.
            await Task.Delay(_settings.InitialDelay, cancellationToken).ConfigureAwait(false);
            // Cancellation is checked only between attempts; a request already sent ends through
            // the token passed to PostAsync.
            while (!cancellationToken.IsCancellationRequested && attempts < _settings.RetryCount && !success)
            {
                try
                {
                    // The response is disposed on every attempt so connections go back to the
                    // pool.
                    using (var response = await _httpClient.PostAsync(_loggingServiceUri, new StringContent(Scrubber.ScrubSecrets(content)), cancellationToken).ConfigureAwait(false))
                    {
                        // Only a 2xx status counts as delivered; any other status goes to the
                        // retry delay.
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

                // The wait also runs after the last failed attempt, adding one Interval before
                // false is returned.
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
