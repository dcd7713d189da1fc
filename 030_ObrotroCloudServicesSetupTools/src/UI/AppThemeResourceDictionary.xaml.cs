using System.Windows;

namespace Obrotro.CloudServices.SetupTools.UI
{
    /// <summary>
    /// The setup application's theme: the data templates through which <see cref="WindowBase"/> windows show their view
    /// models, the wizard among them. The application merges it into its resources.
    /// </summary>
    public partial class AppThemeResourceDictionary : ResourceDictionary
    {
        public AppThemeResourceDictionary()
        {
            InitializeComponent();
        }
    }
}
