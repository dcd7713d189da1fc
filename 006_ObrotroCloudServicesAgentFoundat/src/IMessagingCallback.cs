/*
 * Session-bound callback contract named by IMessaging; each call sends an AgentMessage and awaits
 * an AgentMessage reply.
 */
using System.ServiceModel;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface IMessagingCallback
    {
        [OperationContract]
        Task<AgentMessage> SendMessageCallBack(AgentMessage message);
    }
}
