/*
 * Loads the failure page's XAML-defined layout when the control is constructed, with no further
 * logic.
 */
using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.FailurePage
{
    /// <summary>
    /// Interaction logic for FailurePageView.xaml
    /// </summary>
    public partial class FailurePageView : UserControl
    {
        public FailurePageView()
        {
            InitializeComponent();
        }
    }
}
