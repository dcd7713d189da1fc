namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI
{
    /// <summary>
    /// Interaction logic for CoffeeScreenView.xaml
    /// </summary>
    public partial class CoffeeScreenView 
    {
        public CoffeeScreenView()
        {
            InitializeComponent();
        }
    }
}
