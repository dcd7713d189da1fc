namespace Obrotro.CloudServices.AgentFoundation.Common.Install
{
    /// <summary>
    /// Windows Installer exit codes, compared against the int values returned by install
    /// operations.
    /// </summary>
    public static class MsiErrorCodes
    {
        public const string ConfigurationFailedDescription = "ConfigurationFailedDescription";

        /// <summary>
        /// Successful completion of the action initialization. 
        /// </summary>
        public const int Success = 0;

        /// <summary>
        /// Counts as success, but a reboot is needed to finish.
        /// </summary>
        public const int SuccessRebootRequired = 3010;

        /// <summary>
        /// Either a user exited a user interface action, or a specific user action was directed to abort, which resulted in rolling back the installation. 
        /// </summary>
        public const int ConfigurationFailed = 1729;

        /// <summary>
        /// Something unexpected went wrong.
        /// </summary>
        public const int InstallFailure = 1603;

        /// <summary>
        /// Product version code.
        /// </summary>
        public const int ProductVersion = 1638;

        /// <summary>
        /// Data error in directory.  Indicates MSI is earlier version.
        /// </summary>
        public const int InvalidData = 13;
    }
}
