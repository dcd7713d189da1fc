using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals
{
    /// <summary>
    /// The new service principal and its first secret, which appears only in this response.
    /// </summary>
    public sealed class CreateServicePrincipalResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("secret")]
        public string Secret { get; set; }

        [JsonProperty("expires_on")]
        public ulong? ExpiresOn { get; set; }
    }
}
