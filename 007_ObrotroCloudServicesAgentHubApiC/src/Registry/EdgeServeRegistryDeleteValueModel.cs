/*
 * Locates one registry value to delete by hive, key and value name.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Registry;

public sealed class EdgeServeRegistryDeleteValueModel
{
    public string RegistryHive { get; set; }
    
    public string Key { get; set; }
    
    public string Name { get; set; }
}
