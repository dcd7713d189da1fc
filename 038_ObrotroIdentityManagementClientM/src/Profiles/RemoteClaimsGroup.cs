/*
 * Groups a sequence of System.Security.Claims claims from a remote profile.
 */
using System.Security.Claims;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Profiles
{

    public sealed class RemoteClaimsGroup
    {
        public IEnumerable<Claim> Claims { get; set; }
    }
}
