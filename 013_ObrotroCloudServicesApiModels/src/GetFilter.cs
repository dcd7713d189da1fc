/*
 * Paging filter that flattens its take count and next token into two key/value pairs, always in
 * the order Take, NextToken.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.ApiModels
{
    public sealed class GetFilter
    {
        public int Take { get; set; }

        public string NextToken { get; set; }

        public KeyValuePair<string, string>[] ToKeyValuePairs()
        {
            // A null token becomes an empty string, so Take 20 with no token gives ("Take","20")
            // and ("NextToken","").
            return new[]
            {
                new KeyValuePair<string, string>("Take", Take.ToString()),
                new KeyValuePair<string, string>("NextToken", NextToken ?? string.Empty)
            };
        }
    }
}
