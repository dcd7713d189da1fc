/*
 * Records one change to an object: customer, type, change kind, identifier, service profile,
 * transaction, identity, service, the before and after values, and a time.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData.RegistryEventModels;

using System;
using System.Text.Json.Serialization;

public sealed class ObjectChangeEventModel
{
    public string CustomerId { get; set; }
    
    public string Type { get; set; }

    /// <summary>
    /// Reads and writes the change kind as its enum name string rather than as a number.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public ChangeEventsChangeType ChangeType { get; set; }
    
    public string Identifier { get; set; }
    
    public string ServiceProfileName { get; set; }
    
    public string TransactionId { get; set; }
    
    public string Identity { get; set; }


    public string Service { get; set; }
    
    public string BeforeChange { get; set; }
    
    public string AfterChange { get; set; }
    
    public DateTime? TimeStamp { get; set; }
}
