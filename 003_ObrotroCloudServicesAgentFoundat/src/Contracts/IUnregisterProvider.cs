/*
 * WCF contract whose single operation requires, through PrincipalPermission, an authenticated
 * caller in BUILTIN\Administrators before it runs.
 */
using System.Security.Permissions;
using System.ServiceModel;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    /// <summary>
    /// Client to IUnregisterProvider implementation - AgentWatchDog.
    /// </summary>
    [ServiceContract]
    public interface IUnregisterProvider
    {
        [OperationContract]
        [PrincipalPermission(SecurityAction.Demand, Authenticated = true, Role = @"BUILTIN\Administrators")]
        bool UnregisterConnector();
    }
}
