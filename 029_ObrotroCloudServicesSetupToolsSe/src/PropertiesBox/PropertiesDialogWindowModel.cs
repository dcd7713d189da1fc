using System;
using Obrotro.CloudServices.SetupTools.UI;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.PropertiesBox
{
    /// <summary>
    /// The dialog that lists the setup's command-line parameters (the help action of the bundle).
    /// </summary>
    public sealed class PropertiesDialogWindowModel : IDialogHostComponent
    {
        public PropertiesDialogWindowModel()
        {
            Caption = string.Empty;
        }

        /// <summary>
        /// Gets or sets the dialog caption.
        /// </summary>
        public string Caption { get; set; }

        public bool Show(IntPtr parentHandle)
        {
            var window = new PropertiesDialogWindow
            {
                DataContext = this
            };

            return window.ShowDialog().GetValueOrDefault();
        }
    }
}
