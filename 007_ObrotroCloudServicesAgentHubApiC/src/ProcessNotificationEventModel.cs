/*
 * Carries only a customer identifier, with no logic.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class ProcessNotificationEventModel
    {
        public string CustomerId { get; set; }
    }
}
