using System.ComponentModel;

using Obrotro.GroupPolicy.DataModel;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// Represents a setting category in the settings category view.
    /// </summary>
    public sealed class SettingCategoryViewModel : INotifyPropertyChanged
    {
        private CategoryTree _category;

        /// <summary>
        /// Initializes a new instance of the SettingCategoryViewModel class.
        /// </summary>
        /// <param name="category">The view model representation of a category.</param>
        public SettingCategoryViewModel(CategoryTree category)
        {
            Category = category;
        }

        /// <summary>
        /// Gets the setting category.
        /// </summary>
        public CategoryTree Category
        {
            get { return _category; }

            // The private setter still raises the Category change, but only the constructor
            // assigns it, so no handler can be attached yet when it fires.
            private set
            {
                _category = value;

                OnPropertyChanged("Category");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
