namespace Obrotro.CloudServices.WindowsInstaller.AutoUpdate
{
    /// <summary>
    /// Numeric values are explicit up to 11; keep them stable if they are stored or sent elsewhere.
    /// </summary>
    public enum UpgradeStatus
    {
        InstallFailed = 0,             /* Failed */
        UninstallFailed = 1,           /* Failed */
        DownloadFailed = 2,            /* Failed */
        NeedManualReboot = 3,          /* Need manual reboot */
        NoPrerequisites = 4,           /* no prerequisites. Allow caller to see this and take necessary actions */
        Success = 5,                   /* Success, no reboot required */
        SuccessRebootRequired = 6,     /* Success, reboot required */
        RebootScheduled = 7,           /* Success, reboot scheduled as a background job */
        InstallingSomething = 8,       /* Do not respond upgrade info */
        InProgress = 9,                /* In progress and do not allow another request */
        InvalidState = 10,             /* Machine is not in valid state */
        LhcMode = 11,                  /* Machine is in LHC mode and unable to talk to services */
        /// <summary>
        /// Implicitly 12, one past LhcMode.
        /// </summary>
        Unknown,                       /* Unknown status, the process throws exception */
        AlreadyPresent,                /* The package is already installed */
        CannotFindInstaller,           /* Failed, the installer file is missing */
        InvalidPackage,                /* Failed, the package is not valid */
        InvalidSignature,              /* Failed, the installer signature is not valid */
        NotEnoughDiskSpace,            /* Failed, not enough disk space */
        Timeout,                       /* Failed, the operation timed out */
        BlockedForPolicyReasons,       /* Failed, blocked by policy */
        AppLockerFeatureNotAvailable,  /* Failed, AppLocker is not available */
    }
}
