/*
 * Builds the setup wizard's main view model. The constructor formats the window title from the
 * bootstrapper's display name and copies the setup arguments. It then builds the wizard and packs
 * these objects into one shared-data object, which each page view model receives. Pages are
 * created only after that object exists, and the wizard is started only after the pages are
 * registered. A window close or a wizard cancel is passed to the page model whose wizard page is
 * selected, and that model decides whether the close goes ahead.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
    using Obrotro.CloudServices.SetupTools.Setup.Properties;
    using Obrotro.CloudServices.SetupTools.UI;
    using Obrotro.CloudServices.SetupTools.Setup.UI.Pages;
    using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaPage;
    using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.FailurePage;
    using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProgressPage;
    using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.SuccessPage;
    using Obrotro.Presentation.Controls.PropertyEditors;
    using Obrotro.Presentation.Input;
    using Log = CWSM.Utilities.Logging.Log;

    /// <summary>
    /// Aggregates the models for the wizard panels and manages the interaction between them.
    /// </summary>
    public sealed class MainViewModel : WindowViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        /// <param name="setup">Object that holds initialization arguments.</param>
        /// <param name="metaInstallerLogger">MetaInstaller logger.</param>
        public MainViewModel(MainViewModelSetup setup, Log metaInstallerLogger)
        {
            this.Title = Resources.TitleFull(setup.InstallationManager.BootstrapperApplicationData.Properties.DisplayName);
            this.InstallationManager = setup.InstallationManager;
            this.ResourceProvider = setup.ResourceProvider;
            this.DialogHost = setup.DialogHost;
            // The wizard must exist before the shared data is built, because the shared data holds
            // this same wizard instance for the pages.
            this.Wizard = this.CreateWizard();

            this.DisableWindow = false;

            this.CloseCommand = new SimpleCommand(this.InvokeCloseAction);

            this.SharedData = new MainViewModelSharedData
            {
                InstallationManager = this.InstallationManager,
                ResourceProvider = this.ResourceProvider,
                DialogHost = this.DialogHost,
                Wizard = this.Wizard,
                Configure = setup.Configure,
                MetaInstallerLogger = metaInstallerLogger
            };
            // Order matters here: the page models read SharedData when they are constructed, and
            // Start runs only once InitializePages has registered their wizard pages.
            this.InitializeWizardPages();
            this.Wizard.Start();
        }

        public string Title { get; private set; }

        public InstallationManager InstallationManager { get; private set; }

        public IResourceProvider ResourceProvider { get; private set; }

        public IDialogHost DialogHost { get; private set; }

        public Wizard Wizard { get; private set; }

        public ICommand CloseCommand { get; private set; }

        public bool Configure { get; private set; }

        public bool DisableWindow { get; private set; }

        /// <inheritdoc />
        public override void NotifyViewClosing(CancelEventArgs e)
        {
            // A false result from the current page vetoes the close, so setting Cancel keeps the
            // window open.
            if (!this.ProcessCancel())
            {
                e.Cancel = true;
            }
        }

        private MainViewModelSharedData SharedData { get; set; }

        private Wizard CreateWizard()
        {
            var wizard = new Wizard
            {
                IsOrientationPaneVisible = false
            };

            // The Finish button starts disabled, and its caption comes from the localized
            // resources.
            wizard.FinishButton.IsEnabled = false;
            wizard.FinishButton.Text = Resources.FinishButtonText;

            // The cancel argument is ignored, so pressing the wizard's Cancel takes the same close
            // path as CloseCommand.
            wizard.CancelAction = _ =>
            {
                this.InvokeCloseAction();
            };

            return wizard;
        }

        private IList<PageViewModel> Pages { get; set; }

        private void InitializeWizardPages()
        {
            // The array order sets the order of pages handed to the wizard: EULA, progress,
            // success, then failure.
            this.Pages = new PageViewModel[]
            {
                new EulaPageViewModel(this.SharedData),
                new ProgressPageViewModel(this.SharedData),
                new SuccessPageViewModel(this.SharedData),
                new FailurePageViewModel(this.SharedData)
            };

            this.Wizard.InitializePages(this.Pages.Select(x => x.WizardPage));
        }

        private bool ProcessCancel()
        {
            // Single throws if no page model, or more than one, owns the selected wizard page.
            // Each model must therefore contribute a distinct WizardPage.
            return this.Pages.Single(x => x.WizardPage == this.Wizard.SelectedPage).NotifyCancel();
        }
    }

    /// <summary>
    /// Holds arguments for <see cref="MainViewModel"/> initialization.
    /// </summary>
    public sealed class MainViewModelSetup
    {
        /// <summary>
        /// Gets or sets the installation manager controlling the setup process.
        /// </summary>
        public InstallationManager InstallationManager { get; set; }

        /// <summary>
        /// Gets or sets the resource provider providing access to additional resources.
        /// </summary>
        public IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// Gets or sets the dialog host providing access to dialogue windows.
        /// </summary>
        public IDialogHost DialogHost { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether connector is using the configure flow.
        /// </summary>
        public bool Configure { get; set; }
    }

    /// <summary>
    /// A single instance is built by MainViewModel and handed to every page model. Besides the
    /// services, it carries settable Success, Canceled and Exception fields that hold the outcome
    /// state.
    /// </summary>
    public sealed class MainViewModelSharedData
    {
        public InstallationManager InstallationManager { get; set; }

        public IResourceProvider ResourceProvider { get; set; }

        public IDialogHost DialogHost { get; set; }

        public Wizard Wizard { get; set; }

        public bool Success { get; set; }

        public bool Canceled { get; set; }

        public bool Configure { get; set; }

        public Log MetaInstallerLogger { get; set; }

        public Exception Exception { get; set; }
    }
}
