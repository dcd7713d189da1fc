/*
 * Carries the new data schema version to move to.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Migration;

public sealed class DataSchemaUpdateModel
{
    public string NewVersion { get; set; }
}
