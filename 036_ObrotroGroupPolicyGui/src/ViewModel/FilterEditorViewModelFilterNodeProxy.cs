/*
 * Wraps one filter node for the editor's list, exposing its filter's synopsis and enabled state.
 * It turns the filter's change events into events under the proxy's own property names.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.DataModel;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public class FilterEditorViewModelFilterNodeProxy : INotifyPropertyChanged
    {
        public FilterEditorViewModelFilterNodeProxy(FilterNode fn)
        {
            FilterNode = fn;
            FilterNode.Filter.PropertyChanged += InnerPropertyChanged;
        }

        /// <summary>
        /// Only Synopsis, Enabled and the empty name are passed on, and other filter properties are
        /// ignored. The empty name means all properties changed and is forwarded the same way, so
        /// bindings re-read both values.
        /// </summary>
        private void InnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Synopsis" :
                    OnPropertyChanged("FilterSynopsis");
                    break;
                case "Enabled" :
                    OnPropertyChanged("FilterEnabled");
                    break;
                case "" :
                    OnPropertyChanged(string.Empty);
                    break;
            }
        }

        public FilterNode FilterNode { get; private set; }

        public string FilterSynopsis { get { return FilterNode.Filter.Synopsis; } }

        public bool FilterEnabled { get { return FilterNode.Filter.Enabled; } }

        #region INotifyPropertyChanged Members

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
