/*
 * Carries a single message string that stays null unless assigned.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerRestorePackageBundleResultModel
    {
        public string Message { get; set; }
    }
}
