/*
 * One page of items plus a continuation token; both are marked Sanitize, and the token also
 * carries the LongString validation attribute.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.ApiModels
{
    public class SegmentResult<T>
    {
        [Sanitize]
        public IEnumerable<T> Items { get; set; }

        [Sanitize]
        [LongString]
        public string ContinuationToken { get; set; }
    }
}
