using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.SuccessPage
{
    /// <summary>
    /// Shows the outcome of a successful install.
    /// </summary>
    public partial class SuccessPageView : UserControl
    {
        public SuccessPageView()
        {
            InitializeComponent();
        }
    }
}
