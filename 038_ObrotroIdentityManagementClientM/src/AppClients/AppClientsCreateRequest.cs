/*
 * Request body for creating an app client. Newtonsoft.Json writes each property under the
 * snake_case name in its JsonProperty attribute, so ClientName goes out as client_name.
 */
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Client.Models.AppClients
{
    public class AppClientsCreateRequest
    {
        [JsonProperty("client_name")]
        public string ClientName { get; set; }

        [JsonProperty("client_owner")]
        public string ClientOwner { get; set; }

        [JsonProperty("customer")]
        public string Customer { get; set; }


        /// <summary>
        /// Every read builds a new instance, so a caller can change one Sample freely.
        /// </summary>
        public static AppClientsCreateRequest Sample => new AppClientsCreateRequest()
        {
            ClientName = "MyAppClient",
            ClientOwner = "user1@vendor.example",
            Customer = "customer1",
        };
    }
}
