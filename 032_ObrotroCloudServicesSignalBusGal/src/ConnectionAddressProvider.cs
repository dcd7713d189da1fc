/*
 * Fetches the messaging connection address over HTTP. It builds a "<customer>/connecturl" URL on
 * the base address and signs that exact URL with an auth header computed from the credentials. It
 * then sends a GET and reads MessagingConnectUrl from the JSON body. A non-success status yields
 * null instead of an exception. The constructor rejects null arguments, so the method can use both
 * fields unchecked.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.SignalBus.Galnozo.Auth;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public sealed class ConnectionAddressProvider : IConnectionAddressProvider
    {
        private readonly string _baseAddress;
        private readonly CwsAuthCredentials _credentials;

        public ConnectionAddressProvider(string baseAddress, CwsAuthCredentials credentials)
        {
            if (baseAddress == null)
            {
                throw new ArgumentNullException(nameof(baseAddress));
            }

            if (credentials == null)
            {
                throw new ArgumentNullException(nameof(credentials));
            }

            this._baseAddress = baseAddress;
            this._credentials = credentials;
        }

        public async Task<string> GetConnectionAddressAsync(CancellationToken cancellationToken)
        {
            // Setting Path replaces any path already in the base address but keeps its scheme,
            // host and port.
            var connectUrlBuilder = new UriBuilder(new Uri(this._baseAddress)) { Path = this._credentials.Customer + "/connecturl" };
            var connectUrl = connectUrlBuilder.Uri;
            // The header is computed for this URL, so the signature must be rebuilt whenever the
            // URL changes.
            var header = CwsAuthentication.GetAuthHeader(connectUrl, this._credentials);

            using (var client = new HttpClient())
            {
                // Only the parameters of the computed header are reused, under the "CWSAuth"
                // scheme.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("CWSAuth", header.Parameters);

                using (var response = await client.GetAsync(connectUrl, cancellationToken).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The anonymous prototype reads only MessagingConnectUrl; every other property
                    // in the body is ignored.
                    var result = JsonConvert.DeserializeAnonymousType(content, new { MessagingConnectUrl = string.Empty });

                    // A body that deserializes to null (for example the literal "null") yields a
                    // null address.
                    return result?.MessagingConnectUrl;
                }
            }
        }
    }
}
