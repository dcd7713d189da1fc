/*
 * One remote profile: the name of its provider and its groups of claims.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Profiles
{
    public sealed class RemoteProfilesReturnModel
    {
        public string ProviderName { get; set; }
        public IEnumerable<RemoteClaimsGroup> Groups { get; set; }
    }
}
