/*
 * Wraps a sequence of customer settings under Items.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.CustomerSettings;

using System.Collections.Generic;

public sealed class CustomerSettingsModel
{
    public IEnumerable<CustomerSettingModel> Items { get; set; }
}
