/*
 * Describes a customer setting to create: resource location, action, type, path, name, a value
 * with its value type, and the RebootNotRequired flag.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.CustomerSettings;

public class CreateCustomerSettingModel
{
    public string ResourceLocationId { get; set; }

    public CustomerSettingAction Action { get; set; }

    public CustomerSettingType Type { get; set; }

    public string SettingPath { get; set; }

    public string Name { get; set; }

    public string Value { get; set; }

    public string ValueType { get; set; }

    public bool RebootNotRequired { get; set; }
}
