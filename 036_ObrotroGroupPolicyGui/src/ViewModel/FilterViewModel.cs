/*
 * Pairs a filter definition with its filter nodes, and at construction derives which nodes are
 * enabled and whether any exist.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class FilterViewModel
    {
        /// <summary>
        /// Leaves every property at its default: null sequences and Configured false.
        /// </summary>
        public FilterViewModel()
        {
        }

        public FilterViewModel(FilterDefinition filterAttribute, IEnumerable<FilterNode> filterNodes)
        {
            FilterAttribute = filterAttribute;
            FilterNodes = filterNodes;
            // Where is deferred, so each node's enabled state is read when the sequence is
            // enumerated, not fixed here.
            EnabledFilterNodes = filterNodes.Where(f => f.Filter.Enabled);
            Configured = filterNodes.Any();
        }

        public FilterDefinition FilterAttribute { get; private set; }

        public IEnumerable<FilterNode> FilterNodes { get; private set; }

        public IEnumerable<FilterNode> EnabledFilterNodes { get; private set; }

        public bool Configured { get; private set; }
    }
}
