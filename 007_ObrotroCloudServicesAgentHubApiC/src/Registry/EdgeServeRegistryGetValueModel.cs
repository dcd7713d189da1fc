/*
 * Locates a registry key or value by hive, key and name.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Registry;

public sealed class EdgeServeRegistryGetValueModel
{
    public string RegistryHive { get; set; }
    
    public string Key { get; set; }

    public string Name { get; set; }
    
    /// <summary>
    /// Defaults to one level.
    /// </summary>
    public int MaxDepth { get; set; } = 1;
}
