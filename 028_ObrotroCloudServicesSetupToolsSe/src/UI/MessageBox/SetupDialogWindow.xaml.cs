using System.Windows;
using Obrotro.CloudServices.SetupTools.UI;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox
{
    /// <summary>
    /// SetupApplication dialog window
    /// </summary>
    public partial class SetupDialogWindow : WindowBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetupDialogWindow()
        {
            InitializeComponent();
        }

        private void Accept(object sender, RoutedEventArgs e)
        {
            // Every button routes here, so any of OK, Yes, No or Cancel returns true from
            // ShowDialog.
            DialogResult = true;
            Close();
        }
    }
}
