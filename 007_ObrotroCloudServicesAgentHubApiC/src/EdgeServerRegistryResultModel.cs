/*
 * Holds one value typed as object, so callers must check or cast its runtime type.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerRegistryResultModel
    {
        public object Value { get; set; }
    }
}
