/*
 * A list of principals with a nextToken string; nextToken is camelCase here, while
 * AllCustomersResultModel uses NextToken.
 */
using Obrotro.IdentityManagement.Client.Models.Principals;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Principals
{
    public sealed class AllPrincipalsResultModel
    {
        public IList<PrincipalResultModel> principals { get; set; }
        public string nextToken { get; set; }
    }
}
