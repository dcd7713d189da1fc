/*
 * Runs the setup wizard window. The constructor copies the installer services from a setup object
 * and builds a wizard whose cancel and finish actions both close the window. It then gathers
 * everything the pages need into one shared data object and runs prerequisite checks that add
 * messages to the error list. Next it picks the page sequence from the configure flag and the
 * installer mode, and starts the wizard. When the window is closing, the currently selected page
 * decides whether the close may go ahead. The order of steps matters: SharedData must exist before
 * the checks and the pages are built, and pages must be given to the wizard before it starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Windows.Threading;

using Obrotro.CloudServices.SetupTools.Setup.Properties;
using Resources = Obrotro.CloudServices.SetupTools.Setup.Properties.Resources;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.AuthenticationPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ErrorPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.CustomerPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaRetryPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.FailurePage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProxyConfigurationPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProgressPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.SuccessPage;

using Obrotro.CloudServices.ConnectivityCheck.Shared.UI;
using Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages;

using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.Presentation.Input;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    using AgentFoundation = Obrotro.CloudServices.AgentFoundation.Common;
    using System.Windows.Input;

    public sealed class MainViewModel : WindowViewModel
    {
        public MainViewModel(MainViewModelSetup setup)
        {
            Title = Properties.Resources.TitleFull(setup.InstallationManager.BootstrapperApplicationData.Properties.DisplayName);
            InstallationManager = setup.InstallationManager;
            ResourceProvider = setup.ResourceProvider;
            RegistrySettings = setup.RegistrySettings;
            DialogHost = setup.DialogHost;

            // The wizard is built before SharedData so that the shared object can hand it to every
            // page.
            Wizard = CreateWizard();
            DisableWindow = false;

            CloseCommand = new SimpleCommand(InvokeCloseAction);

            // A single instance is passed to every page, so a value one page writes can be read by
            // the next. ErrorList and WarningList are the caller's list objects, so messages added
            // here show up in the caller's collections.
            SharedData = new UI.MainViewModelSharedData
            {
                ApplicationId = setup.ApplicationId,
                InstallationManager = InstallationManager,
                ResourceProvider = ResourceProvider,
                DialogHost = DialogHost,
                Wizard = Wizard,
                Configure = setup.Configure,
                Configuration = new UI.MainViewModelSharedData.ConfigurationSettings()
                {
                    CasToken = string.Empty,
                    DiscoveredCustomers = new List<UI.CustomerData>(),
                    SelectedCustomerName = string.Empty,
                    SelectedLocationId = string.Empty,
                    EscIsOn = false,
                    NoValidCertificate = false,
                    DownloadUrl = setup.DownloadUrl,
                    GalnozoServiceUrlFormat = setup.GalnozoServiceFormatUrl
                },
                Logger = setup.Logger,
                ErrorList = setup.ErrorList,
                WarningList = setup.WarningList
            };
            // The checks write flags into SharedData.Configuration and messages into ErrorList, so
            // this call must follow SharedData's creation and come before the pages read those
            // values.
            CheckPrerequisites(setup.BundleOriginalSource);
            InitializeWizardPages(setup.Configure, setup.ConnTestConfig);
            // Start is called only after InitializeWizardPages has given the wizard its pages.
            Wizard.Start();
        }

        public string Title { get; }
        
        public MetaInstaller.InstallationManager InstallationManager { get; }

        public AgentFoundation.Registry.ISettings RegistrySettings { get; }

        public IResourceProvider ResourceProvider { get; }

        public IDialogHost DialogHost { get; }

        public Wizard Wizard { get; }

        public ICommand CloseCommand { get; }

        public bool DisableWindow { get; private set; }

        /// <summary>
        /// Stops the close when the selected page refuses the cancel, so the window stays open.
        /// </summary>
        public override void NotifyViewClosing(CancelEventArgs e)
        {
            if (!ProcessCancel())
            {
                e.Cancel = true;
            }
        }

        public UI.MainViewModelSharedData SharedData { get; set; }

        private Wizard CreateWizard()
        {
            Wizard wizard = new Wizard();
            wizard.IsOrientationPaneVisible = false;
            wizard.CancelAction = x =>
            {
                InvokeCloseAction();
            };
            wizard.FinishAction = x =>
            {
                InvokeCloseAction();
            };
            return wizard;
        }

        /// <summary>
        /// Stays null until InitializeWizardPages runs; ProcessCancel looks up the selected page in
        /// it.
        /// </summary>
        private IList<PageViewModel> Pages { get; set; }

        private void InitializeWizardPages(bool configure, ConnectivityCheckSettings connTestSettings)
        {
            var sharedConnectivityData = new SharedConnectivityData();
            SharedData.SharedConnectivityData = sharedConnectivityData;
            SharedData.InstallerMode = connTestSettings.InstallerMode;
            // Without configure, the wizard shows only progress, success and failure, and skips
            // authentication, customer choice and the EULA.
            if (!configure)
            {
                Pages = new PageViewModel[]
                {
                    new ProgressPageViewModel(SharedData),
                    new SuccessPageViewModel(SharedData),
                    new FailurePageViewModel(SharedData)
                };
            }
            else
            {
                var connectivityCheckSharedData = new ConnectivityCheckSharedData()
                {
                    IsStandalone = false,
                    AsService = false,
                    DialogHost = SharedData.DialogHost,
                    GalnozoServiceUrlFormat = SharedData.Configuration.GalnozoServiceUrlFormat,
                    DownloadUrl = SharedData.Configuration.DownloadUrl,
                    Logger = SharedData.Logger,
                    SharedConnectivityData = sharedConnectivityData
                };
                // The sequence is one error page, then the connectivity and proxy pages unless the
                // mode is Remote, then the install pages unless the mode is Connectivity. Remote
                // gives 1 + 8 = 9 pages, Connectivity gives 1 + 3 = 4, and any other mode gives
                // all 12. The two ErrorPageViewModel entries are separate instances.
                Pages = Enumerable.Empty<PageViewModel>()
                .Concat(new PageViewModel[]
                {
                    new ErrorPageViewModel(SharedData)
                })
                .Concat(SharedData.InstallerMode == InstallerMode.Remote ? new PageViewModel[] { } :
                new PageViewModel[]
                {
                    //Connectivity and proxy configuration pages
                    new TestingConnectivityViewModel(connectivityCheckSharedData),
                    new ResultsViewModel(connectivityCheckSharedData),
                    new ProxyConfigurationPageViewModel(SharedData)
                })
                .Concat(SharedData.InstallerMode == InstallerMode.Connectivity ? new PageViewModel[] { } :
                new PageViewModel[]
                {
                    //Install pages
                    new AuthenticationPageViewModel(SharedData),
                    new ErrorPageViewModel(SharedData),
                    new UI.NewUI.CustomerSelectPage.CustomerSelectPageViewModel(SharedData),
                    new EulaPageViewModel(SharedData),
                    new EulaRetryPageViewModel(SharedData),
                    new ProgressPageViewModel(SharedData),
                    new SuccessPageViewModel(SharedData),
                    new FailurePageViewModel(SharedData)
                })
                .ToList();
            }

            // The wizard shows its pages in the same order as the Pages list.
            Wizard.InitializePages(Pages.Select(x => x.WizardPage));
        }

        /// <summary>
        /// The window is disabled while the page handles the cancel, for example while it shows a
        /// dialog. Single requires the selected wizard page to belong to exactly one entry in
        /// Pages.
        /// </summary>
        private bool ProcessCancel()
        {
            DisableWindow = true;
            bool result = Pages.Single(x => x.WizardPage == Wizard.SelectedPage).NotifyCancel();
            DisableWindow = false;
            return result;
        }

        private void CheckPrerequisites(string bundleOriginalSource)
        {
            CheckCookiesPrerequisite();
            CheckValidCertificatePrerequisite(bundleOriginalSource);

            // The flags set by the checks become user-facing messages in ErrorList; a flag left
            // false adds nothing.
            if (SharedData.Configuration.CookiesDisabled)
            {
                SharedData.ErrorList.Add(Resources.PrerequisitePage_CookiesDescription);
            }
            if (SharedData.Configuration.NoValidCertificate)
            {
                // For a URL u, the message gets the markup [a href='u']u[/a] (see FormatUrl).
                SharedData.ErrorList.Add(Resources.PrerequisitePage_NoValidCertificate(FormatUrl(Resources.PrerequisitePage_NoValidCertificate_Url)));
            }
        }

        private void CheckCookiesPrerequisite()
        {
            try
            {
                // Cookies count as disabled exactly when the native query reports they are not
                // allowed.
                SharedData.Configuration.CookiesDisabled = !NativeMethods.AreCookiesAllowed();
            }
            catch (Exception ex)
            {
                SharedData.InstallationManager.Log(LogLevel.Error, "{0}: {1}", ex.GetType().Name, ex.ToString());
                // If the query fails, cookies are treated as allowed, so the failure is only
                // logged and no error message is added.
                SharedData.Configuration.CookiesDisabled = false;
            }
        }

        private void CheckValidCertificatePrerequisite(string bundleOriginalSource)
        {
            try
            {
                // Loads the certificate from the bundle file at the given path. A path that is
                // unsigned or unreadable usually throws a CryptographicException here.
                var bootstrapper = new X509Certificate2(bundleOriginalSource);

                // Revocation is not checked, so the result depends only on whether a chain to a
                // trusted root can be built, not on reaching revocation servers.
                var x509Chain = new X509Chain()
                {
                    ChainPolicy =
                    {
                        RevocationMode = X509RevocationMode.NoCheck
                    }
                };
                // A chain that cannot be built sets NoValidCertificate, which CheckPrerequisites
                // turns into an error message.
                SharedData.Configuration.NoValidCertificate = !x509Chain.Build(bootstrapper);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                // A cryptographic failure, such as a file with no certificate, counts as having no
                // valid certificate.
                SharedData.Configuration.NoValidCertificate = true;
                SharedData.InstallationManager.Log(LogLevel.Error, "{0}: {1}", ex.GetType().Name, ex.ToString());
            }
            catch (Exception ex)
            {
                // Any other failure is logged but leaves the flag false, so no certificate error
                // is shown.
                SharedData.Configuration.NoValidCertificate = false;
                SharedData.InstallationManager.Log(LogLevel.Error, "{0}: {1}", ex.GetType().Name, ex.ToString());
            }
        }

        private static string FormatUrl(string url)
        {
            // For example, "x" becomes "[a href='x']x[/a]".
            return $"[a href='{url}']{url}[/a]";
        }
    }

    /// <summary>
    /// Holds the constructor inputs for MainViewModel. InstallationManager, ConnTestConfig and
    /// SharedData's ErrorList are used during construction, so they must be set first.
    /// </summary>
    public sealed class MainViewModelSetup
    {
        public string ApplicationId { get; set; }
        public string BundleOriginalSource { get; set; }
        public MetaInstaller.InstallationManager InstallationManager { get; set; }
        public IResourceProvider ResourceProvider { get; set; }
        public IDialogHost DialogHost { get; set; }
        public bool Configure { get; set; }
        public ConnectivityCheckSettings ConnTestConfig { get; set; }
        public string GalnozoServiceFormatUrl { get; set; }
        public string DownloadUrl { get; set; }
        public Obrotro.CloudServices.ConnectivityCheck.ILogger Logger { get; set; }
        public Obrotro.CloudServices.AgentFoundation.Common.Registry.ISettings RegistrySettings { get; set; }
        public IList<string> ErrorList { get; set; }
        public IList<string> WarningList { get; set; }
    }

    /// <summary>
    /// Only InstallerMode is read here: it selects which page groups InitializeWizardPages
    /// includes.
    /// </summary>
    public class ConnectivityCheckSettings
    {
        public InstallerMode InstallerMode { get; set; }
        public bool ActiveDirectoryConfigTests { get; set; }
        public bool StrictTests { get; set; }
    }
}
