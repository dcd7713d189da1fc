/*
 * Request to rotate a service principal secret that gives only an optional expires_on value.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals
{
    [PublicAPI]
    public sealed class RotateServicePrincipalSecretRequest
    {
        [JsonProperty("expires_on")]
        public ulong? ExpiresOn { get; set; }
    }
}
