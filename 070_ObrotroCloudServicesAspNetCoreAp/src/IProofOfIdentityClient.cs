namespace Obrotro.CloudServices.AspNetCore.ApiClient
{
    using System.Net.Http;

    /// <summary>
    /// Supplies the proof-of-identity header that a <see cref="ServiceClient{TClient}"/> adds to
    /// each request it sends.
    /// </summary>
    public interface IProofOfIdentityClient
    {
        /// <summary>Returns a base64 encoded json string of the proof, or an empty string while none is held.</summary>
        string Get();

        /// <summary>Adds the "X-CC-POI" header to the request when a proof is held.</summary>
        void AddProofHeaderFor(HttpRequestMessage request);
    }
}
