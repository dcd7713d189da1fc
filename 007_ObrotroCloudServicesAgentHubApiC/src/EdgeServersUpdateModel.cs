/*
 * Holds a role string and a nullable upgrade flag whose null stays distinct from false.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServersUpdateModel
    {
        public bool? DisableUpgrade { get; set; }
        public string Role { get; set; }
    }
}
