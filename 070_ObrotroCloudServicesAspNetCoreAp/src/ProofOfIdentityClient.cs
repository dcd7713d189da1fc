using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
  public sealed class ProofOfIdentityClient : ServiceClient<ProofOfIdentityClient>, IProofOfIdentityClient
  {
    private readonly CancellationTokenSource _cancelSource;

    private const string ProofOfIdPath = "publickeys/proof";

    internal ProofOfIdentity Proof { get; set; }

    /*
    The proof is refreshed 60 seconds before
    its expiration time.
    for now it is fixed
*/

    private Task _fetchProofTask = Task.CompletedTask;
    private readonly DateTime _epoch = new DateTime(1970, 1, 1);
    private readonly TimeSpan _refreshTimeBeforeExpiration = TimeSpan.FromSeconds(60);
    private readonly object _lockObj = new object();


    internal ProofOfIdentityClient(HttpClient httpClient) : base(httpClient)
    {
      _cancelSource = new CancellationTokenSource();
    }

    internal ProofOfIdentityClient(string url) : base(url)
    {
      _cancelSource = new CancellationTokenSource();
    }

    /// <summary>
    /// The first call only starts a background fetch and returns an empty string. The proof appears
    /// on a later call, once that fetch has completed.
    /// </summary>
    public string Get()
    {
      lock (_lockObj)
      {
        RefreshWhenNeeded();

        if (Proof == null)
        {
          return string.Empty;
        }

        // The header value is the Base64 of the UTF-8 JSON of the cached proof.
        var proofJsonString = System.Text.Json.JsonSerializer.Serialize(Proof, ServiceRequest.JsonOptions);
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(proofJsonString));
      }
    }

    public void AddProofHeaderFor(HttpRequestMessage request)
    {
      if (string.IsNullOrEmpty(_serviceName) || request.RequestUri == null)
      {
        return;
      }

      // NOTE: Check will make sure we dont add POI header to Trust related service requests.
      //
      if (string.Equals(_serviceName, "Trust", StringComparison.InvariantCultureIgnoreCase) ||
        string.Equals(GetType().Name, "trustclient", StringComparison.InvariantCultureIgnoreCase) ||
        request.RequestUri.Host.StartsWith("Trust", StringComparison.InvariantCultureIgnoreCase))
      {
        return;
      }

      var poi = Get();
      if (string.IsNullOrEmpty(poi))
      {
        return;
      }

      // Removing the header first keeps a single value when a request is sent again.
      if (request.Headers.Contains("X-CC-POI"))
      {
        request.Headers.Remove("X-CC-POI");
      }

      request.Headers.Add("X-CC-POI", poi);
    }

    protected override void Dispose(bool disposing)
    {
      // Cancels an in-flight fetch so it does not outlive the client.
      _cancelSource.Cancel();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Runs under _lockObj from Get, so checking for and starting a fetch cannot race.
    /// </summary>
    private void RefreshWhenNeeded()
    {
      if (Proof != null)
      {
        // For example, Expiration 1000 gives 1970-01-01 00:16:40 UTC, and a refresh starts once
        // less than 60 seconds remain.
        var expirationDateTime = _epoch.Add(TimeSpan.FromSeconds(Proof.Expiration));
        if (expirationDateTime.Subtract(DateTime.UtcNow) >= _refreshTimeBeforeExpiration)
        {
          // NOTE: proof is not expired --> bail out
          return;
        }
      }

      // Only one fetch runs at a time. Calls made meanwhile keep the current, possibly stale,
      // proof.
      if (!_fetchProofTask.IsCompleted)
      {
        // NOTE: is already updating the PoI dont queue other task
        return;
      }

      // NOTE: Task is not runnning anymore
      //       or Proof is outdated and none is pending
      //       ==> Queue Refresh

      Refresh();
    }

    private void Refresh()
    {
      _fetchProofTask = Task.Run(async () =>
       {
         try
         {
           var request = ServiceRequest.Get(ProofOfIdPath);
           // Any failure leaves the previous Proof in place. The next Get queues another attempt.
           ProofOfIdentity proof = await ReturnJson<ProofOfIdentity>(request, ReturnStyle.ExceptionWhenNotSuccessful, _cancelSource.Token)
             .ConfigureAwait(false);

           // Get reads Proof under the same lock.
           lock (_lockObj)
           {
             Proof = proof;             
           }
         }
         catch(Exception e)
         {
           // swallow in case we did not get the POI            
           Trace.WriteLine(e);           
         }
       });
    }
  }
}
