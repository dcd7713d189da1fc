using System.Collections.Generic;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Managed implementation of IAdminClaims that carries the administrator's directory groups.
    /// </summary>
    public sealed class AdminClaims : IAdminClaims
    {
        /// <summary>
        /// Gets or sets the groups associated with the administrator.
        /// </summary>
        public IList<string> Groups { get; set; }
    }
}
