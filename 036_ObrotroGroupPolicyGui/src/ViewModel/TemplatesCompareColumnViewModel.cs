using System;
using System.ComponentModel;

using Obrotro.GroupPolicy.DataModel;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// Represents a template that can be selected for comparison
    /// </summary>
    public sealed class TemplatesCompareColumnViewModel : INotifyPropertyChanged
    {
        #region Properties
        public string Header { get; set; }
        /// <summary>
        /// Gets the template on this column
        /// </summary>
        public FilterSetBase FilterSet { get; set; }
        /// <summary>
        /// Gets a value indicating whether this instance is the default policy
        /// </summary>
        public bool IsDefault { get; set; }
        /// <summary>
        /// Define SelectedAction, an action to perform when the instance becomes selected
        /// </summary>
        public Action<TemplatesCompareColumnViewModel> SelectedAction { get; set; }
        public int TabIndex { get; set; }
        #endregion
        #region private fields
        bool _isSelected;
        #endregion
        #region IsSelected
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected for comparing.
        /// </summary>
        public bool IsSelected {
            get { return _isSelected; }
            set
            {
                // Returning early on an unchanged value means SelectedAction and PropertyChanged
                // fire only on a real change, so setting true twice runs the action once.
                if (_isSelected == value) return;
                // The field is stored before SelectedAction runs, so the callback already sees
                // IsSelected as true. Deselecting never invokes it.
                _isSelected = value;
                // If I've become selected, then notify the view model
                if (value && SelectedAction != null)
                    SelectedAction(this);
                OnPropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// Gets or sets the commands.
        /// </summary>
        /// <value>The commands.</value>
        public TemplatesCompareViewModel Commands { get; set; }
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that a last unsubscribe between the null check
            // and the call cannot cause a null dereference.
            var pch = PropertyChanged;
            if (pch != null)
                pch(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
