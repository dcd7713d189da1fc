using System.Windows;

namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages
{
    /// <summary>
    /// This class is code-behind for the control definition in ResultsView.xaml.
    /// </summary>
    public partial class ResultsView
    {
        /// <summary>
        /// The constructor must call InitializeComponent so the CopyConfirmation element declared
        /// in the markup exists.
        /// </summary>
        public ResultsView()
        {
            InitializeComponent();
        }
    }
}
