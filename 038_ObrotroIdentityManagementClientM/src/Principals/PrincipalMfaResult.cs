/*
 * A principal's sub and email, together with whether MFA is enabled.
 */
namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class PrincipalMfaResult
    {
        public string sub { get; set; }

        public string email { get; set; }

        public bool mfa_enabled { get; set; }
    }
}
