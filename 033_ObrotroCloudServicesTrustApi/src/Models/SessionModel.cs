/*
 * Session data: bearer and OpenID tokens, session id, locale, lifetime, flags and any external
 * provider claims.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class SessionModel
    {
        public bool AutoOnboardingRequired { get; set; }

        public string BearerToken { get; set; }

        /// <summary>
        /// Keeps object values, as ExternalTokenClaimsResult does.
        /// </summary>
        public IDictionary<string, object> ExternalProviderClaims { get; set; }

        public bool Internal { get; set; }

        public int LifeTime { get; set; }

        public string Locale { get; set; }

        public string OpenIdToken { get; set; }

        public string SessionId { get; set; }
    }
}
