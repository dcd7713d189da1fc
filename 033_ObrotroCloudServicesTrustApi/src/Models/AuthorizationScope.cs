/*
 * One scope in AuthorizationModel: a ScopeType name with its list of values.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class AuthorizationScope
    {
        public string ScopeType { get; set; }

        public IEnumerable<string> Values { get; set; }
    }
}
