using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.NewUI.AuthPage
{
    /// <summary>
    /// Interaction logic for AuthPageView.xaml
    /// </summary>
    public partial class AuthPageView : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the XAML tree, creating ContentGrid and ProgressSpinner.
        /// </summary>
        public AuthPageView() => InitializeComponent();
    }
}
