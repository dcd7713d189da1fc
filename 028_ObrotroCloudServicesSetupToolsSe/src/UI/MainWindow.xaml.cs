namespace Obrotro.CloudServices.SetupTools.Setup.UI
{
    using Obrotro.CloudServices.SetupTools.UI;

    /// <summary>
    /// Main window of the Setup Wizard.
    /// </summary>
    public partial class MainWindow : WindowBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Loads the XAML markup; the view model is supplied separately, as this window creates
            // none.
            this.InitializeComponent();
        }
    }
}
