/*
 * One configuration entry: type, action type, path, name, and a value with its value type, all as
 * strings, plus a nullable update time.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System;

public sealed class ConfigurationInformationItem
{
    public string Type { get; set; }
    
    public string ActionType { get; set; }
    
    public string Path { get; set; }
        
    public string Name { get; set; }
    
    public string ValueType { get; set; }
    
    public string Value { get; set; }

    public DateTime? UpdatedDateTime { get; set; }
}
