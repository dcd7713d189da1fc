using System.Linq;
using Obrotro.IdentityManagement.Client.Models.Principals;

namespace Obrotro.CloudServices.ServiceRuntime.IdentityManagementClient
{
    public static class IdentityManagementHelper
    {
        /// <summary>
        /// Prefers exactly one GALNOZO system alias and returns it without its prefix; otherwise
        /// returns the subject. A null principal returns an empty string.
        /// </summary>
        public static string GetAdminId(PrincipalResultModel principal)
        {
            if (principal == null)
            {
                return string.Empty;
            }

            var galnozoAlias = GetGalnozoSystemAlias(principal);
            if (!string.IsNullOrEmpty(galnozoAlias))
            {
                return galnozoAlias;
            }

            return principal.sub;
        }

        private static string GetGalnozoSystemAlias(PrincipalResultModel principal)
        {
            // Alias type and the "GALNOZO:" prefix are compared case-insensitively. A null aliases
            // list throws.
            var systemAliases = principal.aliases.Where(a => string.Equals(a.type, IdentityManagementClientTypes.SystemAlias, System.StringComparison.InvariantCultureIgnoreCase))
                .Where(sa => sa.alias.StartsWith($"{IdentityManagementClientTypes.GalnozoAlias}:", System.StringComparison.InvariantCultureIgnoreCase)).ToList();

            // More than one matching alias is treated as ambiguous, so the method returns empty
            // and the caller falls back to sub.
            if (systemAliases.Count > 1)
            {
                return string.Empty;
            }

            // Replace is case-sensitive, so an alias such as "galnozo:7" matches the filter but keeps
            // its prefix.
            return systemAliases.SingleOrDefault()?.alias.Replace($"{IdentityManagementClientTypes.GalnozoAlias}:", "");
        }
    }
}
