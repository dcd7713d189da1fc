/*
 * Code-behind for the terms-of-service page view; it only loads the XAML-defined components.
 */
using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaPage
{
    /// <summary>
    /// Interaction logic for EulaPageView.xaml
    /// </summary>
    public partial class EulaPageView : UserControl
    {
        public EulaPageView()
        {
            InitializeComponent();
        }
    }
}
