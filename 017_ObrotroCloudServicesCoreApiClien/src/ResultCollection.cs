/*
 * Generic page of results: the items, their count and a continuation token.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public class ResultCollection<T>
    {
        public IEnumerable<T> Items { get; set; }

        public int Count { get; set; }

        public string NextToken { get; set; }
    }
}
