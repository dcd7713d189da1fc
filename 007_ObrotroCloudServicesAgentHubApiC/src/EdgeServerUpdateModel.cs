/*
 * Holds update fields; the nullable DisableUpgrade keeps unset apart from an explicit false.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerUpdateModel
    {
        public string Location { get; set; }
        public bool? DisableUpgrade{ get; set; }
        public string Role { get; set; }
    }
}
