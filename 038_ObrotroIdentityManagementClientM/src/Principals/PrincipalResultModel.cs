using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    /// <summary>
    /// A principal as the service returns it: its subject id and its aliases.
    /// </summary>
    public sealed class PrincipalResultModel
    {
        public string sub { get; set; }

        public IEnumerable<PrincipalAliasModel> aliases { get; set; }
    }
}
