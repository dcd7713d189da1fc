/*
 * Returned by GetExternalTokenClaimsWithResourceTokens; unlike GetExternalTokenClaims, claim
 * values are objects, not strings.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class ExternalTokenClaimsResult
    {
        public IDictionary<string, object> ExternalToken { get; set; }
    }
}
