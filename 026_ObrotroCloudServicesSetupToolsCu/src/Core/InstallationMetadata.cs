/*
 * Describes the installed connector bundles by version and builds that description from the
 * registry. InstallationMetadataFactory asks CwsConfiguration.GetBundleProperty for the
 * BundleVersion of the base bundle and the components bundle, each found by its upgrade code.
 */
using System;
using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Core
{
    /// <summary>
    /// Provides metadata about the current installation
    /// </summary>
    public sealed class InstallationMetadata
    {
        /// <summary>
        /// Gets or sets the base version.
        /// </summary>
        /// <value>
        /// The base version.
        /// </value>
        public string BaseVersion { get; set; }

        /// <summary>
        /// Gets or sets the components version.
        /// </summary>
        public string ComponentsVersion { get; set; }
    }

    internal sealed class InstallationMetadataFactory : IInstallationMetadataFactory
    {
        private readonly ILog _log;

        public InstallationMetadataFactory(ILog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>
        /// Each lookup has its own try block, so one failing does not hide the other.
        /// GetBundleProperty returns an empty string when nothing matches, so a version is null
        /// here only when its call throws or the matched value is absent.
        /// </summary>
        public InstallationMetadata GetCurrentInstallationMetadata()
        {
            string baseVersion = null;

            // Base version can be null
            try
                {
                    baseVersion = CwsConfiguration.GetBundleProperty(_log, CwsConfiguration.EdgeServiceUpgradeCode, "BundleVersion");
                }
            catch (Exception ex)
            {
                _log.Write(Common.LogEntryType.Warning, "Unable to determine the connector base version. : {0}", ex);
            }

            string componentsVersion = null;
            try
                {
                    componentsVersion = CwsConfiguration.GetBundleProperty(_log, CwsConfiguration.EdgeServiceComponentsUpgradeCode, "BundleVersion");
                }
            catch (Exception ex)
            {
                _log.Write(Common.LogEntryType.Warning, "Unable to determine the connector components version. : {0}", ex);
            }
            return new InstallationMetadata {BaseVersion = baseVersion, ComponentsVersion = componentsVersion};
        }
    }
}
