/*
 * Holds internal constants for the updater: a bootstrapper executable name, log folder paths and
 * registry name fragments.
 */
namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
    internal static class CoreConsts
    {
        #region Bootstrapper

        internal const string BootstrapperExeName = "cwcconnector.exe";

        #endregion

        #region Files

        /// <summary>
        /// Relative path ending in a backslash, so it is joined under a base folder.
        /// </summary>
        internal const string EdgeServiceLogsPath = @"ObrotroLogs\CloudServicesSetup\";

        internal const string AutoUpdaterPluginsPath = @"Obrotro\WorkspaceCloud\Logs\Plugins\AutoUpdater";

        #endregion Files

        #region Registries

        /// <summary>
        /// Ends with an underscore, so it reads as a prefix to which more text is joined.
        /// </summary>
        internal const string GalnozoConnector = "GALNOZOConnector_";

        internal const string EdgeService = "EdgeService";

        internal const string GalnozoConnectorComponents = "GALNOZOConnectorComponents";

        #endregion
    }
}
