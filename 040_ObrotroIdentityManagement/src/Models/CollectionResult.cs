/*
 * Abstract base for result types that expose their entries as a settable Items sequence.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Models
{
    public abstract class CollectionResult<T>
    {
        protected CollectionResult() { }
        public IEnumerable<T> Items { get; set; }
    }
}
