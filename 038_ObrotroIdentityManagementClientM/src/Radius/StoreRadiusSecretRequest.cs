/*
 * Carries one RADIUS server secret to be stored.
 */
namespace Obrotro.IdentityManagement.Client.Models.Radius
{
    public sealed class StoreRadiusSecretRequest
    {
        public string ServerSecret { get; set; }
    }
}
