namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    using Obrotro.Console.CommonControls.DialogHost;
    using Obrotro.GroupPolicy.DataModel;
    using Obrotro.GroupPolicy.Filters;

    /// <summary>
    /// This class is used to serialize all the data required to start the Filter Editor.
    /// </summary>
    public sealed class FilterEditorSetup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEditorSetup"/> class.
        /// </summary>
        /// <param name="filterSet">The filter set to be edited.</param>
        /// <param name="filterAttribute">The attribute.</param>
        public FilterEditorSetup(FilterSet filterSet, FilterDefinition filterAttribute)
        {
            // Both values are stored as given, without a null check, so the properties return
            // whatever the caller passed, including null.
            this.FilterSet = filterSet;
            this.FilterAttribute = filterAttribute;
        }

        /// <summary>
        /// Gets the FilterSet about to be edited 
        /// </summary>
        public FilterSet FilterSet { get; private set; }

        /// <summary>
        /// Gets the FilterAttribute about to be edited
        /// </summary>
        public FilterDefinition FilterAttribute { get; private set; }
    }
}
