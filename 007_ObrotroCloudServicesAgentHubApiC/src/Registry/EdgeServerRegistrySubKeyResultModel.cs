/*
 * A registry key tree node: the key name, its name-value pairs and child nodes of the same type.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Registry;

using System.Collections.Generic;

public class EdgeServerRegistrySubKeyResultModel
{
    /// <summary>
    /// Values starts empty, while SubKeys stays null until set.
    /// </summary>
    public EdgeServerRegistrySubKeyResultModel()
    {
        Values = new List<KeyValuePair<string, object>>();
    }

    public string Key { get; set; }
        
    public List<KeyValuePair<string, object>> Values { get; set; }

    public List<EdgeServerRegistrySubKeyResultModel> SubKeys { get; set; }
}
