/*
 * Holds the rotated secret and its optional expiry, mapped from secret and expires_on; it has the
 * same shape as the replace response.
 */
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals
{
    public sealed class RotateServicePrincipalSecretResponse
    {
      
            [JsonProperty("secret")]
            public string Secret { get; set; }


            [JsonProperty("expires_on")]
            public ulong? ExpiresOn { get; set; }

    }
}
