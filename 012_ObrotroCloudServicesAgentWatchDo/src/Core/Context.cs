using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

namespace Obrotro.CloudServices.AgentWatchDog.Core
{
    /// <summary>
    /// Context Information used for the entire processing of the Agent's message
    /// </summary>
    internal sealed class Context : IContext
    {
        /// <summary>
        /// This structure contains fields containing information required for the exponential backoff retry catered by the components.
        /// This is constructed from the RetryInformation provided by AgentHub in the Cross Plane Configuration APIs.
        /// </summary>
        public RetryInformation RetryInformation { get; set; }
    }
}
