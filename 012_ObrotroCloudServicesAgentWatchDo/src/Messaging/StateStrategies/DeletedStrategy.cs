namespace Obrotro.CloudServices.AgentWatchDog.Messaging.StateStrategies
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
    using Obrotro.CloudServices.AgentWatchDog.Settings;
    using Obrotro.CloudServices.AgentWatchDog.Tools;
    using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;

    /// <summary>
    /// State Strategy to handle delete operations
    /// </summary>
    internal sealed class DeletedStrategy : StateStrategy
    {
        /// <summary>
        /// Private field for package installation orchestrator.
        /// </summary>
        private readonly IPackageInstallationOrchestrator _bundleInstallationManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeletedStrategy" /> class.
        /// </summary>
        /// <param name="logContext">The log context.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="bundleInstallationManager">The bundle installation manager.</param>
        /// <param name="configuration"></param>
        /// <param name="sid">User sid.</param>
        /// <param name="configurationService"></param>
        /// <exception cref="System.ArgumentNullException">bundleInstallationManager is null.</exception>
        public DeletedStrategy(ILogContext logContext, IAgentWatchDogSettings settings, IPackageInstallationOrchestrator bundleInstallationManager, IConfiguration configuration, string sid, IConfigurationService configurationService)
            : base(logContext, settings, bundleInstallationManager, configuration, sid, configurationService)
        {
            this._bundleInstallationManager = bundleInstallationManager ?? throw new ArgumentNullException(nameof(bundleInstallationManager));
        }

        /// <summary>
        /// Handles the response.
        /// </summary>
        /// <param name="messageResponse">The message response.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task to wait on.</returns>
        /// <exception cref="System.OperationCanceledException">If the cancellation token is called in the middle of processing delete.</exception>
        public override Task HandleResponse(MessageResponse messageResponse, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The first delete only starts the grace period; nothing is uninstalled on that cycle.
            if (!this.Settings.DeleteReceived.HasValue)
            {
                this.LogContext.Log.Information($"Delete message has been received. Uninstall has been set for {this.Settings.UninstallWait.ToReadableString()} from now.");
                // Local time is used both here and when measuring, so a clock change on the
                // machine shortens or lengthens the wait.
                this.Settings.DeleteReceived = DateTime.Now;
                return Task.CompletedTask;
            }

            var timeElapsedSinceDeleted = DateTime.Now.Subtract(this.Settings.DeleteReceived.Value);

            // For example, with a two-hour UninstallWait and a delete first seen 90 minutes ago,
            // 30 minutes remain and nothing happens.
            if (timeElapsedSinceDeleted < this.Settings.UninstallWait)
            {
                this.LogContext.Log.Information($"Still {(this.Settings.UninstallWait - timeElapsedSinceDeleted).ToReadableString()} more before uninstall.");
                return Task.CompletedTask;
            }
            this.LogContext.Log.Information("Uninstalling the connector due to deleted state.");
            // Runs on every delete cycle after the wait, since DeleteReceived is not cleared here.
            var uninstallStatus = _bundleInstallationManager.UninstallConnector();
            this.LogContext.Log.Information("Uninstalling the connector state: {0}.", uninstallStatus);
            return Task.CompletedTask;
        }
    }
}
