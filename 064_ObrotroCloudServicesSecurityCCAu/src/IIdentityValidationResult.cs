using System.Collections.Generic;
using Obrotro.CloudServices.Security.CCAuth.Security;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Result of an identity validation (see <see cref="IdentityValidationResult"/>).
    /// </summary>
    public interface IIdentityValidationResult
    {
        AuthorizationCode AuthorizationCode { get; }

        bool IsSuccessAuthorizationCode { get; }

        string CustomerId { get; }

        string UserId { get; }

        string UserPrincipal { get; }

        string UserName { get; }

        string Sub { get; }

        IList<string> Amr { get; }

        AdministratorType AdministratorType { get; }

        IUserClaims UserClaims { get; }

        IDirectoryClaims DirectoryClaims { get; }

        IList<string> UserGroups { get; }

        IAdminClaims AdminClaims { get; }

        string BearerToken { get; }

        string ServiceKey { get; }

        string ServiceName { get; }

        string ServiceInstanceId { get; }

        bool IsMultiTenantService { get; }

        string ServiceProfile { get; }
    }

    /// <summary>
    /// Claims of the end user (see <see cref="UserClaims"/>).
    /// </summary>
    public interface IUserClaims
    {
        string Oid { get; }

        string Sid { get; }

        string Upn { get; }

        string Email { get; }

        IList<string> Customers { get; }
    }

    /// <summary>
    /// Claims of the user's directory (see <see cref="DirectoryClaims"/>).
    /// </summary>
    public interface IDirectoryClaims
    {
        string Forest { get; }

        string Domain { get; }

        string IdentityProvider { get; }

        string Tenant { get; }
    }

    /// <summary>
    /// Claims of an administrator (see <see cref="AdminClaims"/>).
    /// </summary>
    public interface IAdminClaims
    {
        IList<string> Groups { get; }
    }
}
