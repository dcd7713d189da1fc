/*
 * User info for a sub, with ctx_profile held as a sequence of loosely typed key-value maps.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.UserInfo
{
    public sealed class ExternalUserInfoModel
    {
        public string sub { get; set; }

        public IEnumerable<IDictionary<string, object>> ctx_profile { get; set; }
    }
}
