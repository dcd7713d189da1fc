/*
 * Code-behind of the dialog that lists the command-line parameters. Its close handler sets the
 * result to true, so the model's Show returns true after a normal close.
 */
using System.Windows;
using Obrotro.CloudServices.SetupTools.UI;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.PropertiesBox
{
    /// <summary>
    /// Shows the setup's command-line parameters.
    /// </summary>
    public partial class PropertiesDialogWindow : WindowBase
    {
        public PropertiesDialogWindow()
        {
            InitializeComponent();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
