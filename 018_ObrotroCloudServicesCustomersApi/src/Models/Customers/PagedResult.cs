/*
 * Generic page of items plus next-page token; Count enumerates Items on each read and throws if
 * Items is null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class PagedResult<T>
    {
        public IEnumerable<T> Items { get; set; }

        public string NextToken { get; set; }
        
        public int Count => Items.Count();
    }
}
