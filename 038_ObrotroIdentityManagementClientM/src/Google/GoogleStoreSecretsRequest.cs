/*
 * Request that carries a service account private key to be stored.
 */
namespace Obrotro.IdentityManagement.Client.Models.Google
{

	public sealed class GoogleStoreSecretsRequest
	{
        public string ServiceAccountPrivateKey {get; set; }
	}
}
