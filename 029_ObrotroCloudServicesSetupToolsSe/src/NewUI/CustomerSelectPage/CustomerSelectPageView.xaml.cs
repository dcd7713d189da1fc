using System.Windows;
using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.NewUI.CustomerSelectPage
{
    /// <summary>
    /// This view is for selecting customer and location
    /// </summary>
    public partial class CustomerSelectPageView 
    {
        public CustomerSelectPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// On loaded, populate list of discovered customers
        /// </summary>
        private void CustomerName_OnLoaded(object sender, RoutedEventArgs e)
        {
            ((CustomerSelectPageViewModel)DataContext).RefreshCustomers();
        }

        /// <summary>
        /// Select customer, update the list of locations, enable install button
        /// </summary>
        private async void CustomerName_OnChanged(object sender, RoutedEventArgs e)
        {
            ((CustomerSelectPageViewModel)DataContext).DisableControls();
            // Both combo boxes stay disabled until the location lookup finishes, so a second pick
            // cannot start an overlapping refresh.
            await ((CustomerSelectPageViewModel)DataContext).RefreshLocation();
            ((CustomerSelectPageViewModel)DataContext).EnableControls();
        }

        /// <summary>
        /// Any location change, including one set by the view model, enables Install.
        /// </summary>
        private void Location_OnChanged(object sender, RoutedEventArgs e)
        {
            ((CustomerSelectPageViewModel)DataContext).EnableNext();
        }

        private void Disable_OnMouseWheel(object sender, RoutedEventArgs e)
        {
            // Marks wheel events handled so scrolling over a combo box does not change the
            // selection by accident.
            e.Handled = true;
        }
    }
}
