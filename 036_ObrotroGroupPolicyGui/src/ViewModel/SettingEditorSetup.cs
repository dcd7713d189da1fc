using Obrotro.GroupPolicy.DataModel;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// Holds the filter set and the setting to be edited by the setting editor.
    /// </summary>
    public sealed class SettingEditorSetup
    {
        /// <summary>
        /// Initializes a new instance of the SettingEditorSetup class.
        /// </summary>
        /// <param name="filterSet">The filter set that holds the setting.</param>
        /// <param name="setting">The setting to edit.</param>
        public SettingEditorSetup(FilterSetBase filterSet, SettingInstance setting)
        {
            FilterSet = filterSet;
            Setting = setting;
        }

        /// <summary>
        /// Both values are fixed at construction. The setting editor resolves this object from its
        /// container to learn what to edit and where.
        /// </summary>
        public FilterSetBase FilterSet { get; private set; }
        public SettingInstance Setting { get; private set; }
    }
}
