/*
 * Carries a new server secret and the key of the old one.
 */
namespace Obrotro.IdentityManagement.Client.Models.Radius
{
    public sealed class ReplaceRadiusSecretRequest
    {
        public string NewServerSecret { get; set; }
        public string OldServerSecretKey { get; set; }
    }
}
