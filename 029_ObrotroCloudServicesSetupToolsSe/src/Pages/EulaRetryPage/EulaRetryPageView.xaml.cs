using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaRetryPage
{
    /// <summary>
    /// Tells the user that the terms of service were not accepted; the wizard's Retry button goes back to them.
    /// </summary>
    public partial class EulaRetryPageView : UserControl
    {
        public EulaRetryPageView()
        {
            InitializeComponent();
        }
    }
}
