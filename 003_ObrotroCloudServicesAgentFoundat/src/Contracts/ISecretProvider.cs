/*
 * WCF contract with one operation that returns the signing key as a string.
 */
using System.ServiceModel;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    [ServiceContract]
    public interface ISecretProvider
    {
        [OperationContract]
        string GetSigningKey();
    }
}
