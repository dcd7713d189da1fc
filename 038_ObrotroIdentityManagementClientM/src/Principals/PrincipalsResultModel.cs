/*
 * A list of principals with no continuation token.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class PrincipalsResultModel
    {
        public IList<PrincipalResultModel> principals { get; set; }
    }
}
