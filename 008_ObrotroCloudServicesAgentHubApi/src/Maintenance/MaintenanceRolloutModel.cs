/*
 * Groups connectors in a rollout by category with a reason, a count, a description and
 * per-connector details.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    public sealed class MaintenanceRolloutModel
    {
        public MaintenanceRolloutCategory Category { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// Set independently of `Details` and of the figures written in `Description`; nothing ties
        /// them together.
        /// </summary>
        public int Quantity { get; set; }
        public string Description { get; set; }
        public IEnumerable<MaintenanceRolloutDetailsModel> Details { get; set; }

        internal static MaintenanceRolloutModel Sample
        {
            get
            {
                // The sample holds one detail entry even though `Quantity` is 100.
                return new MaintenanceRolloutModel
                {
                    Category = MaintenanceRolloutCategory.Upgraded,
                    Reason = "normal roll-out",
                    Quantity = 100,
                    Description = "Total connectors successfully upgraded to manifest `2e38e1e7-2d9b-4839-842f-92fc3a410ee9` `636` (`93%`) across `434` customers",
                    Details = new List<MaintenanceRolloutDetailsModel>()
                    {
                        MaintenanceRolloutDetailsModel.Sample
                    }
                };
            }
        }
    }
}
