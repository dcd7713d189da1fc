/*
 * Holds query options; ExtendedData defaults to false, while the nullable RetrieveExpectedVersion
 * keeps unset apart from false.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerQueryModel
    {
        public string Location { get; set; }
        public bool ExtendedData { get; set; }
        public string ConnectorType { get; set; }
        public bool? RetrieveExpectedVersion { get; set; }
    }
}
