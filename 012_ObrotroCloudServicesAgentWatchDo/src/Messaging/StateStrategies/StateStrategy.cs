/*
 * Base for the messaging state strategies. It builds the request that describes this machine and,
 * by default, accepts a response without acting on it. BuildRequest reads the installed MSI
 * products from the installation orchestrator and derives a version string for each of the
 * bootstrapper, components and prerequisites bundles. It then fills in the identity, address
 * format, UTC offset, upgrade flag and maintenance state from settings and configuration.
 * Subclasses override BuildRequest and HandleResponse; ProcessingStrategy adds the result of the
 * last handled message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;

using RetryInformation = Obrotro.CloudServices.AgentHub.ApiClient.Messaging.RetryInformation;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.StateStrategies
{
   internal abstract class StateStrategy
    {
        #region FIELDS

        protected readonly IAgentWatchDogSettings Settings;
        protected readonly IConfiguration Configuration;
        protected readonly string WindowsSid;
        protected readonly ILogContext LogContext;

        private readonly IPackageInstallationOrchestrator _bundleInstallationManager;
        private readonly IConfigurationService _configurationService;

        #endregion
        #region CONSTRUCTOR

        protected StateStrategy(ILogContext logContext,
                                IAgentWatchDogSettings settings,
                                IPackageInstallationOrchestrator bundleInstallationManager,
                                IConfiguration configuration,
                                string windowsSid,
                                IConfigurationService configurationService)
        {
            LogContext = logContext ?? throw new ArgumentNullException("logContext");
            Settings = settings ?? throw new ArgumentNullException("settings");
            Configuration = configuration ?? throw new ArgumentNullException("configuration");
            _bundleInstallationManager = bundleInstallationManager ?? throw new ArgumentNullException("bundleInstallationManager");
            _configurationService = configurationService ?? throw new ArgumentNullException("configurationService");
            // Every dependency, including the sid string, is required. A null throws
            // ArgumentNullException, so subclasses can rely on these fields being set.
            WindowsSid = windowsSid ?? throw new ArgumentNullException("windowsSid");
        }

        #endregion
        #region METHODS

        public virtual Task<MessageRequest> BuildRequest()
        {
            IList<MsiProduct> installedMsis = null;

            try
            {
                // A failed MSI query is logged and leaves installedMsis null. That turns off the
                // deep bundle check for every kind, and MsiProducts is then sent as null rather
                // than as an empty list.
                installedMsis = _bundleInstallationManager.GetMsiProducts();
            }
            catch (Exception e)
            {
                LogContext.Log.Error($"Encountered an unexpected exception while retrieving MSI products. : {e}");
            }

            //  If the connector is in maintenance mode, we always do a deep bundle check for the installed products.
            bool performDeepBundleCheck = Configuration.DisableDeepBundleCheckOptimization || Settings.RegistrySettings.InMaintenance;
            // Each kind is resolved with the same MSI list and the same deep-check flag.
            string bootstrapperVersion = GetBundleVersion(PackageKind.Bootstrapper, performDeepBundleCheck, installedMsis);
            string componentsVersion = GetBundleVersion(PackageKind.Components, performDeepBundleCheck, installedMsis);
            string prerequisitesVersion = GetBundleVersion(PackageKind.Prerequisites, performDeepBundleCheck, installedMsis);
            LogContext.Log.Information("Request build by StateStrategy.");

            // The branch-integration address format is sent when BranchIntegrationUtils says to
            // use it for the AgentHub service name; otherwise the normal format is sent.
            string serviceAddressFormat = Tools.BranchIntegrationUtils.UseBranchIntegrationFormat(RegistryHelper.AgentHubServiceName, Settings)
                ? Settings.RegistrySettings.BranchIntegrationServiceAddressFormat
                : Settings.RegistrySettings.ServiceAddressFormat;
            // LhcEnabled is true exactly when the maintenance lock cannot be taken, which is the
            // condition the handlers treat as forced outage. LocalDateTimeOffset is the machine's
            // current offset from UTC.
            return Task.FromResult(new MessageRequest()
            {
                EdgeServerMessageRequest = new EdgeServerMessageRequest()
                {
                    BootstrapperVersion = bootstrapperVersion,
                    ComponentsVersion = componentsVersion,
                    PrerequisitesVersion = prerequisitesVersion,
                    Environment = new EnvironmentInfo() { LhcEnabled = !_configurationService.CanGrabMaintenanceLock() },
                    EdgeServerId = Settings.RegistrySettings.EdgeServerId,
                    WindowsSid = WindowsSid,
                    ServiceAddressFormat = serviceAddressFormat,
                    LocalDateTimeOffset = DateTimeOffset.Now.Offset,
                    ImmediateUpgrade = Settings.RegistrySettings.ImmediateUpgrade,
                    MsiProducts = installedMsis?.Select(msi => new EdgeServerMsiProductModel
                    {
                        ProductName = msi.ProductName,
                        UpgradeCode = msi.UpgradeCode,
                        ProductVersion = msi.ProductVersion,
                        ProductCode = msi.ProductCode,
                        IsBundle = msi.IsBundle,
                        Publisher = msi.Publisher
                    }).ToList()
                }
            });
        }

        private string GetBundleVersion(PackageKind packageKind, bool performDeepBundleCheck, IEnumerable<MsiProduct> installedMsis)
        {
            Obrotro.CloudServices.WindowsInstaller.Bundle.BundleInstallationStatus status =
                Obrotro.CloudServices.WindowsInstaller.Bundle.BundleInstallationStatus.Unknown;

            if (performDeepBundleCheck && !Settings.RegistrySettings.DisableDeepBundleCheck && (installedMsis != null))
            {
                status = _bundleInstallationManager.GetBundleInstallationStatus(packageKind, installedMsis);
                LogContext.Log.Information($"GetBundleVersion bundle installation status = {status} for bundle type = {packageKind}.");
            }

            // An installed bundle, or one not checked, reports the version in the registry; a deep
            // check that finds the bundle's MSIs missing reports 0.0.0.1, the not-installed version.
            if (status == Obrotro.CloudServices.WindowsInstaller.Bundle.BundleInstallationStatus.Installed
                || status == Obrotro.CloudServices.WindowsInstaller.Bundle.BundleInstallationStatus.Unknown)
            {
                switch (packageKind)
                {
                    case PackageKind.Prerequisites:
                            return GetDefaultIfEmpty(Settings.PrerequisitesVersion);
                    case PackageKind.Bootstrapper:
                            return GetDefaultIfEmpty(Settings.BootstrapperVersion);
                    case PackageKind.Components:
                            return GetDefaultIfEmpty(Settings.ComponentsVersion);
                    default:
                        break;
                }
            }
            return "0.0.0.1";
        }

        private string GetDefaultIfEmpty(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                return "0.0.0.1";
            }
            return version;
        }

        /// <summary>
        /// The default response handling only checks its inputs and completes; the response content
        /// is ignored.
        /// </summary>
        public virtual Task HandleResponse(MessageResponse messageResponse, CancellationToken cancellationToken)
        {
            if (messageResponse == null)
            {
                throw new ArgumentNullException("messageResponse");
            }

            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(0);
        }

        #endregion
    }
}
