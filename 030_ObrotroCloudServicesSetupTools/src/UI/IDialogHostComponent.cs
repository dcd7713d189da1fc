using System;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// A dialog that a <see cref="IDialogHost"/> can show.
    /// </summary>
    public interface IDialogHostComponent
    {
        /// <summary>
        /// Shows the dialog modally over the window with the given handle (zero for none) and returns whether the user accepted it.
        /// </summary>
        bool Show(IntPtr parentHandle);
    }
}
