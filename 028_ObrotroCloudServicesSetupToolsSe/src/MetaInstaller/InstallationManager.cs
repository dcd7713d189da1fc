using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Obrotro.CloudServices.SetupTools.Setup.MetaInstaller.Internal;

namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{
    /// <summary>
    /// The installation manager
    /// </summary>
    public sealed class InstallationManager : IInstallationManagerDiagnostics
    {
        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="setup">The installation manager setup</param>
        public InstallationManager(InstallationManagerSetup setup)
        {
            // Parse bootstrapper application information
            Bootstrapper = setup.Bootstrapper;
            // Both variables must exist; a malformed version string makes the Version constructor
            // throw here.
            BundleTag = Bootstrapper.Engine.StringVariables["WixBundleTag"];
            BundleVersion = new Version(Bootstrapper.Engine.StringVariables["WixBundleVersion"]);

            // Create helper objects
            BootstrapperApplicationData = new BootstrapperApplicationData(Bootstrapper);
            Diagnostics = new InstallationManagerDiagnostics(Bootstrapper);
            Events = new InstallationManagerEvents(Bootstrapper, this);

            // Create collections
            RelatedBundleMap = new Dictionary<String, InstallationManagerRelatedBundle>(StringComparer.OrdinalIgnoreCase);
            var relatedBundleList = new List<InstallationManagerRelatedBundle>();
            RelatedBundleList = relatedBundleList;
            // Public views are read-only wrappers over the private lists, so only the detect
            // handlers can add entries.
            RelatedBundles = relatedBundleList.AsReadOnly();
            // Package IDs are matched without regard to case here, while the prerequisite check
            // compares them exactly.
            ComponentMap = new Dictionary<String, InstallationManagerComponent>(StringComparer.OrdinalIgnoreCase);
            var componentList = new List<InstallationManagerComponent>();
            ComponentList = componentList;
            Components = componentList.AsReadOnly();

            // Handle bootstrapper application events
            Events.DetectRelatedBundle += BootstrapperDetectRelatedBundle;
            Events.DetectPackageBegin += BootstrapperDetectPackageBegin;
            Events.DetectPackageComplete += BootstrapperDetectPackageComplete;
            Events.DetectComplete += BootstrapperDetectComplete;
            Events.PlanPackageBegin += BootstrapperPlanPackageBegin;
            Events.PlanPackageComplete += BootstrapperPlanPackageComplete;
            Events.PlanComplete += BootstrapperPlanComplete;
            Events.ExecutePackageBegin += BootstrapperExecutePackageBegin;
            Events.ExecutePackageComplete += BootstrapperExecutePackageComplete;
            Events.ApplyComplete += BootstrapperApplyComplete;
            Events.RegisterBegin += BootstrapperRegisterBegin;
            Events.Error += BootstrapperError;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the bootstrapper application bundle tag
        /// </summary>
        public String BundleTag { get; private set; }

        /// <summary>
        /// Gets the bootstrapper application bundle version
        /// </summary>
        public Version BundleVersion { get; private set; }

        /// <summary>
        /// Gets the installed related bundle with the same bundle tag.
        /// </summary>
        public InstallationManagerRelatedBundle InstalledBundle { get; private set; }

        /// <summary>
        /// Get the bootstrapper application data
        /// </summary>
        public BootstrapperApplicationData BootstrapperApplicationData { get; private set; }

        /// <summary>
        /// Gets the diagnostics helper object
        /// </summary>
        public InstallationManagerDiagnostics Diagnostics { get; private set; }

        /// <summary>
        /// Writes to the bundle log through <see cref="Diagnostics"/>.
        /// </summary>
        public void Log(LogLevel level, string format, params object[] args)
        {
            Diagnostics.Log(level, format, args);
        }

        /// <summary>
        /// Gets the events helper object
        /// </summary>
        public InstallationManagerEvents Events { get; private set; }

        /// <summary>
        /// Gets the related bundles.
        /// </summary>
        public IList<InstallationManagerRelatedBundle> RelatedBundles { get; private set; }

        /// <summary>
        /// Gets the components.
        /// </summary>
        public IList<InstallationManagerComponent> Components { get; private set; }

        /// <summary>
        /// Gets whether a restart is required.
        /// </summary>
        public bool RestartRequired { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether an uninstall leaves the components installed.
        /// </summary>
        public bool DisableComponentsUninstall { get; set; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Runs Detect and evaluates installed products including related bundles and components.
        /// Requires invocation and should only be invoked once.
        /// </summary>
        public async Task InitializeAsync()
        {
            // Only one engine operation can run at a time, because they all share the single
            // CompletionSource.
            if (Busy)
                throw new InvalidOperationException();
            if (Initialized)
                throw new InvalidOperationException();

            BeginOperation();
            // Detect returns at once; the DetectComplete handler finishes the operation by
            // completing CompletionSource.
            Bootstrapper.Engine.Detect();
            await EndOperationAsync().ConfigureAwait(false);

            // Read only after detection, since related bundles are collected by the detect events.
            InstalledBundle = GetRelatedBundle(BundleTag);
        }

        /// <summary>
        /// Gets the detected or user-defined bundle associated with the bundle tag
        /// </summary>
        /// <param name="bundleTag">The bundle tag</param>
        /// <returns>The bundle</returns>
        public InstallationManagerRelatedBundle GetRelatedBundle(String bundleTag) 
        {
            InstallationManagerRelatedBundle relatedBundle;
            // Returns null when no bundle has this tag.
            RelatedBundleMap.TryGetValue(bundleTag, out relatedBundle);
            return relatedBundle;
        }

        /// <summary>
        /// Gets the component associated with the component identifier, by name.
        /// </summary>
        /// <param name="componentId">The component identifier</param>
        /// <returns>The component</returns>
        public InstallationManagerComponent GetComponent(String componentId)
        {
            InstallationManagerComponent component;
            ComponentMap.TryGetValue(componentId, out component);
            return component;
        }

        /// <summary>
        /// Runs Plan based on user (or engine) specified parameters and installed related bundles and components.
        /// Requires invocation and should only be invoked once, after initialization.
        /// </summary>
        public async Task PlanAsync()
        {
            if (Busy)
                throw new InvalidOperationException();
            if (!Initialized)
                throw new InvalidOperationException();

            BeginOperation();
            // Plans with the launch action from the command line; PlanPackageBegin applies each
            // component's selection.
            Bootstrapper.Engine.Plan(Bootstrapper.Command.Action);
            await EndOperationAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Applies based on user (or engine) specified parameters and computed execution and rollback plans.
        /// Requires invocation and should only be invoked once, after planning.
        /// </summary>
        public async Task ApplyAsync(IntPtr windowHandle)
        {
            if (Busy)
                throw new InvalidOperationException();
            if (!Initialized)
                throw new InvalidOperationException();

            BeginOperation();
            // Debug mode skips the engine and waits a few seconds to imitate apply, optionally
            // faking failures.
            if (SystemInformation.GetDebugFlag("Setup.SkipApply"))
            {
                await Task.Delay(TimeSpan.FromSeconds(4.0)).ConfigureAwait(false);

                Int32 status = 0;
                if (SystemInformation.GetDebugFlag("Setup.SkipApplyFailure"))
                {
                    status = unchecked((Int32)0x80070643);

                    // Simulate some component failures.
                    var components = ComponentList.Where(x => !x.Prerequisite).Where((x, i) => i % 2 == 0);
                    var rollbackComponents = ComponentList.Where(x => !x.Prerequisite).Where((x, i) => i % 3 == 0);
                    var debug_LogPath = Bootstrapper.Engine.StringVariables["WixBundleLog"];
                    foreach (var component in components)
                    {
                        component.Status = status;
                    }
                    foreach (var component in rollbackComponents)
                    {
                        component.RollbackStatus = status;
                    }
                    foreach (var component in Components)
                    {
                        component.LogPath = debug_LogPath;
                        component.RollbackLogPath = debug_LogPath;
                        component.ExecutionState = InstallationManagerExecutionState.RollbackComplete;
                    }
                }
                // Avoid 'Task.FromResult(status)' because we need to do
                // the checks that are done in 'EndOperationAsync'.
                CompletionSource.SetResult(status);
            }
            else
            {
                try
                {
                    // Kept so the RegisterBegin or Error handler can bring this window forward
                    // once; it is cleared if Apply throws.
                    ApplyWindowHandle = windowHandle;
                    Bootstrapper.Engine.Apply(windowHandle);
                }
                catch (Exception)
                {
                    ApplyWindowHandle = IntPtr.Zero;
                    throw;
                }
            }
            await EndOperationAsync().ConfigureAwait(false);
        }
        #endregion

        #region Private Properties

        private BootstrapperApplication Bootstrapper { get; set; }
        private Boolean Busy { get; set; }
        private Boolean Initialized { get; set; }
        private TaskCompletionSource<Int32> CompletionSource { get; set; }
        /// <summary>
        /// Captured at construction, so the manager must be built on the UI thread for Send to
        /// marshal foreground calls there.
        /// </summary>
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;
        private IDictionary<String, InstallationManagerRelatedBundle> RelatedBundleMap { get; set; }
        private IList<InstallationManagerRelatedBundle> RelatedBundleList { get; set; }
        private IDictionary<String, InstallationManagerComponent> ComponentMap { get; set; }
        private IList<InstallationManagerComponent> ComponentList { get; set; }
        private IntPtr ApplyWindowHandle { get; set; }
        #endregion

        #region Private Methods

        private void BeginOperation()
        {
            Busy = true;
            CompletionSource = new TaskCompletionSource<Int32>();
        }

        private async Task EndOperationAsync()
        {
            // Resets Busy and CompletionSource before any exception is thrown, so a failed status
            // still frees the manager for another call.
            var status = await CompletionSource.Task.ConfigureAwait(false);
            var exception = GetStatusException(CompletionSource.Task.Result);

            Busy = false;
            CompletionSource = null;

            if (exception != null)
                throw exception;
        }

        private void AddRelatedBundle(InstallationManagerRelatedBundle relatedBundle)
        {
            // Map insertion throws on a duplicate key, so callers check for duplicates first to
            // keep the map and list in step.
            RelatedBundleMap.Add(relatedBundle.Tag, relatedBundle);
            RelatedBundleList.Add(relatedBundle);
        }

        private void AddComponent(InstallationManagerComponent component)
        {
            ComponentMap.Add(component.Id, component);
            ComponentList.Add(component);
        }

        private void BootstrapperDetectRelatedBundle(Object sender, DetectRelatedBundleEventArgs e)
        {
            // A repeated tag is logged and ignored; the first detected bundle wins.
            if (RelatedBundleMap.ContainsKey(e.BundleTag))
            {
                Diagnostics.Log(LogLevel.Error, "DetectRelatedBundle - Duplicate Related Bundle Tag -> {0}", e.BundleTag);
                return;
            }

            var relatedBundle = new InstallationManagerRelatedBundle(e.ProductCode, e.BundleTag, e.RelationType, e.PerMachine, e.Version, e.Operation);
            AddRelatedBundle(relatedBundle);
        }

        private void BootstrapperDetectPackageBegin(Object sender, DetectPackageBeginEventArgs e)
        {
            if (ComponentMap.ContainsKey(e.PackageId))
            {
                Diagnostics.Log(LogLevel.Error, "DetectPackageBegin - Duplicate Package ID -> {0}", e.PackageId);
                return;
            }

            var properties = BootstrapperApplicationData.GetPackageProperties(e.PackageId);
            var component = new InstallationManagerComponent(e.PackageId, properties.DisplayName);
            // Prerequisite status has to be known here so planning and the debug failure
            // simulation can leave these components out.
            component.Prerequisite = IsPrerequisitePackage(e.PackageId);
            AddComponent(component);
        }

        private void BootstrapperDetectPackageComplete(Object sender, DetectPackageCompleteEventArgs e)
        {
            var component = GetComponent(e.PackageId);
            if (component == null)
            {
                Diagnostics.Log(LogLevel.Error, "DetectPackageComplete - Unknown Package ID -> {0}", e.PackageId);
                return;
            }

            // Superseded and obsolete packages count as installed; the last two also mean a newer
            // version is present.
            component.Installed = (e.State == PackageState.Present || e.State == PackageState.Superseded || e.State == PackageState.Obsolete);
            component.NewerVersionInstalled = (e.State == PackageState.Obsolete || e.State == PackageState.Superseded);
            component.Status = e.Status;
        }

        private void BootstrapperDetectComplete(Object sender, DetectCompleteEventArgs e)
        {
            // Set before completing the task so that code continuing after the awaited detect
            // already sees the manager as initialized.
            Initialized = true;
            CompletionSource.SetResult(e.Status);
        }

        private void BootstrapperPlanPackageBegin(Object sender, PlanPackageBeginEventArgs e)
        {
            var component = GetComponent(e.PackageId);
            if (component == null)
            {
                Diagnostics.Log(LogLevel.Error, "PlanPackageBegin - Unknown Package ID -> {0}", e.PackageId);
                return;
            }

            // Prerequisites are never planned here, whatever the user selected.
            if (component.Prerequisite)
            {
                // Prerequisite packages are managed by the bootstrapper engine.
                e.State = RequestState.None;
                return;
            }

            switch (Bootstrapper.Command.Action)
            {
                case LaunchAction.Install:
                    // Install selected components.
                    e.State = component.Selected ? e.State : RequestState.None;
                    break;
                case LaunchAction.Uninstall:
                    // Leave selected components in place; uninstall the others. With DisableComponentsUninstall
                    // every component stays.
                    e.State = component.Selected || DisableComponentsUninstall ? RequestState.None : e.State;
                    break;
            }
        }

        private void BootstrapperPlanPackageComplete(Object sender, PlanPackageCompleteEventArgs e)
        {
            var component = GetComponent(e.PackageId);
            if (component == null)
            {
                Diagnostics.Log(LogLevel.Error, "PlanPackageComplete - Unknown Package ID -> {0}", e.PackageId);
                return;
            }

            component.Status = e.Status;
        }

        private void BootstrapperPlanComplete(Object sender, PlanCompleteEventArgs e)
        {
            CompletionSource.SetResult(e.Status);
        }

        private void BootstrapperExecutePackageBegin(Object sender, ExecutePackageBeginEventArgs e)
        {
            var component = GetComponent(e.PackageId);
            if (component == null)
            {
                Diagnostics.Log(LogLevel.Error, "ExecutePackageBegin - Unknown Package ID -> {0}", e.PackageId);
                return;
            }

            // Moves from None to Install the first time, or from InstallComplete to Rollback when
            // the engine runs the package again during rollback.
            UpdateExecutionState(component);
            UpdateLogInformation(component);
        }

        private void BootstrapperExecutePackageComplete(Object sender, ExecutePackageCompleteEventArgs e)
        {
            var component = GetComponent(e.PackageId);
            if (component == null)
            {
                Diagnostics.Log(LogLevel.Error, "ExecutePackageComplete - Unknown Package ID -> {0}", e.PackageId);
                return;
            }

            // Update properties for execute transition.
            if (component.ExecutionState == InstallationManagerExecutionState.Install && component.Status == 0)
            {
                component.Installed = true;
                component.Status = e.Status;
            }

            // Update properties for rollback transition.
            if (component.ExecutionState == InstallationManagerExecutionState.Rollback && component.RollbackStatus == 0)
            {
                component.Installed = false;
                component.RollbackStatus = e.Status;
            }
            
            // Advances Install to InstallComplete, or Rollback to RollbackComplete.
            UpdateExecutionState(component);
            UpdateFailureReason(component);
        }

        private void BootstrapperApplyComplete(Object sender, ApplyCompleteEventArgs e)
        {
            // Only an outright required restart counts; any other restart value leaves the flag
            // unchanged.
            if (ApplyRestart.RestartRequired == e.Restart)
            {
                RestartRequired = true;
            }
            CompletionSource.SetResult(e.Status);
        }

        private void BootstrapperRegisterBegin(Object sender, RegisterBeginEventArgs e)
        {
            // Bring window to the foreground to handle restart prompt.
            if (IntPtr.Zero == ApplyWindowHandle)
            {
                return;
            }

            // Send blocks the engine thread until the UI thread has run the call.
            _synchronizationContext.Send(o =>
            {
                NativeMethods.SetForegroundWindow(ApplyWindowHandle);
                ApplyWindowHandle = IntPtr.Zero;
            }, null);
        }
        
        private void BootstrapperError(Object sender, ErrorEventArgs e)
        {
            // Bring window to the foreground.
            if (IntPtr.Zero == ApplyWindowHandle)
            {
                return;
            }

            _synchronizationContext.Send(o =>
            {
                NativeMethods.SetForegroundWindow(ApplyWindowHandle);
                ApplyWindowHandle = IntPtr.Zero;
            }, null);
        }

        private Boolean IsPrerequisitePackage(String packageId)
        {
            // Without the MbaNetfxPackageId variable, no package counts as a prerequisite.
            return Bootstrapper.Engine.StringVariables.Contains("MbaNetfxPackageId") && packageId.Equals(Bootstrapper.Engine.StringVariables["MbaNetfxPackageId"], StringComparison.Ordinal);
        }

        private static void UpdateExecutionState(InstallationManagerComponent component)
        {
            // RollbackComplete has no entry, so one more transition from it throws
            // KeyNotFoundException.
            component.ExecutionState = ExecutionStateTransitionMap[component.ExecutionState];
        }

        private void UpdateLogInformation(InstallationManagerComponent component)
        {
            // Check if the log path was not reported by the execution event.
            if (String.IsNullOrEmpty(component.LogPath))
            {
                // Use the bootstrapper application data to retrieve the log path variable.
                var logPathVariable = BootstrapperApplicationData.GetPackageProperties(component.Id).LogPathVariable;

                // Check if the log path variable is not undefined in the bundle and the variable is defined by the engine.
                if (!String.IsNullOrEmpty(logPathVariable) && Bootstrapper.Engine.StringVariables.Contains(logPathVariable))
                {
                    // Falls back to the bundle's log path variable only when the event left the
                    // path empty.
                    component.LogPath = Bootstrapper.Engine.StringVariables[logPathVariable];
                }
            }

            // Check if the rollback log path was not reported by the execution event.
            if (String.IsNullOrEmpty(component.RollbackLogPath))
            {
                // Use the bootstrapper application data to retrieve the rollback log path variable.
                var rollbackLogPathVariable = BootstrapperApplicationData.GetPackageProperties(component.Id).RollbackLogPathVariable;

                // Check if the rollback log path variable is not undefined in the bundle and the variable is defined by the engine.
                if (!String.IsNullOrEmpty(rollbackLogPathVariable) && Bootstrapper.Engine.StringVariables.Contains(rollbackLogPathVariable))
                {
                    component.RollbackLogPath = Bootstrapper.Engine.StringVariables[rollbackLogPathVariable];
                }
            }
        }

        private void UpdateFailureReason(InstallationManagerComponent component)
        {
            // Check if the status is unsuccessful and the failure reason was not set.
            if (component.Status != 0 && String.IsNullOrEmpty(component.FailureReason))
            {
                // Use the customized failure reason variable format.
                var variable = String.Format(CultureInfo.InvariantCulture, "{0}_FailureReason", component.Id);

                // Check if the failure reason variable is defined by the engine.
                if (Bootstrapper.Engine.StringVariables.Contains(variable))
                {
                    component.FailureReason = Bootstrapper.Engine.StringVariables[variable];
                }
            }
        }

        private static Exception GetStatusException(Int32 status)
        {
            if (status == 0)
            {
                return null;
            }

            try
            {
                // This status maps to cancellation; any other non-zero value becomes a
                // Win32Exception with that code.
                if (status == InstallationManagerResultCode.Canceled)
                {
                    // Thrown and caught right away so the returned exception carries a stack
                    // trace.
                    throw new OperationCanceledException();
                }
                throw new Win32Exception(status);
            }
            catch (Exception exception)
            {
                // Capture an exception so it has a stack trace.
                return exception;
            }
        }

        /// <summary>
        /// Lists the only allowed forward steps of a component's execution state.
        /// </summary>
        private static readonly IDictionary<InstallationManagerExecutionState, InstallationManagerExecutionState> ExecutionStateTransitionMap =
            new Dictionary<InstallationManagerExecutionState, InstallationManagerExecutionState>
            {
                { InstallationManagerExecutionState.None, InstallationManagerExecutionState.Install },
                { InstallationManagerExecutionState.Install, InstallationManagerExecutionState.InstallComplete },
                { InstallationManagerExecutionState.InstallComplete, InstallationManagerExecutionState.Rollback },
                { InstallationManagerExecutionState.Rollback, InstallationManagerExecutionState.RollbackComplete },
            };

        /// <summary>
        /// Native methods.
        /// </summary>
        private static class NativeMethods
        {
            [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
            public static extern Int32 SetForegroundWindow(IntPtr hWnd);

        }
        #endregion
    }
}
