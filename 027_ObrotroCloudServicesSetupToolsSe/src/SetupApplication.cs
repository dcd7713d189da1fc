/*
 * Hosts a WiX Burn bootstrapper application that runs the help, install and uninstall flows for a
 * connector bundle. Run creates the logger, the WPF application and the InstallationManager, and
 * turns the bundle tag into a deployment location. Problems found up front, such as a second
 * instance, a pending restart, failed conditions, proxy conflicts or version checks, are collected
 * in ErrorListToPropagate and WarningListToPropagate instead of stopping the run. Parsed
 * command-line values are saved to a shared property store keyed by the application id, and
 * ValidatePreInstall loads them again from there. Silent runs plan and apply directly, while
 * full-UI runs pass the manager and both lists to a window's view model; Run then reports ExitCode
 * through Engine.Quit, with a possible restart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Windows;
using System.Windows.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.ProxyManager;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.Registry.Api.Clients;
using Obrotro.CloudServices.Registry.Api.Models;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.ConnectivityCheck;
using Obrotro.CloudServices.SetupTools;
using Obrotro.CloudServices.SetupTools.Common;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller.Internal;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.CloudServices.SetupTools.Setup.UI;
using Obrotro.CloudServices.SetupTools.Setup.UI.Uninstall;
using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
using Obrotro.CloudServices.SetupTools.Setup.UI.PropertiesBox;
using Obrotro.CloudServices.SetupTools.Setup.Utilities;
using Obrotro.CloudServices.Trust.Api;
using Obrotro.CloudServices.AgentHub.Api;
using Obrotro.Presentation;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Obrotro.CloudServices.SetupTools.Setup.Temp;
using ProxyModel = Obrotro.CloudServices.AgentFoundation.Common.Models.ProxyModel;
using VersionState = Obrotro.CloudServices.AgentHub.ApiClient.VersionState;

namespace Obrotro.CloudServices.SetupTools.Setup
{
  /// <summary>
  /// Burn calls Run after loading this class. Run reaches Engine.Quit either early, for help or a
  /// failed parse, or at its end after the restart decision.
  /// </summary>
  public sealed class SetupApplication : BootstrapperApplication
  {
    /// <summary>
    /// Has no parent window, so it is used for message boxes shown outside the main and uninstall
    /// windows.
    /// </summary>
    private static readonly IDialogHost DialogHost = new DialogHost();
    /// <summary>
    /// Interactive runs share this fixed id, so a second full-UI instance is detected by
    /// SingleInstanceManager. Non-full runs get a fresh GUID each time and never collide with one
    /// another.
    /// </summary>
    private static readonly Guid EdgeServiceBundleApplicationId = new Guid("{2660EC80-D517-CACA-9A77-B31C0C6BA3EF}");
    /// <summary>
    /// Set in InitializeCommandLineParameters from the EnableCustomActionsOnlyCompleteUninstall
    /// engine variable. RunUninstall removes the auto-updater task only when it is true.
    /// </summary>
    private bool _fullUninstall;

    /// <summary>
    /// Used only for the install restart prompt; when null, the prompt falls back to
    /// Properties.Resources.ConfirmRestart.
    /// </summary>
    public string RestartRequiredMessage { get; set; }

    /// <summary>
    /// Created in InitializeApplication, which must run before Run reads BundleTag.
    /// </summary>
    private InstallationManager InstallationManager { get; set; }

    internal ISetupLogger Logger { get; set; }

    /// <summary>
    /// Created in Run before any parsing, because the catch block in Run reads its Configure and
    /// NewUpgrade flags.
    /// </summary>
    private EdgeServiceCommandLine EdgeServiceCommandLineInstance { get; set; }

    /// <summary>
    /// Gets or sets exit code.
    /// </summary>
    private int ExitCode { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether error occurred while running the application.
    /// </summary>
    private bool ErrorOccurred { get; set; }

    /// <summary>
    /// Gets or sets the result of validation.
    /// </summary>
    private IList<string> ErrorListToPropagate { get; set; }

    /// <summary>
    /// Gets or sets the list of warnings, always non-null.
    /// </summary>
    private IList<string> WarningListToPropagate { get; set; }

    /// <summary>
    /// Runs the application.
    /// </summary>
    protected override void Run()
    {
      // Any exception thrown below is turned into exit code 1603 or 3010 in the catch block, so
      // the restart logic and the final Engine.Quit still run.
      try
      {
        SystemInformation.Debug("Setup");
        SystemInformation.DebugRemote("Setup");
        SystemInformation.DebugRemoteQuiet("Setup");
        // The logger and the command-line helper are built first because every later step,
        // including the catch block, uses them.
        Logger = new Logger(Engine);
        EdgeServiceCommandLineInstance = new EdgeServiceCommandLine(Logger);

        Logger.Information("SetupApplication.Run: Started");

        // Must come before the BundleTag read below, because it creates InstallationManager.
        InitializeApplication();

        // Enum.TryParse is case-sensitive here and also accepts numeric text. For example, a tag
        // of "3" parses even if no DeploymentLocation member has that value.
        if (!Enum.TryParse(InstallationManager.BundleTag, out DeploymentLocation deploymentLocation))
        {
          throw new InvalidOperationException("Unknown deployment location, " + InstallationManager.BundleTag);
        }

        ErrorListToPropagate = new List<string>();
        WarningListToPropagate = new List<string>();

        // Full display uses the fixed bundle id for the single-instance check; other display modes
        // get a random id.
        Guid applicationId = Command.Display == Display.Full ? EdgeServiceBundleApplicationId : Guid.NewGuid();

        // Help shows the properties dialog in full UI, or logs the usage text otherwise, then
        // quits with 0. It skips the single-instance and restart-pending checks.
        if (Command.Action == LaunchAction.Help)
        {
          Engine.CloseSplashScreen();

          if (Command.Display == Display.Full)
          {
            PropertiesDialogWindowModel model = new PropertiesDialogWindowModel
            {
              Caption = Properties.Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName)
            };
            _ = DialogHost.ShowDialog(model);
          }
          else
          {
            Logger.Debug(Properties.Resources.ConnectorProperties_SilentUsage);
          }

          Engine.Quit(0);

          return;
        }

        // A second instance is not stopped here. The error is only recorded, so a silent install
        // later ends with 1603 and the full UI receives the error through the list.
        using (SingleInstanceManager instance = new SingleInstanceManager(applicationId))
        {
          if (!instance.IsFirstInstance)
          {
            string error = Properties.Resources.AlreadyRunning(Properties.Resources.TitleFull(InstallationManager.BootstrapperApplicationData.Properties.DisplayName));
            ErrorListToPropagate.Add(error);
            Logger.Error(error);
          }

          if (IsRestartPending())
          {
            string error = Properties.Resources.RestartPending;
            ErrorListToPropagate.Add(error);
            Logger.Error(error);
          }

          string applicationIdString = applicationId.ToString();
          // The same string is published as the ApplicationId Burn variable and used as the key
          // for SharedPropertyHost and SharedPropertyManager.
          Engine.StringVariables["ApplicationId"] = applicationIdString;

          // The host stays alive until the install or uninstall action returns and is disposed
          // before the restart prompt.
          using (new SharedPropertyHost(applicationIdString))
          {
            // Parameters must be parsed and saved to the shared property host before the proxy and
            // action steps read them. On a parse failure with no earlier errors the engine is
            // asked to quit and Run returns; with earlier errors execution continues below, so
            // later steps must tolerate a nonzero ExitCode.
            if (!InitializeCommandLineParameters(applicationIdString, deploymentLocation)
              && ErrorListToPropagate.Count == 0)
            {
              // Close the splash screen and try exiting.
              Engine.CloseSplashScreen();
              Engine.Quit(ExitCode);
              return;
            }

            // Configure the proxy based on the command line
            ConfigureProxy(EdgeServiceCommandLineInstance.CommandLineArguments);

            // Next step, is to run the action based on the command line argument
            switch (this.Command.Action)
            {
              // Help was handled above. Any other action, such as repair or modify, throws here
              // and ends as 1603 in the catch block.
              case LaunchAction.Uninstall:
                this.RunUninstall();
                break;
              case LaunchAction.Install:
                this.RunInstall(applicationIdString);
                break;
              default:
                throw new InvalidOperationException(Properties.Resources.LaunchActionNotSupported);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // On a failed install that is neither a reconfigure nor a new upgrade, the recovery task
        // is still scheduled, under the same condition used after a successful silent install.
        if (this.Command.Action == LaunchAction.Install)
        {
          if (!EdgeServiceCommandLineInstance.Configure && !EdgeServiceCommandLineInstance.NewUpgrade)
          {
            RecoveryTaskScheduler recoveryTaskScheduler = new RecoveryTaskScheduler(this.Logger);
            recoveryTaskScheduler.Run();
          }
        }

        LocalTrace.WriteLine(ex.ToString());
        ConsoleTrace.Error(ex.GetType().Name + ": " + ex.Message);
        Logger.Error(ex.ToString());
        // A pending restart turns the failure into 3010 rather than 1603, so callers see that a
        // reboot is needed.
        this.ExitCode = this.IsRestartPending() ? 3010 /* ERROR_SUCCESS_REBOOT_REQUIRED */ : 1603;
      }

      bool restart = false;

      // The prompt only appears after a successful run that needs a restart. For example, an
      // install with RestartRequiredMessage null shows ConfirmRestart, and so does any uninstall.
      if (ExitCode == 0 && InstallationManager.RestartRequired)
      {
        string text = this.Command.Action != LaunchAction.Install
          ? Properties.Resources.ConfirmRestart
          : RestartRequiredMessage ?? Properties.Resources.ConfirmRestart;

        SetupDialogWindowModel shutdownRequestDialog = new SetupDialogWindowModel
        {
          Caption = Properties.Resources.TitleFull(this.InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
          Text = text,
          Icon = MessageDialogIcon.Query,
          Buttons = MessageDialogButton.OkCancel
        };

        if (Command.Display == Display.Full)
        {
          // OK sets the restart flag; Cancel leaves the machine running but reports 3010.
          if (DialogHost.ShowDialog(shutdownRequestDialog))
          {
            restart = true;
          }
          else
          {
            ExitCode = 3010; // ERROR_SUCCESS_REBOOT_REQUIRED
          }
        }
        else
        {
          // Non-full runs never restart on their own; they only report 3010.
          ExitCode = 3010; // ERROR_SUCCESS_REBOOT_REQUIRED
        }
      }

      // The handler is registered before Engine.Quit so it is in place when shutdown is signalled.
      // Only an accepted prompt changes the result to Result.Restart.
      InstallationManager.Events.Shutdown += (_, localEventArgs) =>
      {
        if (restart)
        {
          localEventArgs.Result = Result.Restart;
        }
      };

      Engine.Quit(ExitCode);
    }

    /// <summary>
    /// Only records that an error happened, for ElevateIfNeeded; the base handling still runs
    /// afterwards.
    /// </summary>
    protected override void OnError(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs args)
    {
      ErrorOccurred = true;

      base.OnError(args);
    }

    /// <summary>
    /// Tries to process arguments. In case of error provides exit code.
    /// </summary>
    /// <param name="applicationId">Application ID.</param>
    /// <param name="deploymentLocation">Deployment location.</param>
    /// <returns>A value indicating whether the parameters were successfully initialized.</returns>
    private bool InitializeCommandLineParameters(string applicationId, DeploymentLocation deploymentLocation)
    {
      try
      {
        // Setup receives the raw arguments, a file wrapper, whether display is None, whether the
        // action is Install, and the deployment location. Only SecurityException and
        // ArgumentNullException are handled below; anything else reaches Run's catch.
        this.EdgeServiceCommandLineInstance.Setup(this.Command.GetCommandLineArgs(), new FileWrapper(), this.Command.Display == Display.None, this.Command.Action == LaunchAction.Install, deploymentLocation);
        SharedPropertyManager sharedPropertyManager = new SharedPropertyManager(applicationId);

        // Values are trimmed and keys are kept as given. A null value would make Trim throw, and
        // the exception would reach Run's catch.
        Dictionary<string, string> newServiceAddressFormatParameters = this.EdgeServiceCommandLineInstance.CommandLineArguments.ToDictionary(commandLineParameter => commandLineParameter.Key, commandLineParameter => commandLineParameter.Value.Trim());
        // Dictionary.Add throws ArgumentException if the parsed arguments already contain this
        // key, and that exception is not caught in this method.
        newServiceAddressFormatParameters.Add("Reconfigure", this.EdgeServiceCommandLineInstance.Configure.ToString());

        newServiceAddressFormatParameters.Add("DisableMaintenance", this.EdgeServiceCommandLineInstance.DisableMaintenance.ToString());

        // Example values: Install gives 1; an uninstall with Configure that is not an upgrade
        // gives 1; an uninstall during an upgrade gives 0; a plain uninstall without Configure
        // gives 0.
        this.Engine.NumericVariables["EnableCustomActionsOnlyCompleteUninstall"] =
          this.Command.Action != LaunchAction.Uninstall ||
          (this.Command.Relation != RelationType.Upgrade && this.EdgeServiceCommandLineInstance.Configure)
          ? 1 : 0;
        // "True" is stored for every display mode other than Full, including Passive.
        this.Engine.StringVariables["Quiet"] = this.Command.Display == Display.Full ? false.ToString() : true.ToString();
        // Reads back the variable written just above, so _fullUninstall matches what the engine
        // sees.
        this._fullUninstall = this.Engine.NumericVariables["EnableCustomActionsOnlyCompleteUninstall"] == 1L;
        this.InstallationManager.DisableComponentsUninstall = this.EdgeServiceCommandLineInstance.DisableComponentsUninstall;

        if (newServiceAddressFormatParameters.Any())
        {
          // Saves the whole set under applicationId; ValidatePreInstall loads it again through
          // SharedPropertyManager.Load.
          sharedPropertyManager.Save(newServiceAddressFormatParameters);
        }

        return true;

      }
      catch (SecurityException ex)
      {
        LocalTrace.WriteLine(ex.Message);
        ConsoleTrace.Error(ex.Message);
        Logger.Error(ex.Message);
        // A user-visible error is added here, so Run sees a non-empty list and continues instead
        // of quitting. That gives the UI or the silent check a chance to report it.
        ErrorListToPropagate.Add(Properties.Resources.RegistryAccessNotAllowed);
        ExitCode = 1603;
      }
      catch (ArgumentNullException ex)
      {
        LocalTrace.WriteLine(ex.Message);
        ConsoleTrace.Error(ex.Message);
        Logger.Error(ex.Message);
        // No list entry is added here, so if no earlier errors exist, Run quits immediately with
        // 1603.
        ExitCode = 1603;
      }

      return false;
    }

    /// <summary>
    /// Runs installation procedure.
    /// </summary>
    /// <param name="applicationId">Application ID.</param>
    private void RunInstall(string applicationId)
    {
      // Validation runs only for a reconfigure whose parameters parsed cleanly. ExitCode can
      // already be 1603 when parsing failed but earlier errors kept Run going.
      if (EdgeServiceCommandLineInstance.Configure && ExitCode == 0)
      {
        ValidatePreInstall(applicationId);
      }

      // Elevation is completed before the manager is initialized; Wait blocks this thread until
      // ElevateIfNeeded finishes.
      ElevateIfNeeded().Wait();
      RunInitializer();
      CheckConditions();

      // In non-full modes, any collected error stops the run with 1603 before planning. Warnings
      // do not stop it.
      if (this.Command.Display != Display.Full)
      {
        if (ErrorListToPropagate.Count != 0)
        {
          this.ExitCode = 1603;
          return;
        }

        // Plan and apply run back to back with no parent window. Wait wraps their failures in
        // AggregateException, which reaches Run's catch.
        this.InstallationManager.PlanAsync().Wait();
        this.InstallationManager.ApplyAsync(IntPtr.Zero).Wait();
        if (!EdgeServiceCommandLineInstance.Configure && !EdgeServiceCommandLineInstance.NewUpgrade)
        {
          RecoveryTaskScheduler recoveryTaskScheduler = new RecoveryTaskScheduler(this.Logger);
          recoveryTaskScheduler.Run();
        }

        return;
      }

      // The window is created first because ResourceProvider and DialogHost are bound to it.
      var window = new MainWindow();

      var viewModel = new MainViewModel(new MainViewModelSetup
      {
        ApplicationId = applicationId,
        BundleOriginalSource = this.Engine.StringVariables["WixBundleOriginalSource"],
        InstallationManager = this.InstallationManager,
        ResourceProvider = new ResourceProvider(window),
        DialogHost = new DialogHost(window),
        Configure = this.EdgeServiceCommandLineInstance.Configure,
        ConnTestConfig = new ConnectivityCheckSettings
        {
          InstallerMode = EdgeServiceCommandLineInstance.InstallerMode,
          ActiveDirectoryConfigTests = EdgeServiceCommandLineInstance.ActiveDirectoryConfigTest,
          StrictTests = EdgeServiceCommandLineInstance.StrictConnnectivityTests
        },
        DownloadUrl = EdgeServiceCommandLineInstance.DownloadUrl,
        GalnozoServiceFormatUrl = EdgeServiceCommandLineInstance.GalnozoServiceFormat,
        Logger = this.Logger,
        RegistrySettings = new Settings(Logger, null),
        ErrorList = ErrorListToPropagate,
        WarningList = WarningListToPropagate
      });

      window.DataContext = viewModel;
      // The splash screen is closed only once the window is about to appear.
      CloseSplashScreenDelayed();
      // ShowDialog blocks until the window closes. A failure recorded by the view model in
      // SharedData.Exception is rethrown so that Run's catch sets the exit code.
      window.ShowDialog();

      if (viewModel.SharedData.Exception != null)
      {
        throw viewModel.SharedData.Exception;
      }
    }

    private void CloseSplashScreenDelayed()
    {
      // Keeps the splash screen visible until at least two seconds after process start. Example:
      // if the process started 0.5 seconds ago, this sleeps 1.5 seconds; if it started 3 seconds
      // ago, there is no sleep.
      const int delayInSeconds = 2;
      TimeSpan expectedUiDelay = TimeSpan.FromSeconds(delayInSeconds);

      DateTime processStartTimeUtc = Process.GetCurrentProcess().StartTime.ToUniversalTime();
      TimeSpan elapsedTime = DateTime.UtcNow - processStartTimeUtc;

      if (elapsedTime < expectedUiDelay)
      {
        Thread.Sleep(expectedUiDelay - elapsedTime);
      }

      Engine.CloseSplashScreen();
    }

    /// <summary>
    /// Runs uninstall procedure.
    /// </summary>
    private void RunUninstall()
    {
      // The splash screen is closed before the confirmation dialog so the dialog is not hidden
      // behind it.
      Engine.CloseSplashScreen();

      // Declining leaves ExitCode at 0, so the run ends as a success with nothing removed.
      if (!this.AskUninstall())
      {
        return;
      }

      if (this.Command.Display != Display.Full)
      {
        // The uninstall path does not go through RunInitializer, so the manager is initialized
        // here before plan and apply.
        this.InstallationManager.InitializeAsync().Wait();
        this.InstallationManager.PlanAsync().Wait();
        this.InstallationManager.ApplyAsync(IntPtr.Zero).Wait();
        // The auto-updater task is removed only for a full uninstall, as decided in
        // InitializeCommandLineParameters.
        if (_fullUninstall)
        {
          AutoUpdaterTaskRemover autoUpdaterTaskRemover = new AutoUpdaterTaskRemover(this.Logger);
          autoUpdaterTaskRemover.Run();
        }

        return;
      }

      var window = new UninstallWindow();

      var viewModel = new UninstallViewModel(new UninstallViewModelSetup
      {
        Bootstrapper = this,
        InstallationManager = this.InstallationManager,
        WindowHandle = new DialogHost(window).ParentWindowHandle
      });

      window.DataContext = viewModel;
      window.ShowDialog();

      // Task removal runs even when the view model recorded a failure.
      if (this._fullUninstall)
      {
        AutoUpdaterTaskRemover autoUpdaterTaskRemover = new AutoUpdaterTaskRemover(this.Logger);
        autoUpdaterTaskRemover.Run();
      }

      if (viewModel.Exception == null)
      {
        return;
      }

      // Unwraps one level of AggregateException, so the dialog and the rethrow use the underlying
      // error when there is one.
      var exception = viewModel.Exception is AggregateException && viewModel.Exception.InnerException != null
        ? viewModel.Exception.InnerException
        : viewModel.Exception;

      SetupDialogWindowModel uninstallFailedMessageDialog = new SetupDialogWindowModel
      {
        Caption = Properties.Resources.TitleFull(this.InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
        Text = Properties.Resources.UninstallFailed,
        Icon = MessageDialogIcon.Error,
        Buttons = MessageDialogButton.Ok
      };

      _ = DialogHost.ShowDialog(uninstallFailedMessageDialog);

      // Rethrowing sends the failure to Run's catch, which sets 1603, or 3010 when a restart is
      // pending.
      throw exception; // Fail application
    }

    private bool AskUninstall()
    {
      // Non-full runs never prompt and always go ahead.
      if (this.Command.Display != Display.Full)
      {
        return true;
      }

      SetupDialogWindowModel shutdownRequestDialog = new SetupDialogWindowModel
      {
        Caption = Properties.Resources.TitleFull(this.InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
        Text = Properties.Resources.ConfirmUninstall(this.InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
        Icon = MessageDialogIcon.Exclamation,
        Buttons = MessageDialogButton.OkCancel
      };

      return DialogHost.ShowDialog(shutdownRequestDialog);
    }

    private void InitializeApplication()
    {
      // Explicit shutdown keeps the WPF application alive after a window closes, so later dialogs
      // such as the restart prompt can still be shown.
      var application = new Application
      {
        ShutdownMode = ShutdownMode.OnExplicitShutdown
      };

      // Installs this thread's dispatcher as the synchronization context, so awaits that capture
      // the context resume on this dispatcher.
      SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Dispatcher.CurrentDispatcher));
      application.Resources.MergedDictionaries.Add(new AppThemeResourceDictionary());

      this.InstallationManager = new InstallationManager(new InstallationManagerSetup { Bootstrapper = this });

      LogFilesManager logFilesManager = new LogFilesManager(this);

      // When Burn shuts the bootstrapper down, the upload timestamp is updated if needed and the
      // installation logs are copied.
      this.Shutdown += (sender, args) =>
      {
        LogFilesManager.SetLastInstallLogUploadedTimeStampIfNeeded(Engine);
        logFilesManager.CopyInstallationLogs();
      };
    }

    private void RunInitializer()
    {
      try
      {
        // Failures surface from Wait as AggregateException.
        this.InstallationManager.InitializeAsync().Wait();
      }
      catch (Exception ex)
      {
        // In full UI, the splash screen is closed and the exception message is shown before the
        // exception is rethrown; in other modes it is only rethrown.
        if (this.Command.Display == Display.Full)
        {
          Engine.CloseSplashScreen();

          SetupDialogWindowModel invalidSubscriptionIdMessagebox = new SetupDialogWindowModel
          {
            Caption = Properties.Resources.TitleFull(this.InstallationManager.BootstrapperApplicationData.Properties.DisplayName),
            Text = ex.Message,
            Icon = MessageDialogIcon.Error,
            Buttons = MessageDialogButton.Ok
          };

          _ = DialogHost.ShowDialog(invalidSubscriptionIdMessagebox);
        }

        // The bare throw keeps the original stack trace for Run's catch.
        throw;
      }
    }

    /// <summary>
    /// Configures the proxy based on command line arguments
    /// </summary>
    /// <param name="parameters">Dictionary of command line arguments</param>
    /// <param name="proxyManager">Proxy manager component</param>
    internal void ConfigureProxy(IDictionary<string, string> parameters, IProxyManager proxyManager = null)
    {
      try
      {
        #region PARSE COMMAND LINE ARGUMENTS
        // Read the information passed by command line
        parameters.TryGetValue("ProxyAddress", out string proxyAddress);
        parameters.TryGetValue("ProxyBypassList", out string proxyBypassList);
        parameters.TryGetValue("ProxyOverride", out string proxyOverrideString);
        // bool.TryParse ignores case, and a missing or invalid value leaves proxyOverride false.
        bool.TryParse(proxyOverrideString, out bool proxyOverride);
        #endregion

        // Creates the proxy manager component
        if (proxyManager == null)
        {
          proxyManager = new ProxyManager();
        }

        #region RETRIEVE CURRENT PROXY CONFIGURATION
        // Read the Windows registry to know if some proxy configuration already exists
        ProxyModel registryProxyModel = proxyManager.RetrieveProxy();

        // Summarize current configuration and expected configuration from commandline
        string logCurrentConfig = string.Format(
          "current configuration(configured={0} address={1} bypass={2})",
          registryProxyModel.IsProxyConfigured,
          registryProxyModel.ProxyServers,
          registryProxyModel.BypassList);
        string logExpectedConfig = string.Format(
          "expected configuration(address={0} bypass={1} override={2})",
          proxyAddress,
          proxyBypassList,
          proxyOverride);

        // Logs current configuration and expected configuration
        Logger.Information($"Proxy {logCurrentConfig} {logExpectedConfig}");
        #endregion

        #region PROXY CONFIGURATION DECISION TREE
        // No proxy configuration and no override allowed
        if (proxyAddress == null && !proxyOverride)
        {
          Logger.Information($"No proxy configuration provided, {logExpectedConfig}.");

          // Do nothing
          return;
        }
        // No proxy configuration with override allowed
        else if (string.IsNullOrEmpty(proxyAddress) && proxyOverride && registryProxyModel.IsProxyConfigured)
        {
          Logger.Information($"Clearing proxy configuration, {logExpectedConfig}.");

          // Removes proxy configuration
          proxyManager.ClearProxy();
        }

        // Also covers an empty ProxyAddress without override: no change is made.
        if (string.IsNullOrEmpty(proxyAddress))
        {
          Logger.Information($"No proxy configuration needed, {logExpectedConfig}.");

          // Done
          return;
        }
        else if (!registryProxyModel.IsProxyConfigured)
        {
          Logger.Information($"Setting proxy configuration, {logExpectedConfig}.");

          // Sets the proxy configuration
          proxyManager.SetProxy(proxyAddress, proxyBypassList);
        }
        else if (!ProxyConfigurationEquals(registryProxyModel, new ProxyModel { ProxyServers = proxyAddress, BypassList = proxyBypassList }))
        {
          if (proxyOverride)
          {
            Logger.Information($"Overriding proxy configuration, {logExpectedConfig}.");

            // Overrides the proxy configuration
            proxyManager.SetProxy(proxyAddress, proxyBypassList);
          }
          else
          {
            throw new Exception(FormattableString.Invariant($"Invalid proxy configuration parameters, {logExpectedConfig} unable to override."));
          }
        }
        else
        {
          Logger.Information($"Proxy {logExpectedConfig} same as existing one, skipping.");
        }
        #endregion
      }
      catch (Exception ex)
      {
        // GetBaseException gives the innermost message. The ?. means that, if the list has not
        // been created yet, only the log records the error.
        string message = FormattableString.Invariant($"Error configuring proxy, message={ex.GetBaseException().Message}");

        ErrorListToPropagate?.Add(message);

        Logger.Error(message);
      }
    }

    /// <summary>
    /// Determines if both proxy configurations are equals
    /// </summary>
    /// <param name="currentConfig">Current proxy configuration</param>
    /// <param name="newConfig">New proxy configuration</param>
    /// <returns>True if both configurations are the same</returns>
    private static bool ProxyConfigurationEquals(ProxyModel currentConfig, ProxyModel newConfig)
    {
      // Returns true whenever no proxy is configured. Otherwise both fields must match ignoring
      // case: "PROXY:8080" equals "proxy:8080", null equals null, but a null bypass list does not
      // equal an empty one.
      return
          currentConfig.IsProxyConfigured == false ||
          (
            string.Equals(currentConfig.ProxyServers, newConfig.ProxyServers, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(currentConfig.BypassList, newConfig.BypassList, StringComparison.OrdinalIgnoreCase)
          );
    }

    private void CheckConditions()
    {
      // Any related bundle whose relation is neither Upgrade nor Detect, for example an addon or
      // patch, is reported as a conflicting bundle.
      if (this.InstallationManager.RelatedBundles.Any(x => x.RelationType != RelationType.Upgrade && x.RelationType != RelationType.Detect))
      {
        string error = Properties.Resources.ConflictingBundle;
        ErrorListToPropagate.Add(error);
        Logger.Error(error);
      }

      // Each bundle condition is evaluated by the engine. For each failing one, the message is
      // passed through Engine.FormatString so variable references in it are expanded.
      foreach (var condition in (from c in this.InstallationManager.BootstrapperApplicationData.Conditions
                                 where !this.Engine.EvaluateCondition(c.Condition)
                                 select c))
      {
        string error = Engine.FormatString(condition.Message);
        ErrorListToPropagate.Add(error);
        Logger.Error(error);
      }

      if (EdgeServiceCommandLineInstance.Configure)
      {
        // For a reconfigure, an already-installed bundle, an ARP resume or an upgrade relation
        // adds only a warning, although it is logged at error level.
        if (Engine.NumericVariables["WixBundleInstalled"] == 1L || Command.Resume == ResumeType.Arp || InstallationManager.RelatedBundles.Any(x => x.RelationType == RelationType.Upgrade))
        {
          string warning = Properties.Resources.UnsupportedUpgrade;
          WarningListToPropagate.Add(warning);
          Logger.Error(warning);
        }
      }

      // Unless this is a new upgrade, finding a Version value under the checked HKLM key blocks
      // the install with an error.
      if (!EdgeServiceCommandLineInstance.NewUpgrade)
      {
        // Perform registry check.
        RegistryResult operationResult = RegistryHelper.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Obrotro\PoshSdk", "Version");
        if (operationResult.OperationResult == RegistryOperationResult.Success)
        {
          string error = Properties.Resources.RemotePoshSdkInstalled;
          ErrorListToPropagate.Add(error);
          Logger.Error(error);
        }
      }
    }

    /// <summary>
    /// If the bundle is not elevated yet, this asks the engine to elevate and then checks once a
    /// second until WixBundleElevated becomes 1 or OnError has fired. ConfigureAwait(false) keeps
    /// the continuation off the dispatcher context, which matters because RunInstall blocks that
    /// thread with Wait.
    /// </summary>
    private async Task ElevateIfNeeded()
    {
      if (this.Engine.NumericVariables["WixBundleElevated"] == 1L)
      {
        return;
      }

      this.Engine.Elevate(IntPtr.Zero);

      do
      {
        await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(false);
      }
      while (this.Engine.NumericVariables["WixBundleElevated"] != 1L && !this.ErrorOccurred);
    }

    private bool IsRestartPending()
    {
      string reason;
      bool isRestartPending;

      // The three sources are checked in order and the first match wins. For example, a
      // reboot-pending resume never reaches the registry check.
      if (Command.Resume == ResumeType.RebootPending)
      {
        reason = "Command.Resume == RebootPending";
        isRestartPending = true;
      }
      else if (Engine.NumericVariables["RebootPending"] != 0)
      {
        reason = $"Engine.NumericVariables[RebootPending] == {Engine.NumericVariables["RebootPending"]}";
        isRestartPending = true;
      }
      else
      {
        // Only this branch asks the registry, and the helper supplies the reason text.
        isRestartPending = RegistryHelper.IsRestartPending(out reason);
      }

      if (isRestartPending)
      {
        // The reason is logged only when a restart is pending.
        Logger.Information("Reboot Required Reason: " + reason);
      }

      return isRestartPending;
    }

    /// <summary>
    /// Validates preconditions for installation.
    /// </summary>
    /// <param name="applicationId">Application ID.</param>
    private void ValidatePreInstall(string applicationId)
    {
      SetupValidator validator = new SetupValidator(Logger);
      // Loads the values saved by InitializeCommandLineParameters under the same application id.
      IDictionary<string, string> savedProperties = new SharedPropertyManager(applicationId).Load();
      // The agent hub URL always uses "root" as its path, whatever customer was supplied.
      string agentHubUrl = GenerateServiceUri(
        savedProperties.GetSharedProperty<string, string>("ServiceAddressFormat"),
        "agenthub",
        "root",
        savedProperties);

      IList<string> result = validator.Validate(agentHubUrl);
      // Validator errors are ignored when the Setup.SkipAdminCheck debug flag is set.
      if (result != null && result.Count > 0 &&
          !SystemInformation.GetDebugFlag("Setup.SkipAdminCheck"))
      {
        foreach (string error in result)
        {
          ErrorListToPropagate.Add(error);
          Logger.Error(error);
        }
      }

      if (this.Command.Action != LaunchAction.Install)
      {
        return;
      }

      // An empty result means the version is supported, or the check was skipped because ExitCode
      // was already 1603.
      string errorMsg = CheckForValidVersion(agentHubUrl);
      if (!string.IsNullOrEmpty(errorMsg))
      {
        ErrorListToPropagate.Add(errorMsg);
        Logger.Error(errorMsg);
      }

      // The resource location is checked only when display is None; Passive and Full skip it.
      if (this.Command.Display != Display.None)
      {
        return;
      }

      // Always verify the location if /quiet
      errorMsg = this.CheckForValidResourceLocation(savedProperties);
      if (!string.IsNullOrEmpty(errorMsg))
      {
        ErrorListToPropagate.Add(errorMsg);
        Logger.Error(errorMsg);
      }
    }

    /// <summary>
    /// Check for valid resource location Id.
    /// </summary>
    /// <param name="properties">shared properties containing the token, cloud produt, customer name and resource location id</param>
    /// <param name="handler">HTTP message handler</param>
    /// <returns>Error message when the supplied resource id is not a valid one</returns>
    internal string CheckForValidResourceLocation(IDictionary<string, string> properties, HttpMessageHandler handler = null)
    {
      // Call sequence: connection settings, client credentials and the Location id are read from
      // the shared properties, the customer's locations are fetched, and the id is matched
      // ignoring case. An unknown id and a read-only location each return a message, and a
      // writable one returns empty. Every exception is logged and also returns empty, so a failure
      // to reach the services does not block the install.
      try
      {
        string serviceAddressFormat = properties.GetSharedProperty<string, string>("ServiceAddressFormat");
        string customerName = properties.GetSharedProperty<string, string>("CustomerName");

        string clientId = properties.GetSharedProperty<string, string>("ClientId");
        string clientSecret = properties.GetSharedProperty<string, string>("ClientSecret");

        string resourceLocationId = properties.GetSharedProperty<string, string>("Location");

        this.Logger.Verbose("Checking Resource Location Id: " + resourceLocationId);
        // Result blocks until the async chain completes. A null list from
        // GetResourceLocationsAsync makes FirstOrDefault throw, which lands in the general catch.
        IEnumerable<LocationData> resourceLocations = GetResourceLocationsAsync(serviceAddressFormat, clientId, clientSecret, customerName, properties, handler).Result;
        LocationData specifiedLocation = resourceLocations.FirstOrDefault(l => string.Equals(l.LocationId, resourceLocationId, StringComparison.InvariantCultureIgnoreCase));

        if (specifiedLocation == null)
        {
          return Properties.Resources.InvalidResourceLocation(resourceLocationId);
        }

        return specifiedLocation.ReadOnly ? Properties.Resources.ObrotroManagedResourceLocation(resourceLocationId) : string.Empty;
      }
      catch (TrustClientException e)
      {
        this.Logger.Error(string.Format("Unable to obtain valid token from client credentials, encountered exception : {0}", e));
        return string.Empty;
      }
      catch (Exception e)
      {
        this.Logger.Error(string.Format("Encountered an unexpected exception while validating resource location id. : {0}", e));
        return string.Empty;
      }
    }

    /// <summary>
    /// Returns the list of resource locations for the given customer.
    /// </summary>
    /// <param name="serviceAddressFormat">The Service Address Format.</param>
    /// <param name="clientId">The Client ID.</param>
    /// <param name="clientSecret">The Client Secret</param>
    /// <param name="customerName">The Customer Name.</param>
    /// <param name="properties">Shared properties</param>
    private static async Task<IEnumerable<LocationData>> GetResourceLocationsAsync(string serviceAddressFormat, string clientId, string clientSecret, string customerName, IDictionary<string, string> properties, HttpMessageHandler handler = null)
    {
      // The trust service URI is built from the same format, with "trust" as the service and the
      // customer as the path. The handler is passed to both clients so their HTTP traffic can be
      // redirected.
      using (TrustClient trustClient = new TrustClient(new Uri(GenerateServiceUri(serviceAddressFormat, "trust", customerName, properties)), new RequestSettings(), handler))
      {
        // The token is null if the exchange returns no response, and the registry request is then
        // sent with a null bearer token.
        string token = (await trustClient.ExchangeSecret(clientId, clientSecret).ConfigureAwait(false))?.Token;
        string registryUri = GenerateServiceUri(serviceAddressFormat, "registry", customerName, properties);
        RequestSettings requestSettings = new RequestSettings
        {
          BearerToken = token
        };

        using (RegistryLocationsClient registryLocationClient = new RegistryLocationsClient(new Uri(registryUri), requestSettings, handler))
        {
          // Returns null when the registry response is null. Each item is mapped to a LocationData
          // with its id, name and read-only flag.
          return (await registryLocationClient.GetResourceLocations().ConfigureAwait(false))?.Items.Select(i => new LocationData
          {
            LocationId = i.Id,
            LocationName = i.Name,
            ReadOnly = i.ReadOnly
          });
        }
      }
    }

    /// <summary>
    /// The branch-integration format replaces the given one only when both branch properties are
    /// non-blank and the semicolon list names this service, ignoring case. Example:
    /// "trust;;registry" splits into trust and registry, so "agenthub" keeps the original format.
    /// </summary>
    internal static string GenerateServiceUri(string format, string service, string customer, IDictionary<string, string> properties)
    {
      if (properties != null && properties.TryGetValue("BranchIntegrationServiceAddressFormat", out string branchIntegration) &&
        !string.IsNullOrWhiteSpace(branchIntegration) && properties.TryGetValue("BranchIntegrationServices", out string branchIntegrationServices) &&
        !string.IsNullOrWhiteSpace(branchIntegrationServices) && branchIntegrationServices.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Any(s => s.Equals(service, StringComparison.OrdinalIgnoreCase)))
      {
        format = branchIntegration;
      }

      return new UriBuilder(format.Replace("https://service", "https://" + service))
      {
        Path = string.IsNullOrEmpty(customer) ? "root" : customer
      }.Uri.AbsoluteUri;
    }

    private string CheckForValidVersion(string agentHubUrl)
    {
      // After a parse failure the version check is skipped and returns no message.
      if (this.ExitCode == 1603)
      {
        return string.Empty;
      }

      string version = this.InstallationManager.BundleVersion.ToString();
      this.Logger.Verbose("Checking if " + version + " is valid against " + agentHubUrl);
      // Null means the hub could not be asked, which gives an unreachable message pointing at the
      // hub's /ping URL. True gives no message, and false gives the unsupported-version message.
      bool? isSupportedVersion = this.IsSupportedVersionAsync(version, agentHubUrl).Result;
      if (isSupportedVersion == null)
      {
        return GetAgentHubNotReachableError(agentHubUrl + "/ping");
      }
      else if (isSupportedVersion == true)
      {
        this.Logger.Information("Current connector version " + version + " IS supported");

        return string.Empty;
      }

      this.Logger.Error("Current connector version " + version + " IS NOT supported");
      return Properties.Resources.UnsupportedVersion;
    }

    /// <summary>
    /// Checks if the current connector version is supported
    /// </summary>
    /// <param name="currentVersion">The current connector version</param>
    /// <param name="agentHubUrl">The AgentHub url</param>
    /// <returns>True if it's supported else false if it's not or null if an exception might have occured.</returns>
    private async Task<bool?> IsSupportedVersionAsync(string currentVersion, string agentHubUrl)
    {
      using (var agentHubClient = new AgentHubClient(agentHubUrl))
      {
        try
        {
          var connectorInstallationState = await agentHubClient.GetConnectorInstallationVersionStateAsync(currentVersion, CancellationToken.None).ConfigureAwait(false);
          // Every state other than Unsupported counts as supported. The comparison is against the
          // enum member's name.
          return connectorInstallationState.VersionState != VersionState.Unsupported.ToString();
        }
        catch (HttpResponseException e)
        {
          // HTTP failures are logged with their numeric status code and reason phrase, then fall
          // through to return null.
          this.Logger.Error(string.Format("Encountered an unexpected exception while determining whether the current connector is a supported version. : {0} {1}", (int)e.Response.StatusCode, e.Response.ReasonPhrase));
        }
        catch (Exception e)
        {
          this.Logger.Error(string.Format("Encountered an unexpected exception while determining whether the current connector is a supported version. : {0}", e));
        }

        return null;
      }
    }

    /// <summary>
    /// Wraps the ping URL and the connectivity help URL in bracketed a-href markers inside the
    /// resource texts.
    /// </summary>
    private static string GetAgentHubNotReachableError(string url) => $"{Properties.Resources.AgentHubUnreachable($"[a href='{url}']{url}[/a]")} [a href='{Properties.Resources.CheckInternetConnectivity_Url}']{Properties.Resources.CheckInternetConnectivity}[/a]";
  }
}
