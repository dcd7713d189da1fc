/*
 * Code-behind for the uninstall window; its constructor only loads the XAML-defined content.
 */
using Obrotro.CloudServices.SetupTools.UI;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Uninstall
{
    public partial class UninstallWindow : WindowBase
    {
        public UninstallWindow()
        {
            InitializeComponent();
        }
    }
}
