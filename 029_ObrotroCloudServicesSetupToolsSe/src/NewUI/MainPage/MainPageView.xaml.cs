using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.NewUI.MainPage
{
    /// <summary>
    /// Start page: connectivity, proxy and machine resource status, with the way on to sign in.
    /// </summary>
    public partial class MainPageView : UserControl
    {
        public MainPageView()
        {
            InitializeComponent();
        }
    }
}
