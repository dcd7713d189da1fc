/*
 * Bundles a PolicyEditorMode and a FilterSetBase as two unvalidated, settable properties.
 */
namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    using Obrotro.GroupPolicy.DataModel;

    public sealed class PolicyEditorSetup
    {
        public PolicyEditorMode Mode { get; set; }

        public FilterSetBase FilterSet { get; set; }
    }
}
