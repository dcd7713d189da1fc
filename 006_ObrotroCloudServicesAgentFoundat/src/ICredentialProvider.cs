/*
 * WCF contract fetching a named credential asynchronously; failures may be reported as a
 * CredentialProviderFault carrying a message.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    [ServiceContract]
    public interface ICredentialProvider
    {
        [FaultContract(typeof(CredentialProviderFault))]
        [OperationContract]
        Task<string> GetCredential(string credentialName);
    }
}
