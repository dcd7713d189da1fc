/*
 * Response read after creating an app client. The JSON keys differ from the property names:
 * api_key fills ClientId and secret fills ClientSecret, while Sub comes from sub.
 */
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.AppClients
{
    public class AppClientsCreateResponse
    {

        /// <summary>
        /// Renaming this property keeps the wire name api_key, because the attribute sets it.
        /// </summary>
        [JsonProperty("api_key")]
        public string ClientId { get; set; }

        [JsonProperty("secret")]
        public string ClientSecret { get; set; }

        [JsonProperty("sub")]
        public string Sub { get; set; }

        public static AppClientsCreateResponse Sample => new AppClientsCreateResponse()
        {
            ClientId = "<client-id>",
            ClientSecret = "<client-secret>",
            Sub = "6dc5d77f-ebc6-6179-bb05-1107895dad7e"
        };
    }
}
