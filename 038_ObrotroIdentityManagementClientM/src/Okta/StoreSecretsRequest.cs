/*
 * Request carrying a client secret and an API token to store.
 */
namespace Obrotro.IdentityManagement.Client.Models.Okta
{
	public sealed class StoreSecretsRequest
	{
		public string client_secret { get; set; }

		public string api_token { get; set; }
	}
}
