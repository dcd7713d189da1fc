/*
 * Names the two secret slots of a service principal; Primary is value 0.
 */
namespace Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals
{
    public enum ServicePrincipalSecretSlot
    {
        Primary,
        Secondary
    }
}
