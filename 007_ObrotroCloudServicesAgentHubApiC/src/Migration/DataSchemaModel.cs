/*
 * Holds a read-write data schema version string.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Migration;

public sealed class DataSchemaModel
{
    public string ReadWriteVersion { get; set; }
}
