using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    /// <summary>
    /// Body of a principal create; the service assigns the sub.
    /// </summary>
    public sealed class PrincipalCreateModel
    {
        public IEnumerable<PrincipalAliasModel> aliases { get; set; }
    }
}
