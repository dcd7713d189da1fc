/*
 * Request to replace the secret in one slot, with an optional expires_on. SecretSlot has no
 * JsonProperty attribute, so its own name is used on the wire.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals
{
    [PublicAPI]
    public sealed class ReplaceServicePrincipalSecretRequest
    {
        [JsonProperty("expires_on")]
        public ulong? ExpiresOn { get; set; }

        public ServicePrincipalSecretSlot SecretSlot { get; set; }
    }
}
