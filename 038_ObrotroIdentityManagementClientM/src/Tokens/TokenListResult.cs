/*
 * A sequence of remote tokens exposed under the Items property.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Tokens
{
    public sealed class TokenListResult
    {
        public IEnumerable<RemoteTokenModel> Items { get; set; }
    }
}
