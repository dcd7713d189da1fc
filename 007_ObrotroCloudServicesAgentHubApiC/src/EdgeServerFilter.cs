/*
 * Holds paging input, a count and an optional continuation token, set through the public
 * constructor; None builds a new instance on each access, with Take 0 and a null token.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerFilter
    {
        public EdgeServerFilter(int take, string nextToken = null)
        {
            Take = take;
            NextToken = nextToken;
        }

        private EdgeServerFilter()
        {
            // Hide default constructor
        }

        public int Take { get; set; }

        public string NextToken { get; set; }

        public static EdgeServerFilter None => new();
    }
}
