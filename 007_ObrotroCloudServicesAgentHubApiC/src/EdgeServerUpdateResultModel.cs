/*
 * Returns an identifier with location and role strings, all plain settable properties.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerUpdateResultModel
    {
        public string Id { get; set; }
        public string Location { get; set; }
        public string Role { get; set; }
    }
}
