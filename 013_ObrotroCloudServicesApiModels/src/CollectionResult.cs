/*
 * Abstract generic base that holds an enumerable of items marked with the Sanitize attribute.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.ApiModels.Sanitize;

namespace Obrotro.CloudServices.ApiModels
{
    public abstract class CollectionResult<T>
    {
        [Sanitize]
        public IEnumerable<T> Items { get; set; }
    }
}
