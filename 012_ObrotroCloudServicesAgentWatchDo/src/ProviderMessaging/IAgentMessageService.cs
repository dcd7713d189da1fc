using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;

namespace Obrotro.CloudServices.AgentWatchDog.ProviderMessaging
{
    /// <summary>
    /// The provider messaging endpoint: the WCF side that providers register with (IMessaging) and the side that the
    /// watchdog broadcasts to them through (IProviderMessaging).
    /// </summary>
    public interface IAgentMessageService : IMessaging, IProviderMessaging
    {
    }
}
