/*
 * Holds the new secret and its optional expiry, read from the secret and expires_on keys.
 */
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals
{
    public sealed class ReplaceServicePrincipalSecretResponse
    {
        [JsonProperty("secret")]
        public string Secret { get; set; }


        [JsonProperty("expires_on")]
        public ulong? ExpiresOn { get; set; }
    }
}
