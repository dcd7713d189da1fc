/*
 * Wraps one SettingInstance and its definition for display, and UpdateViewControl raises a change
 * for Setting so bound views read the same object again after it has changed elsewhere.
 */
using System;
using System.Windows;
using System.ComponentModel;

using Obrotro.GroupPolicy.DataModel;
using Obrotro.Presentation.Input;
using Obrotro.Windows;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// Represents the view model of a policy setting.
    /// </summary>
    public class SettingViewModel : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the SettingViewModel class.
        /// </summary>
        /// <param name="setting">The setting for which the view model is instantiated.</param>
        public SettingViewModel(SettingInstance setting)
        {
            this.Setting = setting;
            Definition = setting.Definition;
        }

        public SettingInstance Setting { get; private set; }
        public SettingDefinition Definition { get; private set; }

        public void UpdateViewControl()
        {
            OnPropertyChanged("Setting");
        }

        /// <summary>
        /// A plain auto-property that raises no PropertyChanged, so bindings see a new value only
        /// when they read it again.
        /// </summary>
        public bool NotApplicable { get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IDisposable Members

        private bool disposed;

        /// <summary>
        /// Only records that disposal has run; later calls find the flag set and do nothing, and
        /// subclasses can override this to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
