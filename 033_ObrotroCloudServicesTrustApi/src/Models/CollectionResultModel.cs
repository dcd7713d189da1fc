/*
 * Generic wrapper for a response whose payload is a list of Items; subclasses add their own
 * fields.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class CollectionResultModel<T>
    {
        public IEnumerable<T> Items { get; set; }
    }
}
