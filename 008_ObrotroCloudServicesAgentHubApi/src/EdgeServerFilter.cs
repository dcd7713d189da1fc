/*
 * Pages edge server queries by a take count and an optional continuation token.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerFilter
    {
        public EdgeServerFilter(int take, string nextToken = null)
        {
            this.Take = take;
            this.NextToken = nextToken;
        }

        private EdgeServerFilter()
        {
        }

        public int Take { get; set; }

        public string NextToken { get; set; }

        /// <summary>
        /// Returns a new instance on every read, with Take 0 and NextToken null, so changing one
        /// instance does not affect another.
        /// </summary>
        public static EdgeServerFilter None
        {
            get 
            {
                return new EdgeServerFilter();
            }
        }
    }
}
