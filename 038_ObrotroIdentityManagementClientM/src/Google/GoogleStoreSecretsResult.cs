/*
 * Result holding one ServiceAccountPrivateKey_key string returned after storing.
 */
namespace Obrotro.IdentityManagement.Client.Models.Google
{

	public sealed class GoogleStoreSecretsResult
	{
        public string ServiceAccountPrivateKey_key {get; set; }
	}
}
