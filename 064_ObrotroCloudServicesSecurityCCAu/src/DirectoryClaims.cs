namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Claims common to all administrators (also known as Customer) of the directory represented by <see cref="IdentityValidationResult.CustomerId"/>.
    /// </summary>
    public sealed class DirectoryClaims : IDirectoryClaims
    {  
        /// <summary>
        /// Forest name of the Active Directory forest.
        /// </summary>
        public string Forest { get; internal set; }
        
        /// <summary>
        /// Domain name of the Active Directory domain.
        /// </summary>
        public string Domain { get; internal set; }
        
        /// <summary>
        /// Name of the identity provider (if any).
        /// </summary>
        public string IdentityProvider { get; internal set; }
        
        /// <summary>
        /// Name of the tenant (if any).
        /// </summary>
        public string Tenant { get; internal set; }
    }
}
