/*
 * Shows a Windows Forms message box from settings held in toolkit-neutral enums, so callers of the
 * dialog host need no Windows Forms types. A caller sets Caption, Text, Icon and Buttons. Show
 * then takes the owner window's handle and wraps it so the box is modal to that window. It
 * translates the enums, and records the button pressed in Result.
 */
using System;
using System.Windows.Forms;
using Obrotro.Console.CommonControls.DialogHost;

namespace Obrotro.Windows
{
    public enum CtxMessageBoxIcon
    {
        None,
        Information,
        Warning,
        Exclamation,
        Error,
        ErrorCrit
    }

    public enum CtxMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    public enum CtxMessageBoxResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }

    /// <summary>
    /// A message box shown through a dialog host; after it closes, Result holds the button the user chose, and Show
    /// returns true for OK and Yes.
    /// </summary>
    public sealed class CtxMessageBox : IDialogHostComponent
    {
        public string Caption { get; set; }

        public string Text { get; set; }

        public CtxMessageBoxIcon Icon { get; set; }

        public CtxMessageBoxButton Buttons { get; set; }

        /// <summary>
        /// Stays None until Show runs, and also after a close whose result has no counterpart here.
        /// </summary>
        public CtxMessageBoxResult Result { get; private set; }

        /// <summary>
        /// Cancel and No both return false, so with YesNoCancel a caller must read Result to tell
        /// them apart.
        /// </summary>
        public bool Show(IntPtr owner)
        {
            var result = MessageBox.Show(new OwnerWindow(owner), Text, Caption, ToButtons(Buttons), ToIcon(Icon));
            Result = ToResult(result);
            return Result == CtxMessageBoxResult.OK || Result == CtxMessageBoxResult.Yes;
        }

        private static MessageBoxButtons ToButtons(CtxMessageBoxButton buttons)
        {
            switch (buttons)
            {
                case CtxMessageBoxButton.OKCancel:
                    return MessageBoxButtons.OKCancel;
                case CtxMessageBoxButton.YesNo:
                    return MessageBoxButtons.YesNo;
                case CtxMessageBoxButton.YesNoCancel:
                    return MessageBoxButtons.YesNoCancel;
                // OK and any value outside the enum fall back to a single OK button.
                default:
                    return MessageBoxButtons.OK;
            }
        }

        private static MessageBoxIcon ToIcon(CtxMessageBoxIcon icon)
        {
            switch (icon)
            {
                case CtxMessageBoxIcon.Information:
                    return MessageBoxIcon.Information;
                case CtxMessageBoxIcon.Warning:
                    return MessageBoxIcon.Warning;
                case CtxMessageBoxIcon.Exclamation:
                    return MessageBoxIcon.Exclamation;
                case CtxMessageBoxIcon.Error:
                // ErrorCrit has no icon of its own in Windows Forms and shares the Error icon.
                case CtxMessageBoxIcon.ErrorCrit:
                    return MessageBoxIcon.Error;
                default:
                    // None and unknown values show no icon.
                    return MessageBoxIcon.None;
            }
        }

        private static CtxMessageBoxResult ToResult(DialogResult result)
        {
            switch (result)
            {
                case DialogResult.OK:
                    return CtxMessageBoxResult.OK;
                case DialogResult.Cancel:
                    return CtxMessageBoxResult.Cancel;
                case DialogResult.Yes:
                    return CtxMessageBoxResult.Yes;
                case DialogResult.No:
                    return CtxMessageBoxResult.No;
                // Abort, Retry, Ignore and other results map to None.
                default:
                    return CtxMessageBoxResult.None;
            }
        }

        /// <summary>
        /// Lets a bare window handle serve as the IWin32Window owner that MessageBox.Show needs.
        /// </summary>
        private sealed class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
