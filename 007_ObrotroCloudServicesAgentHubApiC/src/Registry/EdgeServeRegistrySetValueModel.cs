/*
 * Locates a registry value by hive, key and name, and gives its kind as a string and its value as
 * an untyped object.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Registry;

public sealed class EdgeServeRegistrySetValueModel
{
    public string RegistryHive { get; set; }
    
    public string Key { get; set; }
    
    public string Name { get; set; }
    
    public string ValueKind { get; set; }
    
    public object Value { get; set; }
}
