/*
 * Drives the wizard's main page: it runs or reuses the initial connectivity check, shows the proxy
 * and machine-resource status, and turns button clicks into navigation. Each navigation command
 * sets a flag in SharedData.SharedConnectivityData and then executes the page's Back or Next
 * button, so the flag is already set when navigation runs. UpdateStatus runs every time the page
 * is selected. It starts the check only on the first visit and otherwise shows the stored
 * ConnectivityCheckSuccess. TestConnectivity is async void, so its results reach the view only
 * through the bound properties it sets.
 */
using System.Diagnostics;
using System.IO;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.ProxyManager;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages;
using Obrotro.CloudServices.ConnectivityCheck;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.Presentation.Input;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.NewUI.MainPage
{
    public sealed class MainPageViewModel : PageViewModel
    {
        /// <summary>
        /// Created here and not injected. UpdateStatus reads the current proxy configuration from
        /// it on every page selection.
        /// </summary>
        private readonly ProxyManager _proxyManager;
        private readonly IConnectivityCheckManager _connCheckManager;

        /// <summary>
        /// Path of the connectivity log, passed to Notepad as its argument by
        /// OnShowConnectivityLog.
        /// </summary>
        private readonly string _logFile;

        private const string _learnMoreLink = "https://docs.vendor.example/en-us/daas/install-configure/resource-location/cc-scale-and-size.html";
        /// <summary>
        /// ConnectivityCheckSuccess starts true. If the manager reports HasBeenRun before this
        /// instance has run a check, UpdateStatus shows the success text and the sign-in state
        /// follows from true.
        /// </summary>
        public MainPageViewModel(MainViewModelSharedData sharedData, IConnectivityCheckManager connCheckManager, string logFile)
            : base(sharedData)
        {
            // Wizard Page
            var wizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                BackButton = { IsEnabled = false, IsVisible = false },
                NextButton = { IsEnabled = false, IsVisible = false },
                FinishButton = { IsEnabled = false, IsVisible = false },
                CancelButton = { IsEnabled = false, IsVisible = false },
                IsNavigationPaneVisible = false,

                ContentFunc = x => new MainPageView { DataContext = this, Focusable = false },

                SelectedAction = _ =>
                {
                    // This runs on every selection, not just the first, so proxy and resource text
                    // are refreshed each time the user comes back to this page.
                    UpdateStatus(sharedData);
                }
            };

            WizardPage = wizardPage;

            _proxyManager = new ProxyManager();
            _connCheckManager = connCheckManager;
            _logFile = logFile;

            //default values
            ConnectivityCheckInProgress = false;
            ConnectivityCheckSuccess = true;
            // TestConnectivity is async void, so the command returns as soon as the check's first
            // await is reached.
            ConnectivityCheckCommand = new SimpleCommand(TestConnectivity);
            ShowErrorDetails = new SimpleCommand(() =>
            {
                // The flag is set before BackButton executes, so the navigation that follows sees
                // it.
                sharedData.SharedConnectivityData.ShowErrors = true;
                WizardPage.BackButton.Execute();
            });
            ConfigureProxyCommand = new SimpleCommand(() =>
            {
                sharedData.SharedConnectivityData.ConfigureProxy = true;
                WizardPage.BackButton.Execute();
            });
            AdvancedConnectivityClickCommand = new SimpleCommand(() =>
            {
                sharedData.SharedConnectivityData.AdvancedConnectivity = true;
                WizardPage.BackButton.Execute();
            });
            SignInButtonClickCommand = new SimpleCommand(() =>
            {
                // Same pattern as the Back commands, but it moves forward with NextButton.
                sharedData.SharedConnectivityData.AuthPage = true;
                WizardPage.NextButton.Execute();
            });

            OnShowConnectivityLog = new SimpleCommand(() =>
            {
                try
                {
                    // Notepad is taken from the system folder, and the log path is its argument.
                    // The using block disposes the Process handle right away and does not wait for
                    // Notepad to close.
                    using (Process.Start(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System), "notepad.exe"), _logFile))
                    {
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure is only traced; the user is shown nothing.
                    LocalTrace.WriteLine(ex.ToString());
                }
            });

            OnLearnMore = new SimpleCommand(() =>
            {
                try
                {
                    // Process.Start may return null here, and a using block accepts null, so only
                    // a thrown exception reaches the catch.
                    using (Process.Start(_learnMoreLink))
                    {
                    }
                }
                catch (System.Exception ex)
                {
                    LocalTrace.WriteLine(ex.ToString());
                }
            });

            // Copied once at construction, so a later change to SharedData.IsRegistered does not
            // affect ShowSignInButton.
            IsRegistered = SharedData.IsRegistered;
            //mainpage buttons
            ControlButtonsEnabled = true;
            ShowSignInButton = true;
        }

        /// <summary>
        /// While the check runs, the buttons are disabled and sign-in is hidden. Afterwards sign-in
        /// shows only for success and not registered: true and false shows it, while true and true
        /// or a failure hides it.
        /// </summary>
        private async void TestConnectivity()
        {
            ConnectivityResultText = Resources.Initial_Connectivity_Running;
            ConnectivityCheckInProgress = true;
            // Reset to true for the length of the run, so an earlier failure is not shown while
            // the new check is in progress.
            ConnectivityCheckSuccess = true;
            ControlButtonsEnabled = false;
            ShowSignInButton = false;

            ConnectivityCheckSuccess = await _connCheckManager.InitialConnectivitychecks();

            ConnectivityCheckInProgress = false;
            ConnectivityResultText = ConnectivityCheckSuccess ? Resources.Initial_Connectivity_Success : Resources.Initial_Connectivity_Failed;
            ControlButtonsEnabled = true;
            ShowSignInButton = ConnectivityCheckSuccess && !IsRegistered;
        }

        private void UpdateStatus(MainViewModelSharedData sharedData)
        {
    
            // Because TestConnectivity is not awaited, the proxy and resource updates below run
            // while the check may still be in progress.
            if (_connCheckManager.HasBeenRun == false)
            {
                TestConnectivity();
            }
            else
            {
                // Reuses the stored result and recomputes the text and sign-in visibility the same
                // way TestConnectivity does once it completes.
                ConnectivityResultText = ConnectivityCheckSuccess ? Resources.Initial_Connectivity_Success : Resources.Initial_Connectivity_Failed;
                ControlButtonsEnabled = true;
                ShowSignInButton = ConnectivityCheckSuccess && !IsRegistered;
            }

            if (_proxyManager.RetrieveProxy().IsProxyConfigured)
            {
                ProxyStatusText = Resources.ProxyConfigured;
            }
            else
            {
                ProxyStatusText = Resources.NoProxy;
            }

            ResourceCheckResult = sharedData.DetectedMachineResources.MatchesMinimum;
            // On a miss, the warning is formatted with ResourceCheckManager's minimum CPU, RAM and
            // free disk, while the details line always shows the values that were detected.
            ResourceCheckResultData = ResourceCheckResult ? Resources.Resource_Check_Success :
                Resources.Resource_Check_Warning(ResourceCheckManager.MinCpuCount, ResourceCheckManager.MinRamGB, ResourceCheckManager.MinFreeDiskGB);
            ResourceCheckResultDetails = Resources.Connector_Resources_Data(sharedData.DetectedMachineResources.CpuCount,
                sharedData.DetectedMachineResources.MemoryGB, sharedData.DetectedMachineResources.AvailableDiskGB);
        }

        public string ConnectivityResultText { get { return Get(() => ConnectivityResultText); } set { Set(() => ConnectivityResultText, value); } }

        public string ProxyStatusText { get { return Get(() => ProxyStatusText); } set { Set(() => ProxyStatusText, value); } }

        public bool ConnectivityCheckInProgress { get { return Get(() => ConnectivityCheckInProgress); } set { Set(() => ConnectivityCheckInProgress, value); } }

        public bool ConnectivityCheckSuccess { get { return Get(() => ConnectivityCheckSuccess); } set { Set(() => ConnectivityCheckSuccess, value); } }

        public bool ControlButtonsEnabled { get { return Get(() => ControlButtonsEnabled); } set { Set(() => ControlButtonsEnabled, value); } }

        public bool ShowSignInButton { get { return Get(() => ShowSignInButton); } set { Set(() => ShowSignInButton, value); } }

        public bool IsRegistered { get { return Get(() => IsRegistered); } set { Set(() => IsRegistered, value); } }

        public string ResourceCheckResultData { get { return Get(() => ResourceCheckResultData); } set { Set(() => ResourceCheckResultData, value); } }

        public string ResourceCheckResultDetails { get { return Get(() => ResourceCheckResultDetails); } set { Set(() => ResourceCheckResultDetails, value); } }

        public bool ResourceCheckResult { get { return Get(() => ResourceCheckResult); } set { Set(() => ResourceCheckResult, value); } }

        public System.Windows.Input.ICommand ConnectivityCheckCommand { get; set; }

        public System.Windows.Input.ICommand ShowErrorDetails { get; set; }

        public System.Windows.Input.ICommand ConfigureProxyCommand { get; set; }

        /// <summary>
        /// These get-only commands can be assigned only in the constructor, unlike the settable
        /// commands above.
        /// </summary>
        public System.Windows.Input.ICommand AdvancedConnectivityClickCommand { get; }

        public System.Windows.Input.ICommand SignInButtonClickCommand { get; }

        public System.Windows.Input.ICommand OnShowConnectivityLog { get; }

        public System.Windows.Input.ICommand OnLearnMore { get; }
    }
}
