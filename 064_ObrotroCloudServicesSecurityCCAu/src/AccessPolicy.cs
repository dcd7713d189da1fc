using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Represents an access policy.
    /// </summary>
    public sealed class AccessPolicy
    {
        /// <summary>
        /// Gets or sets the list of required permissions.
        /// </summary>
        public IList<String> Permissions { get; set; }
        /// <summary>
        /// Gets or sets the list of required scopes.
        /// </summary>
        public IList<String> Scopes { get; set; }
    }
}
