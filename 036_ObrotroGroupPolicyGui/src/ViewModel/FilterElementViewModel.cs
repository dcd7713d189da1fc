/*
 * Wraps one FilterNode for display and pairs it with the localized name of its definition as the
 * filter type text.
 */
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.Views.EditControls;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.Presentation.Input;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class FilterElementViewModel
    {
        public FilterElementViewModel(FilterNode filterNode)
        {
            FilterNode = filterNode;
            // The name is copied once here, so later changes on the definition are not picked up.
            FilterType = filterNode.Definition.LocalizedName;
        }

        public FilterNode FilterNode { get; private set; }
        public string FilterType { get; private set; }
    }
}
