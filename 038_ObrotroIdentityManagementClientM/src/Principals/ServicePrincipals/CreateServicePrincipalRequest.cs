/*
 * Request to create a service principal with an id and an expires_on number. ExpiresOn is a
 * nullable ulong, so it can be left unset.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals
{
    [PublicAPI]
    public sealed class CreateServicePrincipalRequest
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("expires_on")]
        public ulong? ExpiresOn { get; set; }
    }
}
