using System;
using System.ComponentModel;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// View model of a <see cref="WindowBase"/> window: it asks its window to close and is told when the window is closing.
    /// </summary>
    public abstract class WindowViewModel : ObservableBase
    {
        /// <summary>
        /// Raised when the view model asks its window to close.
        /// </summary>
        public event EventHandler CloseRequested;

        /// <summary>
        /// Called when the window is about to close; set <see cref="CancelEventArgs.Cancel"/> to keep it open.
        /// </summary>
        public virtual void NotifyViewClosing(CancelEventArgs e)
        {
        }

        /// <summary>
        /// Asks the window to close; the window then calls <see cref="NotifyViewClosing"/>.
        /// </summary>
        protected void InvokeCloseAction()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
