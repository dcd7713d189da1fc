/*
 * Groups a preferred identifier, an identifier sequence that stays null unless assigned, and an
 * unchecked minute count.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerLeaseModel
    {
        public string PreferredId { get; set; }
        public IEnumerable<string> IdList { get; set; }
        public int Minutes { get; set; }
    }
}
