/*
 * Drives a setup bundle as a Burn bootstrapper application. Run builds the WPF application and the
 * InstallationManager, then applies guards in order (application id, single instance, a Cloud
 * Connector registry flag, a pending restart). A failing guard shows an error dialog only in Full
 * display and then throws, and Run's own catch turns every exception into an exit code. When the
 * guards pass, the engine variables are set, the command line is applied, and Install or Uninstall
 * runs, each with a window in Full display and without UI otherwise. Engine, Command,
 * InstallationManager, ExitCode and the logger are shared by all these methods, so Run must create
 * them before calling the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller.Internal;
using Obrotro.CloudServices.SetupTools.Setup.Properties;
using Obrotro.CloudServices.SetupTools.Setup.UI;
using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
using Obrotro.CloudServices.SetupTools.Setup.UI.Uninstall;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.Presentation;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;

namespace Obrotro.CloudServices.SetupTools.Setup
{
    /// <summary>
    /// Provides the custom bootstrapper application logic as well as the implementations of the
    /// expected <see cref="BootstrapperApplication" /> methods used to control the UX dialog.
    /// </summary>
    public sealed class SetupApplication : BootstrapperApplication
    {
        /// <summary>
        /// Represent Meta Installer Logger
        /// </summary>
        private Log m_MetaInstallerLogger;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SetupApplication()
        {
            // Construction enforces a single live instance: the first object stores itself in
            // Instance and any later construction throws before replacing it.
            SystemInformation.Debug("Setup");

            if (Instance != null)
            {
                throw new InvalidOperationException();
            }

            Instance = this;
        }

        /// <summary>
        /// Gets the instance of <see cref="SetupApplication" />.
        /// </summary>
        public static SetupApplication Instance { get; private set; }

        /// <summary>
        /// Gets a dialog host used to display messages to the end user.
        /// </summary>
        private static readonly IDialogHost DialogHost = new DialogHost();

        /// <summary>
        /// Gets the restart required message.
        /// </summary>
        public string RestartRequiredMessage { get; set; }

        /// <summary>
        /// Gets or sets the edge service command line handler.
        /// </summary>
        private EdgeServiceCommandLine EdgeServiceCommandLineInstance { get; set; }

        /// <summary>
        /// Entry point that is called when the bootstrapper application is ready to run.
        /// </summary>
        protected override void Run()
        {
            try
            {
                Engine.Log(LogLevel.Standard, "SetupApplication.Run: Started");

                // Created before InitializeCommandLineParameters, which calls Setup on it; a null
                // handler there would throw a NullReferenceException that is not caught by that
                // method's ArgumentNullException handler.
                EdgeServiceCommandLineInstance = new EdgeServiceCommandLine(Engine);
                // Every other method writes to this logger, so it must exist before
                // InitializeApplication and the guards below.
                m_MetaInstallerLogger = new Log(
                                                "ObrotroPoshSdk", 
                                                "ObrotroPoshSdk");
                m_MetaInstallerLogger.Write(LogEntryType.Information, "******** Start of App and Desktop Remote PowerShell SDK Install ********");

                // InstallationManager is created here, and every dialog caption below reads its
                // display name, so this call must come before any guard.
                InitializeApplication();

                // Use a new application id when embedded, otherwise the fixed application id. An empty
                // application id is considered a corrupted configuration.
                var applicationId = Command.Display == Display.Embedded ? Guid.NewGuid() : new Guid("2660EC80-D517-4740-9A77-B31C0C6BA3DE");
                // Guards against a corrupted configuration; the message is shown in Full display
                // only, and the throw reaches the catch at the end of Run.
                if (applicationId == Guid.Empty)
                {
                    // The splash screen is closed before any message so that it does not cover the
                    // dialog.
                    Engine.CloseSplashScreen();
                    
                    var dialog = new SetupDialogWindowModel
                    {
                        Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                        Text    = Resources.UnsupportedInstall(Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName)),
                        Icon    = MessageDialogIcon.Error,
                        Buttons = MessageDialogButton.Ok
                    };
                    // In Passive, None or Embedded display no dialog appears, and the message
                    // reaches the log only through the exception text written by the catch.
                    if (Command.Display == Display.Full)
                    {
                        DialogHost.ShowDialog(dialog);
                    }
                    // Caught below, which sets ExitCode to 1603, or to 3010 when a restart is
                    // pending.
                    throw new InvalidOperationException(dialog.Text);
                }

                // Ensure that another instance of this same application is not already running.
                using (var manager = new SingleInstanceManager(applicationId))
                {
                    // The manager is keyed by applicationId, so embedded runs, which each get a
                    // fresh id, are checked against a different id on every run.
                    if (!manager.IsFirstInstance)
                    {
                        Engine.CloseSplashScreen();
                        
                        var dialog = new SetupDialogWindowModel
                        {
                            Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                            Text    = Resources.AlreadyRunning(Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName)),
                            Icon    = MessageDialogIcon.Error,
                            Buttons = MessageDialogButton.Ok
                        };
                        if (Command.Display == Display.Full)
                        {
                            DialogHost.ShowDialog(dialog);
                        }

                        throw new InvalidOperationException(dialog.Text);
                    }

                    // Refuses to run on a machine whose AgentFoundation registry key reports
                    // Configured as 1.
                    if (IsCloudConnector())
                    {
                        Engine.CloseSplashScreen();
                        
                        var dialog = new SetupDialogWindowModel
                        {
                            Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                            Text    = Resources.RunningOnConnector,
                            Icon    = MessageDialogIcon.Error,
                            Buttons = MessageDialogButton.Ok
                        };
                        if (Command.Display == Display.Full)
                        {
                            DialogHost.ShowDialog(dialog);
                        }

                        throw new InvalidOperationException(dialog.Text);
                    }
                    
                    // With a restart pending, the throw below makes the catch set ExitCode to 3010
                    // rather than 1603.
                    if (IsRestartPending())
                    {
                        Engine.CloseSplashScreen();
                        
                        var dialog = new SetupDialogWindowModel
                        {
                            Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                            Text    = Resources.RestartPending,
                            Icon    = MessageDialogIcon.Warning,
                            Buttons = MessageDialogButton.Ok
                        };
                        if (Command.Display == Display.Full)
                        {
                            DialogHost.ShowDialog(dialog);
                        }

                        throw new InvalidOperationException(dialog.Text);
                    }

                    // Establish the application id in the bootstrapper.
                    var id = applicationId.ToString();

                    // The same id string is also passed to SharedPropertyHost and
                    // SharedPropertyManager, so it ties the engine variable to the shared
                    // properties.
                    Engine.StringVariables["ApplicationId"] = id;

                    // The host stays open only while parameters are set up and the install or
                    // uninstall runs; it is disposed before the restart prompt.
                    using (new SharedPropertyHost(id))
                    {
                        // False is returned only after an ArgumentNullException from the command
                        // line setup; other exceptions go on to the catch below.
                        if (InitializeCommandLineParameters(id) == false)
                        {
                            Engine.CloseSplashScreen();
                            // Quit is called here and Run returns without reaching the switch below;
                            // ExitCode is already 1603 from the failed parameter setup.
                            Engine.Quit(ExitCode);
                            return;
                        }

                        // Only Install and Uninstall are handled; any other launch action, such as
                        // Repair or Modify, throws and ends with exit code 1603.
                        switch (Command.Action)
                        {
                            case LaunchAction.Uninstall:
                                RunUninstall();
                                break;
                            case LaunchAction.Install:
                                RunInstall();
                                break;
                            default:
                                throw new InvalidOperationException(Resources.LaunchActionNotSupported);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // catch all unhandled exceptions and exit
                LocalTrace.WriteLine(exception.ToString());
                Engine.Log(LogLevel.Error, exception.ToString());
                // The exception is swallowed here, so control still falls through to the restart
                // check and Engine.Quit below.
                ExitCode = IsRestartPending() ? 3010 : 1603;
            }

            var restart = false;
            // The restart prompt appears only after a run that left ExitCode at 0 and for which
            // the installation manager reports a restart is needed.
            if (ExitCode == 0 && InstallationManager.RestartRequired)
            {
                // A custom RestartRequiredMessage is used only for Install; when it is null, the
                // default confirmation text is used instead.
                var displayText = Command.Action == LaunchAction.Install ? RestartRequiredMessage ?? Resources.ConfirmRestart
                    : Resources.ConfirmRestart;

                var dialog = new SetupDialogWindowModel
                {
                    Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                    Text = displayText,
                    Icon = MessageDialogIcon.Confirm,
                    Buttons = MessageDialogButton.YesNo
                };
                // The dialog is shown only in Full display because of short-circuit evaluation; a
                // No answer or any silent mode leaves the restart to the caller by reporting 3010.
                if (Command.Display == Display.Full && DialogHost.ShowDialog(dialog))
                {
                    restart = true;
                }
                else
                {
                    ExitCode = 3010;
                }
            }

            // Attached just before Quit so that the engine's shutdown sees the final restart flag,
            // which the closure captures.
            InstallationManager.Events.Shutdown += delegate(object sender, ShutdownEventArgs e)
            {
                if (restart)
                {
                    e.Result = Result.Restart;
                }
            };

            // Ends the engine session with 0, 2, 1603 or 3010, depending on the path taken above.
            Engine.Quit(ExitCode);
        }

        /// <summary>
        /// Gets the installation manager.
        /// </summary>
        private InstallationManager InstallationManager { get; set; }

        /// <summary>
        /// Gets the exit code returned by the application.
        /// </summary>
        private int ExitCode { get; set; }

        /// <summary>
        /// Initializes the application.
        /// </summary>
        /// <param name="applicationId">The id of the application.</param>
        private bool InitializeCommandLineParameters(string applicationId)
        {
            // Applies the command line to the edge service handler, then publishes the Quiet flag
            // and the entitlement failure text as engine string variables.
            m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.InitializeCommandLineParameters: entry");
            // Only ArgumentNullException is treated as a command line error here; any other
            // exception propagates to Run.
            try
            {
                // Review the command line arguments and initialize them as needed.
                EdgeServiceCommandLineInstance.Setup(
                    Command.GetCommandLineArgs(), 
                    Command.Display == Display.None, 
                    Command.Action == LaunchAction.Install);

                // bool.ToString writes "True" or "False"; every mode other than Full, including
                // Passive and Embedded, counts as quiet.
                Engine.StringVariables["Quiet"]   = (Command.Display == Display.Full ? false : true).ToString();
                Engine.StringVariables["Obrotro_Csg_CheckEntitlements_FailureReason"] = Resources.CheckEntitlements_FailureReason;

                // Initialize the custom command line properties.
                var arguments = new Dictionary<string, string>();

                // Save the properties that were initialized.
                var manager = new SharedPropertyManager(applicationId);
                // Saving is skipped when the dictionary has no entries, so no shared properties
                // are written for an empty set.
                if (arguments.Count > 0)
                {
                    manager.Save(arguments);
                }
                m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.InitializeCommandLineParameters: exit");
                return true;
            }
            catch (ArgumentNullException exception)
            {
                // The error is sent both to the local trace and to the engine log before the
                // caller quits.
                LocalTrace.WriteLine(exception.Message);
                Engine.Log(LogLevel.Error, exception.Message);

                // This error is based on invalid command line arguments
                ExitCode = 1603;

                // Run then closes the splash screen and quits immediately with the 1603 set above.
                return false;
            }
        }

        /// <summary>
        /// Run the install portion of the process.
        /// </summary>
        private void RunInstall()
        {
            // Install sequence: initialize components, check the bundle conditions, stop early if
            // there is nothing to do, select everything, then apply either silently or through the
            // main window.
            m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.RunInstall: entry - Installing Obrotro POSH SDK.");
            // Gather the components to install before presenting the UI.
            RunInitializer();
            // A failed check sets ExitCode to 2, which is nonzero and so also skips the restart
            // prompt in Run.
            if (!CheckConditions())
            {
                m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.RunInstall: CheckConditions failed; terminating the installer.");
                ExitCode = 2;
                return;
            }

            // Stop the installer if everything has already been installed.
            if (AllComponentsInstalled())
            {
                // This early return leaves ExitCode at 0, so an already installed product exits as
                // a success.
                m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.RunInstall: All components are installed; terminating the installer.");

                Engine.CloseSplashScreen();

                var dialog = new SetupDialogWindowModel
                {
                    Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                    Text = Resources.AllComponentsAlreadyInstalled,
                    Icon = MessageDialogIcon.Warning,
                    Buttons = MessageDialogButton.Ok
                };
                
                // The message is logged at error level even though the dialog shows a warning.
                Engine.Log(LogLevel.Error, dialog.Text);
                if (Command.Display == Display.Full)
                {
                    DialogHost.ShowDialog(dialog);
                }

                return;
            }

            // Select all of the packages.
            foreach (var component in InstallationManager.Components)
            {
                // Every component is selected, so the plan installs the whole bundle rather than a
                // subset the user chose.
                component.Selected = true;
            }

            // Start the loaded installer if everything has been prepared.
            if (Command.Display != Display.Full)
            {
                // Plan must finish before Apply; both are blocked on with Wait, so a failure
                // surfaces as an AggregateException caught in Run. IntPtr.Zero passes no parent
                // window.
                InstallationManager.PlanAsync().Wait();
                InstallationManager.ApplyAsync(IntPtr.Zero).Wait();
                return;
            }
            else
            {
                // Create the user interface.
                var window = new MainWindow();

                // Create the main view model with installation only props.
                var vm = new MainViewModel(
                                           new MainViewModelSetup
                                           {
                                               InstallationManager = InstallationManager,
                                               ResourceProvider = new ResourceProvider(window),
                                               DialogHost = new DialogHost(window),
                                               Configure = false
                                           },
                                           m_MetaInstallerLogger);

                // Display start the main window using the main view model.
                window.DataContext = vm;

                // Sleep for some time to show the splash screen.
                System.Threading.Thread.Sleep(500);
            
                // The splash screen stays up until the window and view model are ready and the 500
                // ms pause has passed.
                Engine.CloseSplashScreen();
                // Blocks until the window closes; the view model performs the install while it is
                // open.
                window.ShowDialog();
            }

            // Reached only after the Full display window closes; the silent path returns earlier
            // without this log line.
            m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.RunInstall: exit");
        }

        /// <summary>
        /// Run the uninstall portion of the process.
        /// </summary>
        private void RunUninstall()
        {
            // Uninstall sequence: confirm with the user, then uninstall silently or through the
            // uninstall window, turning a failure recorded by the view model into a thrown
            // exception.
            m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.RunUninstall: entry - Uninstalling Obrotro POSH SDK.");
            // A declined confirmation returns with ExitCode still 0, so cancelling is reported as
            // success.
            if (!AskUninstall())
            {
                return;
            }

            // Uninstall without UI
            if (Command.Display != Display.Full)
            {
                // The silent uninstall is blocked on with Wait, so its failures reach Run's catch
                // wrapped in an AggregateException.
                UninstallViewModel.RunSilentAsync(InstallationManager).Wait();
                return;
            }

            // Create the uninstall window.
            var window = new UninstallWindow();

            // Create the uninstall view model.
            var vm = new UninstallViewModel(
                new UninstallViewModelSetup
                {
                    Bootstrapper = this,
                    InstallationManager = InstallationManager,
                    WindowHandle = new DialogHost(window).ParentWindowHandle
                });
            
            // Add data context
            window.DataContext = vm;
            
            Engine.CloseSplashScreen();
            window.ShowDialog();
            
            // The window does not throw; the view model records the failure, and it is checked
            // here after the window closes.
            if (vm.Exception != null)
            {
                // Only one level of AggregateException is unwrapped; its first inner exception is
                // rethrown, and any other exception is kept as it is.
                var exception = vm.Exception is AggregateException ? vm.Exception.InnerException : vm.Exception;
                var dialog = new SetupDialogWindowModel
                {
                    Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                    Text = Resources.UninstallFailed,
                    Icon = MessageDialogIcon.Error,
                    Buttons = MessageDialogButton.Ok
                };
                
                // Shown without checking the display mode because this point is reached only in
                // Full display.
                DialogHost.ShowDialog(dialog);

                // The rethrown exception makes Run set ExitCode to 1603, or to 3010 when a restart
                // is pending.
                throw exception;
            }

            m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.RunUninstall: exit.");
        }

        /// <summary>
        /// Ask the user if they want to uninstall the product.
        /// </summary>
        /// <returns>True or false depending on the user's choice.</returns>
        private bool AskUninstall()
        {
            // Without Full display no question can be asked, so uninstall proceeds as if
            // confirmed.
            if (Command.Display != Display.Full)
            {
                return true;
            }

            // Keeps the splash screen visible for one second before the confirmation replaces it.
            System.Threading.Thread.Sleep(1000);
            
            Engine.CloseSplashScreen();

            var dialog = new SetupDialogWindowModel
            {
                Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                Text = Resources.ConfirmUninstall(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                Icon = MessageDialogIcon.Question,
                Buttons = MessageDialogButton.YesNo
            };

            // True only when the user chooses Yes.
            return DialogHost.ShowDialog(dialog);
        }

        /// <summary>
        /// Initializes the system required for the application to run.
        /// </summary>
        private void InitializeApplication()
        {
            // Ensure the engine isn't shutdown automatically when UI windows are closed.
            var app = new Application {ShutdownMode = ShutdownMode.OnExplicitShutdown};

            // The theme dictionary is merged at application level so that every window created
            // later, such as MainWindow and UninstallWindow, can resolve its styles.
            app.Resources.MergedDictionaries.Add(new AppThemeResourceDictionary());

            // Create the installation manager.
            var setup = new InstallationManagerSetup {Bootstrapper = this};

            // The manager receives this bootstrapper through its setup object; all later
            // component, planning and related-bundle queries go through it.
            InstallationManager = new InstallationManager(setup);
        }

        /// <summary>
        /// Initializes components.
        /// </summary>
        private void RunInitializer()
        {
            // Wraps initialization so that the user sees the failure before it propagates.
            try
            {
                // Waiting blocks until component data is gathered, which CheckConditions and
                // AllComponentsInstalled then read.
                InstallationManager.InitializeAsync().Wait();
            }
            catch (Exception ex)
            {
                // In silent modes the failure is not shown here; it is logged later by Run's
                // catch.
                if (Command.Display == Display.Full)
                {
                    Engine.CloseSplashScreen();
                    
                    var dialog = new SetupDialogWindowModel
                    {
                        Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                        Text = ex.Message,
                        Icon = MessageDialogIcon.Error,
                        Buttons = MessageDialogButton.Ok
                    };
                    
                    DialogHost.ShowDialog(dialog);
                }
                // A bare rethrow keeps the original stack trace for the log written in Run.
                throw;
            }
        }

        /// <summary>
        /// Checks conditions for the bootstrapper application.
        /// </summary>
        private bool CheckConditions()
        {
            // Returns false at the first failing check after showing its message; PowerShell,
            // related bundles and manifest conditions are checked in that order.
            m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.CheckConditions: entry");
            // Embedded runs skip every check, including the bundle manifest conditions.
            if (Command.Display == Display.Embedded)
            {
                return true;
            }

            // Installation is blocked unless the registry reports a PowerShell 3.0 compatible
            // engine.
            if (!CheckIfPowerShellV30IsInstalled())
            {
                m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.CheckConditions: Powershell 3.0 is not installed");

                Engine.CloseSplashScreen();
                
                var dialog = new SetupDialogWindowModel
                {
                    Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                    Text = Resources.Powershell30NotInstalled,
                    Icon = MessageDialogIcon.Error,
                    Buttons = MessageDialogButton.Ok
                };

                Engine.Log(LogLevel.Error, dialog.Text);

                if (Command.Display == Display.Full)
                {
                    DialogHost.ShowDialog(dialog);
                }

                return false;
            }

            // Check if any other version of the product is installed.
            if (InstallationManager.RelatedBundles.Any(x => x.RelationType != RelationType.Upgrade))
            {
                // Any related bundle whose relation is not Upgrade blocks installation; an upgrade
                // relation alone passes.
                m_MetaInstallerLogger.Write(LogEntryType.Information, "SetupApplication.CheckConditions: Conflicting Bundle");
                
                Engine.CloseSplashScreen();
                
                var dialog = new SetupDialogWindowModel
                {
                    Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                    Text = Resources.ConflictingBundle,
                    Icon = MessageDialogIcon.Error,
                    Buttons = MessageDialogButton.Ok
                };

                Engine.Log(LogLevel.Error, dialog.Text);

                if (Command.Display == Display.Full)
                {
                    DialogHost.ShowDialog(dialog);
                }

                return false;
            }

            // Check all of the conditions in the bundle manifest.
            foreach (var condition in InstallationManager.BootstrapperApplicationData.Conditions)
            {
                // Conditions are evaluated by the engine in manifest order; the first false one
                // stops the loop.
                if (Engine.EvaluateCondition(condition.Condition))
                {
                    continue;
                }

                Engine.CloseSplashScreen();
                
                // FormatString expands engine variables in the manifest message before it is
                // logged and shown.
                var dialog = new SetupDialogWindowModel
                {
                    Caption = Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
                    Text = Engine.FormatString(condition.Message),
                    Icon = MessageDialogIcon.Error,
                    Buttons = MessageDialogButton.Ok
                };

                Engine.Log(LogLevel.Error, dialog.Text);

                if (Command.Display == Display.Full)
                {
                    DialogHost.ShowDialog(dialog);
                }

                return false;
            }

            // Reached only when every check passes or no manifest conditions exist.
            return true;
        }

        /// <summary>
        /// Check if we don't need to display the UI because all components are already installed.
        /// </summary>
        private bool AllComponentsInstalled()
        {
            // Components with these ids are ignored when deciding whether everything is already
            // installed.
            string[] componentsToCheck = { "Netfx451" };

            // Join keeps the components whose Id matches an entry in the list; components without
            // a match are left out.
            var componentToCheckExistAndAreInstalled = InstallationManager.Components.Join(
                                                                                           componentsToCheck, 
                                                                                           o => o.Id, 
                                                                                           i => i, 
                                                                                           (o, i) => o);
            // All returns true on an empty sequence. Example: components Netfx451 (not installed)
            // and A (installed) leave just A after Except, so the result is true; with only
            // Netfx451 present it is also true.
            return InstallationManager.Components
                .Except(componentToCheckExistAndAreInstalled)
                .All(x => x.Installed);
        }

        /// <summary> 
        /// Gets whether a restart is pending or not.
        /// </summary>
        private bool IsRestartPending()
        {
            // Any one of three sources counts: a resume after a reboot, the engine's RebootPending
            // variable being nonzero, or the system's own pending restart state.
            return Command.Resume == ResumeType.RebootPending || Engine.NumericVariables["RebootPending"] != 0 ||
                   SystemInformation.IsRestartPending();
        }

        /// <summary>
        /// Determines whether this is running on a Cloud Connector or not.
        /// </summary>
        private bool IsCloudConnector()
        {
            // Reads the 32-bit (Wow6432) registry view of the local machine.
            using (var key = SystemRegistry.OpenRegistryKey(RegistryLocation.LocalMachineWow6432, @"Software\Obrotro\CloudServices\AgentFoundation")
            )
            {
                // A missing key yields null and so false; the value must be the integer 1, so an
                // absent value (default 0), a string "1" or any other number gives false.
                return key?.GetValue(@"Configured", 0) is int n && n == 1;
            }
        }

        /// <summary> 
        /// Check Powershell 3.0 version is Installed.
        /// </summary>
        static bool CheckIfPowerShellV30IsInstalled()
        {
            // Also reads the 32-bit registry view, so only the PowerShell 3 engine key seen there
            // counts.
            using (var key = SystemRegistry.OpenRegistryKey(RegistryLocation.LocalMachineWow6432, @"Software\Microsoft\PowerShell\3\PowerShellEngine"))
            {
                // The value must be a string containing "3.0", for example "2.0, 3.0"; a missing
                // key, or the integer default 0 when the value is absent, gives null through the
                // casts and so false.
                return (key?.GetValue("PSCompatibleVersion", 0) as string)?.Contains("3.0") ?? false;
            }
        }
    }
}
