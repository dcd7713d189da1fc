/*
 * Holds the ServerSecretKey string returned after a replace.
 */
namespace Obrotro.IdentityManagement.Client.Models.Radius
{
    public sealed class ReplaceRadiusSecretResult
    {
        public string ServerSecretKey { get; set; }
    }
}
