using System;

namespace Obrotro.CloudServices.Security.CCAuth.Security
{
    /// <summary>
    /// Controls how service-to-service authentication should be performed.
    /// </summary>
    public struct ServiceKeyRequirement
    {
        /// <summary>
        /// Time for which the computed service key can be used.
        /// Default value is 7 seconds.
        /// </summary>
        public TimeSpan? Lifetime { get; set; }

        /// <summary>
        /// Maximum number of seconds that a computed service key signing timestamp
        /// can be in the future.
        /// Default value is 5 seconds.
        /// </summary>
        public TimeSpan? MaxClockSkew { get; set; }
    }
}
