/*
 * Holds a single enabled flag for a principal's MFA setting.
 */
namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class PrincipalMfa
    {
        public bool enabled { get; set; }
    }
}
