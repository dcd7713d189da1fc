/*
 * Decides which log4net outputs Log4NetLogger sets up and where the log file goes. Local file
 * logging follows the role environment unless a value has been set. The directory and file name
 * fall back to built-in defaults. Trace logging depends only on the role environment.
 * Log4NetLogger reads these values once, when its instance is first built.
 */
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Controls logging for ServiceRuntime libraries.
    /// </summary>
    public static class LoggingConfiguration
    {
        // overrideable behavior
        private static bool? _overrideLocalLoggingEnabled = null;
        /// <summary>
        /// A null override means the default is used, whether it is the initial state or the result
        /// of setting null.
        /// </summary>
        private static string _overrideLocalLoggingDirectory = null;
        private static string _overrideLocalLoggingFileName = null;

        /// <summary>
        /// By default, local logging is enabled only if a role can be read. Unit tests may want to turn on/off local logging explictly
        /// since they may be able to read a role while performing a test.
        /// </summary>
        public static bool IsLocalLoggingEnabled
        {
            get
            {
                // Without an override, a role environment outside the emulator turns local logging
                // on, and the emulator turns it off.
                if (_overrideLocalLoggingEnabled != null)
                {
                    return _overrideLocalLoggingEnabled.Value;
                }
                else
                {
                    return Role.Instance.EnvironmentExists && !RoleEnvironment.IsEmulated;
                }
            }
            set
            {
                _overrideLocalLoggingEnabled = value;
            }
        }

        public static string LocalLoggingDirectory
        {
            get
            {
                // When local logging is off this returns null, even if a directory override was
                // set.
                if (!IsLocalLoggingEnabled)
                {
                    return null;
                }
                else
                {
                    if (_overrideLocalLoggingDirectory != null)
                    {
                        return _overrideLocalLoggingDirectory;
                    }
                    else
                    {
                        return DefaultLocalLoggingDirectory;
                    }
                }
            }
            set
            {
                _overrideLocalLoggingDirectory = value;
            }
        }

        public static string LocalLoggingFileName
        {
            get
            {
                if (!IsLocalLoggingEnabled)
                {
                    return null;
                }

                if (_overrideLocalLoggingFileName != null)
                {
                    return _overrideLocalLoggingFileName;
                }

                return DefaultLocalLoggingFileName;
            }
            set
            {
                _overrideLocalLoggingFileName = value;
            }
        }

        public static string LocalLoggingMaximumFileSize
        {
            get { return AzureLocalLoggingMaximumFileSize; }
        }

        public static int LocalLoggingMaxSizeRollBackup
        {
            get { return AzureLocalLoggingMaxSizeRollBackups; }
        }

        public static bool IsTraceLoggingEnabled {
            // Given a role environment, trace logging is on in the emulator or when
            // RoleEnvironment is unavailable. So under the emulator, trace logging is on and local
            // file logging is off by default.
            get { return (Role.Instance.EnvironmentExists && (!RoleEnvironment.IsAvailable || RoleEnvironment.IsEmulated)); }
        }
        
        private const string DefaultLocalLoggingDirectory = @"C:\Galnozo\Logs\ServiceRuntime";
        private const string DefaultLocalLoggingFileName = @"ServiceRuntime.log";
        private const string AzureLocalLoggingMaximumFileSize = "5MB";
        /// <summary>
        /// With 5MB files and 20 backups, the active file plus its backups take about 105 MB at
        /// most.
        /// </summary>
        private const int AzureLocalLoggingMaxSizeRollBackups = 20;
    }
}
