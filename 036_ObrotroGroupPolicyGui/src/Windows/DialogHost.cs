using System;
using System.Windows;
using System.Windows.Forms;

namespace Obrotro.Console.CommonControls.DialogHost
{
    /// <summary>
    /// Shows the dialogs of the policy editors over the window of their host (the console, or the farm console that
    /// embeds the nodes). Each method returns true when the user accepted the dialog.
    /// </summary>
    public interface IDialogHost
    {
        bool ShowDialog(Window dialog);

        bool ShowDialog(Form dialog);

        bool ShowDialog(CommonDialog dialog);

        bool ShowDialog(IDialogHostComponent component);
    }

    /// <summary>A dialog that shows itself over a given owner window and tells whether the user accepted it.</summary>
    public interface IDialogHostComponent
    {
        bool Show(IntPtr owner);
    }
}
