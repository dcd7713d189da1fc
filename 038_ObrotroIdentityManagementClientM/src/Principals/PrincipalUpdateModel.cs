using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    /// <summary>
    /// Body of a principal update; the sub is taken from the route.
    /// </summary>
    public sealed class PrincipalUpdateModel
    {
        public IEnumerable<PrincipalAliasModel> aliases { get; set; }
    }
}
