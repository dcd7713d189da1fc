/*
 * Models one updatable connector package as an abstract entity. Each subclass fills the protected
 * services, the descriptor and the upgrade flag from a static factory. A caller has to run
 * BuildDownloadEntityAsync before InstallAsync, because each subclass install reads the
 * FileDownloadEntity property that the download step sets. Before building the new package's
 * download, the download step tries to fetch the currently installed version when no local copy of
 * its installer exists in the default download location. Shared helpers map a package kind to its
 * local installer file name, to its installed version in configuration, and to the agent services
 * that matter for that kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download;
using Obrotro.CloudServices.AgentWatchDog.Core;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.LocalConfiguration;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate
{
    internal abstract class AutoUpdateEntity
    {
        protected IDownloadManager DownloadManager { get; set; }

        protected IPackageInstallationOrchestrator Orchestrator { get; set; }

        protected IRegistryConfiguration RegistryConfiguration { get; set; }

        protected IConfiguration Configuration { get; set; }

        public FileDownloadEntity FileDownloadEntity { get; protected set; }

        public PackageDescriptor Descriptor { get; protected set; }

        public bool IsUpgradeRequired { get; protected set; }

        public abstract Task<UpgradeResponse> InstallAsync(IContext context,
            ILogContext logger,
            IServiceClientFactory serviceClientFactory,
            IAgentWatchDogSettings agentWatchDogSettings,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns null when no upgrade is needed, and otherwise the entity built for Descriptor,
        /// which is also stored in FileDownloadEntity. Any exception, including one from the backup
        /// download, yields a new entity with Error status and the exception message. That entity
        /// is returned to the caller but is not stored in the property.
        /// </summary>
        public virtual async Task<FileDownloadEntity> BuildDownloadEntityAsync(ILogContext logger,
            CancellationToken cancellationToken)
        {
            try
            {
                if (!IsUpgradeRequired)
                {
                    return null;
                }

                // Check and download existing package for backup before downloading new
                await DownloadPackageIfAbsent(logger, cancellationToken).ConfigureAwait(false);

                // Only a Succeeded status is logged here; any other status goes back to the caller
                // unchanged, and InstallAsync checks it later.
                FileDownloadEntity = DownloadManager.BuildDownloadEntity(Descriptor);

                if (FileDownloadEntity.Status == FileDownloadStatus.Succeeded)
                {
                    logger.Log.Information(Descriptor.Name + " has been downloaded to " + FileDownloadEntity.LocalPath);
                }

                return FileDownloadEntity;
            }
            catch (Exception e)
            {
                logger.Log.Error(e.Message);

                // Rebuilt from the descriptor's location and local path, so the caller still gets
                // an entity whose status it can inspect.
                return new FileDownloadEntity(Descriptor.Location, Descriptor.LocalPath)
                {
                    Status = FileDownloadStatus.Error,
                    Message = e.Message
                };
            }
        }

        /// <summary>
        /// The installed version is downloaded only when the kind's installer file is missing from
        /// the default download location and configuration knows the installed version. Kinds other
        /// than Bootstrapper, Components and Prerequisites count as present and are skipped. The
        /// outcome is only logged on success, so a failed backup download does not stop the new
        /// package from being built.
        /// </summary>
        private async Task DownloadPackageIfAbsent (ILogContext logger, CancellationToken cancellationToken)
        {
            // If the package doesnt exist, download that specific version
            if (!PackageExists())
            {
                var version = GetCurrentVersion();

                if (!String.IsNullOrEmpty(version))
                {
                    // Construct new package location URI with uri location base and new version
                    var uri = new Uri(Descriptor.Location);
                    // The second-to-last path segment is taken as the version folder. For example,
                    // a location whose path is /packages/1.2.3/cwcconnector.exe has the segments
                    // "/", "packages/", "1.2.3/" and "cwcconnector.exe"; index 2 gives "1.2.3/",
                    // which is trimmed to "1.2.3".
                    var uriVersion = uri.Segments[uri.Segments.Length - 2].Trim(new[] { '/' });
                    // String.Replace swaps every occurrence of that text in the full URI, so with
                    // installed version 1.2.0 the path above becomes
                    // /packages/1.2.0/cwcconnector.exe.
                    var newLocation = uri.ToString().Replace(uriVersion, version);

                    // The older version's download reuses the new package's signature.
                    var installedPackageInformation = new PackageInformation
                    {
                        Location = newLocation,
                        ExpectedVersion = version,
                        Signature = Descriptor.Signature
                    };

                    var fileDownloadEntity = DownloadManager.BuildDownloadEntity(
                        new PackageDescriptor(installedPackageInformation), null);

                    var downloadResult = await DownloadManager.DownloadEntitiesAsync(
                        new List<FileDownloadEntity>() { fileDownloadEntity }, cancellationToken).ConfigureAwait(false);

                    if (downloadResult.Succeeded)
                    {
                        logger.Log.Information(
                            Descriptor.Name + "'s has been downloaded so that it can be backed up.");
                    }
                }
            }
        }

        /// <summary>
        /// Looks for the kind's fixed installer file name under DefaultDownloadLocation. The
        /// default branch returns true, so unknown kinds never trigger a backup download.
        /// </summary>
        protected bool PackageExists()
        {
            switch (Descriptor.Kind)
            {
                case PackageKind.Bootstrapper:
                    return File.Exists(Path.Combine(DownloadManager.DefaultDownloadLocation,
                        "cwcconnector.exe"));
                case PackageKind.Components:
                    return File.Exists(Path.Combine(DownloadManager.DefaultDownloadLocation,
                        "cwcconnectorcomponents.exe"));
                case PackageKind.Prerequisites:
                    return File.Exists(Path.Combine(DownloadManager.DefaultDownloadLocation,
                        "cwcconnectorprerequisites.exe"));
                default:
                    return true;
            }
        }

        /// <summary>
        /// Reads the kind's installed version from configuration; the null returned for other kinds
        /// makes DownloadPackageIfAbsent skip its download.
        /// </summary>
        protected string GetCurrentVersion()
        {
            switch (Descriptor.Kind)
            {
                case PackageKind.Bootstrapper:
                    return Configuration.EdgeServiceVersion;
                case PackageKind.Components:
                    return Configuration.EdgeServiceComponentsVersion;
                case PackageKind.Prerequisites:
                    return Configuration.EdgeServicePrerequisitesVersion;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Filters the agent process list from settings by service name, compared without regard to
        /// case. Returns null when settings supply no list or when anything throws, so callers get
        /// null rather than an exception.
        /// </summary>
        protected IList<AgentProcessModel> GetAgentProcesses(PackageKind packageKind,
            ILogContext logger,
            IAgentWatchDogSettings agentWatchDogSettings)
        {
            try
            {
                var bootstrapperServices = new[]
                {
                    "ObrotroWorkspaceCloudAgentLogger",
                    "ObrotroWorkspaceCloudAgentWatchDog",
                    "ObrotroWorkspaceCloudAgentSystem"
                };

                var excludedServices = new[]
                {
                    "SQLWriter"
                };

                var agentProcessModels = agentWatchDogSettings.GetAgentProcessList;

                if (agentProcessModels == null)
                {
                    return null;
                }

                IList<AgentProcessModel> processModels;

                switch (packageKind)
                {
                    // Services that will need to be stopped for bootstrapper update
                    case PackageKind.Bootstrapper:
                        // Bootstrapper keeps only the three services named above, in the order of
                        // the settings list.
                        processModels = agentProcessModels.Where(
                            p => bootstrapperServices.Any(s => s.Equals(p.ServiceName, StringComparison.OrdinalIgnoreCase))).ToList();
                        break;
                    // Services that will need to be stopped for components update.
                    // Do not stop watchdog, logger and system service.
                    // Do not stop SQL writer service.
                    case PackageKind.Components:
                        processModels = agentProcessModels.Where(
                            p => !bootstrapperServices.Any(s => s.Equals(p.ServiceName, StringComparison.OrdinalIgnoreCase))
                                && !excludedServices.Any(s => s.Equals(p.ServiceName, StringComparison.OrdinalIgnoreCase))).ToList();
                        break;
                    default:
                        // Prerequisites and any other kind get the whole list as a new list.
                        processModels = agentProcessModels.ToList();
                        break;
                }

                // Logs the count, followed by one service name per line.
                logger.Log.Information($"GetAgentProcesses PackageKind={packageKind} Result={processModels.Count} {Environment.NewLine}" + string.Join(Environment.NewLine, processModels.Select(s => s.ServiceName)));
                return processModels;
            }
            catch (Exception e)
            {
                logger.Log.Error("Encountered an unexpected exception while getting agent processes: {0}", e);

                return null;
            }
        }

        public override string ToString()
        {
            return $"{Descriptor.Name} Kind={Descriptor.Kind} IsUpgradeRequired={IsUpgradeRequired} Descriptor={Descriptor}";
        }
    }
}
