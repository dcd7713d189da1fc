/*
 * Code-behind for the connectivity testing view; it only loads the markup-defined layout.
 */
using System.Windows.Controls;

namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages;

public partial class TestingConnectivityView : UserControl
{
    public TestingConnectivityView()
    {
        InitializeComponent();
    }
}
