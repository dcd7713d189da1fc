/*
 * Returns one page of edge servers across customers, with NextToken for fetching the following
 * page. Unlike most samples here, Sample is public.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class AllCustomersEdgeServersGetResultModel
    {
        public IEnumerable<AllCustomersEdgeServerModel> Items { get; set; }

        public string NextToken { get; set; }

        /// <summary>
        /// Assigned on its own; nothing in this model keeps it equal to the number of Items.
        /// </summary>
        public int Count { get; set; }

        public static AllCustomersEdgeServersGetResultModel Sample
        {
            get
            {
                return new AllCustomersEdgeServersGetResultModel
                {
                    Items = new AllCustomersEdgeServerModel[] { AllCustomersEdgeServerModel.Sample },
                    NextToken = "MSE4IWNtOXZkQS0tIyMxITEyIVpHbHpZV0psWkhKdw==",
                    Count = 1
                };
            }
        }
    }
}
