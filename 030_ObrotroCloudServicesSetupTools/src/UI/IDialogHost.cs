using System;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// Shows dialogs over a parent window.
    /// </summary>
    public interface IDialogHost
    {
        /// <summary>
        /// The handle of the parent window, or zero when the dialogs have no parent.
        /// </summary>
        IntPtr ParentWindowHandle { get; }

        /// <summary>
        /// Shows the dialog and returns whether the user accepted it.
        /// </summary>
        bool ShowDialog(IDialogHostComponent component);
    }
}
