using System;

namespace Obrotro.CloudServices.Security.CCAuth.Security
{
    /// <summary>
    /// Controls how user signature/proof-of-identity bearer tokens will be validated.
    /// </summary>
    public struct BearerTokenRequirement
    {
        /// <summary>
        /// Minimum required signing algorithm for user bearer tokens.
        /// Default value is <see cref="SigningAlgorithm.RS512"/>.
        /// </summary>
        public string SigningAlgorithm { get; set; }
        
        /// <summary>
        /// Whether or not bearer tokens should be required to provide an expiration claim.
        /// Default value is true.
        /// </summary>
        public bool? RequireExpiration { get; set; }

        /// <summary>
        /// Maximum number of seconds that a token expiration value (exp) can be in the past
        /// or the token issue date (iat/nbf) can be in the future.
        /// Default value is 5 minutes.
        /// </summary>
        public TimeSpan? MaxClockSkew { get; set; }
    }
}
