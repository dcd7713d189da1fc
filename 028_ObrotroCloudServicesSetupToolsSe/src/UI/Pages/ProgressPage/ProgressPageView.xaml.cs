/*
 * Loads the progress page's XAML-defined layout when the control is constructed, with no further
 * logic.
 */
using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProgressPage
{
    /// <summary>
    /// Interaction logic for ProgressPageView.xaml
    /// </summary>
    public partial class ProgressPageView : UserControl
    {
        public ProgressPageView()
        {
            InitializeComponent();
        }
    }
}
