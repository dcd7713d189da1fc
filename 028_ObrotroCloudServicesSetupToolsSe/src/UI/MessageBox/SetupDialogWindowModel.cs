using System;
using Obrotro.Presentation;
using Obrotro.CloudServices.SetupTools.UI;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox
{
    /// <summary>
    /// The SetupApplication dialog window data model
    /// </summary>
    public sealed class SetupDialogWindowModel : IDialogHostComponent
    {
        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public SetupDialogWindowModel()
        {
            // Defaults give an empty OK-only dialog with no icon, so callers only set what they
            // need.
            Caption = string.Empty;
            Text = string.Empty;
            Buttons = MessageDialogButton.Ok;
            Icon = MessageDialogIcon.None;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the dialog caption
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the dialog text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the buttons displayed
        /// </summary>
        public MessageDialogButton Buttons { get; set; }

        /// <summary>
        /// Gets or sets the icon displayed
        /// </summary>
        public MessageDialogIcon Icon { get; set; }

        #endregion

        #region IDialogHostComponent Members

        /// <summary>
        /// Displays the dialog
        /// </summary>
        /// <param name="parentHandle">The dialog's parent window handle</param>
        /// <returns>A value indicating the user's response</returns>
        public Boolean Show(IntPtr parentHandle)
        {
            // The window binds its caption and text to this model through DataContext.
            var messageBox = new SetupDialogWindow
            {
                DataContext = this
            };

            // A dialog closed without a result yields null, which counts as false; only a button
            // press sets true.
            return messageBox.ShowDialog().GetValueOrDefault();
        }
        #endregion
    }
}
