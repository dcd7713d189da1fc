/*
 * Groups rollout details under a category with a reason, description and quantity. Quantity is its
 * own field and is not derived from Details.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;

using System.Collections.Generic;

public sealed class MaintenanceRolloutModel
{
    public MaintenanceRolloutCategory Category { get; set; }

    public string Reason { get; set; }

    public int Quantity { get; set; }

    public string Description { get; set; }

    public IEnumerable<MaintenanceRolloutDetailsModel> Details { get; set; }
}
