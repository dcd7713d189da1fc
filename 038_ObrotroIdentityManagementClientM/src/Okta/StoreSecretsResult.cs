/*
 * Result holding two strings: client_secret_key and api_token_key.
 */
namespace Obrotro.IdentityManagement.Client.Models.Okta
{


	public sealed class StoreSecretsResult
	{
		public string client_secret_key { get; set; }

		public string api_token_key { get; set; }
	}
}
