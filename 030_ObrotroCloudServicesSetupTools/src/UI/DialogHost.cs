using System;
using System.Windows;
using System.Windows.Interop;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// Shows dialogs over a WPF window, or without a parent.
    /// </summary>
    public sealed class DialogHost : IDialogHost
    {
        private readonly Window _parentWindow;

        public DialogHost()
        {
        }

        public DialogHost(Window parentWindow)
        {
            _parentWindow = parentWindow ?? throw new ArgumentNullException(nameof(parentWindow));
        }

        /// <summary>
        /// Creates the parent window's handle if the window has not been shown yet.
        /// </summary>
        public IntPtr ParentWindowHandle => _parentWindow == null ? IntPtr.Zero : new WindowInteropHelper(_parentWindow).EnsureHandle();

        public bool ShowDialog(IDialogHostComponent component)
        {
            if (component == null)
            {
                throw new ArgumentNullException(nameof(component));
            }

            // Dialogs are windows, so they are shown on the parent window's thread.
            if (_parentWindow != null && !_parentWindow.Dispatcher.CheckAccess())
            {
                return _parentWindow.Dispatcher.Invoke(() => component.Show(ParentWindowHandle));
            }

            return component.Show(ParentWindowHandle);
        }
    }
}
