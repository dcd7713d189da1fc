using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProxyConfiguration
{
    /// <summary>
    /// Edits the proxy address and bypass list of the proxy configuration page.
    /// </summary>
    public partial class ProxyConfigurationPageView : UserControl
    {
        public ProxyConfigurationPageView()
        {
            InitializeComponent();
        }
    }
}
