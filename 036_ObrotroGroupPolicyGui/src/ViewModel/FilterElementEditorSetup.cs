/*
 * Carries the inputs for the filter editor: the filter set and the filter definition, plus a
 * FilterNode only when an existing filter is edited. FilterElementEditorViewModel treats a null
 * FilterNode as the request to create a new filter.
 */
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.Views.EditControls;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.Presentation.Input;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class FilterElementEditorSetup
    {
        public FilterElementEditorSetup(FilterSet filterSet, FilterDefinition filterAttribute)
        {
            FilterSet = filterSet;
            FilterAttribute = filterAttribute;
        }

        /// <summary>
        /// This constructor is for editing an existing filter; the two-argument constructor leaves
        /// FilterNode null, which means a new filter.
        /// </summary>
        public FilterElementEditorSetup(FilterSet filterSet, FilterDefinition filterAttribute, FilterNode filterNode) : this(filterSet, filterAttribute)
        {
            FilterNode = filterNode;
        }

        public FilterSet FilterSet { get; private set; }

        public FilterDefinition FilterAttribute { get; private set; }

        public FilterNode FilterNode { get; private set; }
    }
}
