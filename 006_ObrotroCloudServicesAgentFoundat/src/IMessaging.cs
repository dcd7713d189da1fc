using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    // for on-prem component to send messages to the bridge client
    // the bridge client is in charge to forward the messages to the cloud bridge hub (in the cloud)

    // an on-prem component gets an in-memory reference to the bridge client (with half duplex)
    // with this reference it can send messages to the bridge client for forwarding
    // it can also register for synchronous call back (messages the can get from the bridge client)
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IMessagingCallback))]
    public interface IMessaging
    {

        /// <summary>
        /// One-way, so the caller gets no reply or fault for delivery; responses arrive through
        /// IMessagingCallback on the same required session.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        Task SendMessage(AgentMessage message);
    }
}
