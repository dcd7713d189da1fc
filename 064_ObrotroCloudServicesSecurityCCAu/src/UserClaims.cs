using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Claims that describe the end user subject of the <see cref="IdentityValidationResult"/>.
    /// </summary>
    public sealed class UserClaims : IUserClaims
    {  
        /// <summary>
        /// Object ID of the user in Azure Active Directory.
        /// </summary>
        public string Oid { get; set; }
        
        /// <summary>
        /// Security identifier of the user in Active Directory.
        /// </summary>
        public string Sid { get; set; }
        
        /// <summary>
        /// User Principal name of the user in Azure Active Directory.
        /// </summary>
        public string Upn { get; set; }
        
        /// <summary>
        /// Email of the user in Azure Active Directory.
        /// </summary>
        public string Email { get; set; }
        
        /// <summary>
        /// List of CCIDs that the user is associated with.
        /// </summary>
        public IList<string> Customers { get; set; }
    }
}
