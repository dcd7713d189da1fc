/*
 * WCF contract with one operation that receives a signing key; failures reach clients as a typed
 * BootstrapProviderFault.
 */
using System.ServiceModel;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    /// <summary>
    /// Client to IBootstrapProvider implementation - AgentWatchDog.
    /// </summary>
    [ServiceContract]
    public interface IBootstrapProvider
    {
        [OperationContract]
        [FaultContract(typeof(BootstrapProviderFault))]
        void SetSigningKey(string signingKey);
    }
}
