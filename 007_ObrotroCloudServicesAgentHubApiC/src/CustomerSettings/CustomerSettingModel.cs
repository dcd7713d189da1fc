/*
 * A stored customer setting: every CreateCustomerSettingModel field plus an Id and a nullable
 * update time.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.CustomerSettings;

using System;

public class CustomerSettingModel
{
    public string Id { get; set; }
    
    public string ResourceLocationId { get; set; }

    public CustomerSettingAction Action { get; set; }

    public CustomerSettingType Type { get; set; }

    public string SettingPath { get; set; }    
            
    public string Name { get; set; }

    public string Value { get; set; }

    public string ValueType { get; set; }

    /// <summary>
    /// Nullable, so a setting may carry no update time.
    /// </summary>
    public DateTime? UpdatedDateTime { get; set; }

    public bool RebootNotRequired { get; set; }
}
