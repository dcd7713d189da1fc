using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Obrotro.CloudServices.Security.CCAuth.Interop;
using Obrotro.CloudServices.Security.CCAuth.Security;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Result of verifying proof-of-identity message signature using <see cref="AuthenticationClient.ValidateIdentityAsync(IdentityValidationContext, string, string, string, string)" />.
    /// </summary>
    public sealed class IdentityValidationResult : IIdentityValidationResult
    {
        /// <summary>
        /// The result authroization status code.
        /// </summary>
        public AuthorizationCode AuthorizationCode { get; internal set; }
        
        /// <summary>
        /// Returns true if <see cref="AuthorizationCode"/> is <see cref="AuthorizationCode.Ok"/>.
        /// </summary>
        public bool IsSuccessAuthorizationCode => AuthorizationCode == AuthorizationCode.Ok;

        /// <summary>
        /// The customer id/site id, depending on the creation method.
        /// </summary>
        public string CustomerId { get; internal set; }

        /// <summary>
        /// If the identifier represents a user, this property will return
        /// his directory-specific user id; for Active Directory users the user id
        /// represents a SID string and for Azure AD users it represents Object ID.
        /// </summary>
        public string UserId { get; internal set; }

        /// <summary>
        /// If the identifier represents a user, this property will return
        /// his user principal name (in the 'user@domain.com' format).
        /// </summary>
        public string UserPrincipal { get; internal set; }

        /// <summary>
        /// If the identifier represents a user, this property will return
        /// his user name (in the 'DOMAIN\username' format).
        /// </summary>
        public string UserName { get; internal set; }
        
        /// <summary>
        /// User identifier, either by username, user principal, or user id.
        /// </summary>
        public string Sub { get; internal set; }

        /// <summary>
        /// If the identifier represents a user, this property will return
        /// the list of services that he has authenticated into, which includes,
        /// for example, whether he is using Active Directory, SSO, SAML.
        /// </summary>
        public IList<string> Amr { get; internal set; }

        /// <summary>
        /// If the identifier represents a user, this property will indicate whether
        /// the user is a standard user, an administrator of the "Full" access type
        /// in the site, or an administrator of the "Read Only" access type.
        /// </summary>
        public AdministratorType AdministratorType { get; internal set; }
        
        /// <summary>
        /// If requested, this property returns user claims.
        /// </summary>
        public IUserClaims UserClaims { get; internal set; }
        
        /// <summary>
        /// If requested, this property returns directory claims.
        /// </summary>
        public IDirectoryClaims DirectoryClaims { get; internal set; }
        
        /// <summary>
        /// If requested, this property returns list of user groups, each represented
        /// by its SID.
        /// </summary>
        public IList<string> UserGroups { get; internal set; }
        
        /// <summary>
        /// If requested, this property returns administrator claims.
        /// </summary>
        public IAdminClaims AdminClaims { get; internal set; }
        
        /// <summary>
        /// If the identifier represents an Azure AD user, this property may include
        /// the user's access token with Azure resources, which may have been provided
        /// by Azure AD as part of initial bearer authentication process.
        /// </summary>
        public string BearerToken { get; set; }

        /// <summary>
        /// Service identifier instance key that verified the signature.
        /// </summary>
        public string ServiceKey { get; set; }
        
        /// <summary>
        /// The name of the service. Only present on service-to-service identities.
        /// </summary>
        public string ServiceName { get; internal set; }

        /// <summary>
        /// The service instance id of the service. Only present on service-to-service identities.
        /// </summary>
        public string ServiceInstanceId { get; internal set; }

        /// <summary>
        /// True if the service is multi-tenant service (only present on service-to-service identities)
        /// </summary>
        public bool IsMultiTenantService { get; internal set; }

        /// <summary>
        /// The service profile of the service (only present on service-to-service identities)
        /// </summary>
        public string ServiceProfile { get; internal set; }

        /// <summary>
        /// Creates an empty result with the provided authorization code. Other properties can be optionally carried from another result.
        /// </summary>
        /// <param name="code">Authorization code</param>
        /// <param name="result">Other result to copy impersonation and user claim properties from.</param>
        /// <returns></returns>
        public static IdentityValidationResult FromCode(AuthorizationCode code, IIdentityValidationResult result = null)
        {
            // With no source result every copied field is null, zero or false. BearerToken,
            // ServiceKey, CustomerId and AdminClaims are never copied, even when a source is
            // given.
            return new IdentityValidationResult
            {
                AuthorizationCode = code,
                
                UserId = result?.UserId,
                UserPrincipal = result?.UserPrincipal,
                UserName = result?.UserName,
                Sub = result?.Sub,
                Amr = result?.Amr,
                AdministratorType = (AdministratorType)(result?.AdministratorType ?? 0),
                UserClaims = result?.UserClaims,
                DirectoryClaims = result?.DirectoryClaims,
                UserGroups = result?.UserGroups,
                ServiceName = result?.ServiceName,
                ServiceInstanceId = result?.ServiceInstanceId,
                IsMultiTenantService = result?.IsMultiTenantService ?? false,
                ServiceProfile = result?.ServiceProfile
            };
        }
    }
}
