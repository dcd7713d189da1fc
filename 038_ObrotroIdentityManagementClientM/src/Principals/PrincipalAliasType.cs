/*
 * Holds the names of the kinds of alias a principal can carry, as string constants rather than
 * enum values.
 */
namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    /// <summary>
    /// Types of Principal's Aliases
    /// </summary>
    public static class PrincipalAliasType
    {
        public const string Login = "login";
        public const string Client = "client";
        public const string VerifiedEmail = "verified_email";
        public const string System = "system";
        /// <summary>
        /// Unverified email is its own kind, separate from VerifiedEmail.
        /// </summary>
        public const string UnverifiedEmail = "unverified_email";
        public const string Federation = "federation";
    }

}
