/*
 * Holds the ServerSecretKey string returned after storing.
 */
namespace Obrotro.IdentityManagement.Client.Models.Radius
{
    public sealed class StoreRadiusSecretResult
    {
        public string ServerSecretKey { get; set; }
    }
}
