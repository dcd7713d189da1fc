/*
 * A list of remote profiles under the Items property.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Profiles
{
    public sealed class ProfileListResult
    {
        public IList<RemoteProfilesReturnModel> Items { get; set; }
    }
}
