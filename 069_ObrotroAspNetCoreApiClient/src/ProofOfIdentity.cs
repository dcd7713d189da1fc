/*
 * Keeps a cached proof of identity for this service, fetched from the "publickeys/proof" endpoint,
 * and attaches it to outgoing requests as a base64 JSON header. Get and AddProofHeaderFor read the
 * cached proof under a shared lock. Each read first checks whether the proof is missing or within
 * a minute of expiring, and if so starts at most one background fetch. That fetch swaps in the new
 * proof under the same lock when it finishes. The fetch never blocks the caller, so the first
 * calls return no proof until the fetch completes.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Text.Json;
using System.Diagnostics;

namespace Obrotro.AspNetCore.ApiClient
{
    internal struct PublicKeyCollection
    {
        public bool IsMultiTenantService { get; set; }
        public string ServiceProfile { get; set; }
        public List<string> Items { get; set; }
    }

    internal class ProofOfIdentity
    {
        public string Service { get; set; }
        public string InstanceId { get; set; }
        public string ServiceProfile { get; set; }
        public PublicKeyCollection PublicKeys  { get; set; }
        public ulong Expiration { get; set; }
        public string Thumbprint { get; set; }
        public string Signature { get; set; }
    }

    /// <summary />
    public sealed class ProofOfIdentityClient : ServiceClient<ProofOfIdentityClient>, IProofOfIdentityClient
    {
        /// <summary>
        /// Null until the first background fetch succeeds. It is written only inside _lockObj, and
        /// Get reads it inside the same lock.
        /// </summary>
        internal ProofOfIdentity Proof { get; set; }

        private readonly CancellationTokenSource _cancelSource;
        /// <summary>
        /// Starts as a completed task so that the first RefreshWhenNeeded call is allowed to start
        /// a fetch.
        /// </summary>
        private Task _fetchProofTask = Task.CompletedTask;
        private readonly DateTime _epoch = new DateTime(1970, 1, 1);
        /// <summary>
        /// A proof this close to expiry is refreshed in the background while the current one is
        /// still served.
        /// </summary>
        private readonly TimeSpan _refreshTimeBeforeExpiration = TimeSpan.FromSeconds(60);
        private readonly object _lockObj = new object();
        private const string ProofOfIdPath = "publickeys/proof";

        internal ProofOfIdentityClient(System.Net.Http.HttpClient httpClient) : base(httpClient)
        {
            _cancelSource = new CancellationTokenSource();
        }

        internal ProofOfIdentityClient(string url) : base(url)
        {
            _cancelSource = new CancellationTokenSource();
        }

        /// <summary>Returns a base64 encoded json string of the ProofOfIdentity</summary>
        public string Get()
        {
            // Holding the lock during RefreshWhenNeeded makes the check and replacement of
            // _fetchProofTask atomic, so concurrent callers cannot start two fetches.
            lock (_lockObj)
            {
                RefreshWhenNeeded();

                // Either no fetch has finished yet or every fetch so far has failed. The empty
                // string tells AddProofHeaderFor to skip the header.
                if (Proof == null)
                {
                    return string.Empty;
                }
                
                var json = JsonSerializer.Serialize(Proof, ServiceRequest.JsonOptions);
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            }
        }

        /// <summary><see cref="IProofOfIdentityClient.AddProofHeaderFor"/> </summary>
        public void AddProofHeaderFor(HttpRequestMessage request)
        {
            // Without a configured service name or a target URI, no header is added.
            if (string.IsNullOrEmpty(_serviceName) || request.RequestUri == null)
            {
                return;
            }

            if (string.Equals(_serviceName, "Trust", StringComparison.InvariantCultureIgnoreCase)
                || string.Equals(GetType().Name, "trustclient", StringComparison.InvariantCultureIgnoreCase)
                ||  request.RequestUri.Host.StartsWith("Trust", StringComparison.InvariantCultureIgnoreCase))
            {
                // prevent infinite loop
                return;
            }

            var proof = Get();
            if (string.IsNullOrEmpty(proof))
            {
                return;
            }

            // Any existing header value is removed first, so a resent request carries exactly one
            // current proof.
            if (request.Headers.Contains("X-CC-POI"))
            {
                request.Headers.Remove("X-CC-POI");
            }
            request.Headers.Add("X-CC-POI", proof);
        }

        /// <summary />
        protected override void Dispose(bool disposing)
        {
            // Cancels any in-flight proof fetch before the base client is disposed.
            _cancelSource.Cancel();
            base.Dispose(disposing);
        }

        private void RefreshWhenNeeded()
        {
            if (Proof!= null)
            {
                // Expiration is read as seconds after the Unix epoch and treated as UTC.
                var utcExpiration = _epoch.Add(TimeSpan.FromSeconds(Proof.Expiration));
                // For example, a proof expiring 90 seconds from now returns here, since 90 is at
                // least 60. One expiring in 30 seconds falls through to a refresh.
                if (utcExpiration.Subtract(DateTime.UtcNow) >= _refreshTimeBeforeExpiration)
                {
                    return;
                }
            }
            // A fetch is already running, so the caller keeps the current proof, which may be
            // null, rather than waiting.
            if (!_fetchProofTask.IsCompleted)
            {
                return;
            }
            Refresh();
        }

        private void Refresh()
        {
            // The task runs on the thread pool, so the caller of Get returns before the proof
            // arrives.
            _fetchProofTask = Task.Run(async () =>
            {
                try
                {
                    var request = ServiceRequest.Get(ProofOfIdPath);
                    var proof = await ReturnJson<ProofOfIdentity>(
                                            request, ReturnStyle.ExceptionWhenNotSuccessful, _cancelSource.Token)
                                            .ConfigureAwait(false);
                    // Takes the same lock as Get so that readers never see the proof while it is
                    // being replaced.
                    lock (_lockObj)
                    {
                        Proof = proof;
                    }
                }
                catch (Exception e)
                {
                    // A failed or cancelled fetch leaves the previous proof in place. The task
                    // still completes, so the next Get may try again.
                    Trace.WriteLine(e);
                }
            });
        }
    }
}
