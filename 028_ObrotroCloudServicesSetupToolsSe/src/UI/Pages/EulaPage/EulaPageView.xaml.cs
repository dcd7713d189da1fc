using System.Windows.Controls;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaPage
{
    /// <summary>
    /// The Eula page
    /// </summary>
    public partial class EulaPageView : UserControl
    {
        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public EulaPageView()
        {
            // Builds the element tree declared in the matching XAML, which is an empty grid.
            InitializeComponent();
        }
        #endregion

    }
}
