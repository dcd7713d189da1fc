/*
 * Wraps the list of names that GetAllowedNames returns and UpdateAllowedNames overwrites.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class AllowedNamesModel
    {
        public IEnumerable<string> AllowedNames { get; set; }
    }
}
