/*
 * Holds a list of registered instances together with a NextToken string returned alongside them.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class AllRegisteredInstancesGetResultModel
    {
        public IEnumerable<RegisteredInstanceModel> Items { get; set; }

        public string NextToken { get; set; }
    }
}
