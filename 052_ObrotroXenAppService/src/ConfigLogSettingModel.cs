/*
 * Reads, writes, tests and clears the configuration logging settings through the ComSrv interop
 * calls. GetConfigurationLog adds at most one XAConfigurationLog, which GetConfigurationLogResults
 * returns as its single setting. Set, test and clear each read the stored LoggingConfiguration and
 * then do their work in a task that MiscConverter.PerformSecureStringTask runs with the
 * credential's password as the string pwd, which the task treats as empty when it is null. Errors
 * from the interop calls and their result codes are recorded on Handler rather than thrown.
 */
using System;
using System.Linq;

using System.Security;
using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class ConfigLogSettingModel : TraceModel<XAConfigurationLog>
    {
        public ConfigLogSettingModel(string msg)
            : base(msg)
        { }
        public GetConfigurationLogResults GetConfigurationLogResults
        {
            get
            {
                return new GetConfigurationLogResults
                {
                    Setting = Items.FirstOrDefault(),
                    ErrorItems = Handler.Errors
                }; 
            }
        }

        internal void GetConfigurationLog()
        {
            LoggingConfiguration log;
            if (Handler.CheckImaError(Interop.ImaInterop.ComSrv.QueryLoggingConfiguration(out log),
                LocalizedStrings.ErrorReadingConfigLogSetting, "QueryLoggingConfiguration", null))
            {
                Add(new XAConfigurationLog
                {
                    LoggingEnabled = log.EnableLogging,
                    ChangesWhileDisconnectedAllowed = log.AllowChangesWhenDisconnected,
                    CredentialsOnClearLogRequired = log.AskForCredentialsOnClearLog,
                    AuthenticationMode = (AuthenticationMode)log.AuthenticationMode,
                    DatabaseType = (DatabaseType)log.DatabaseType,
                    ConnectionString = log.ConnectString,
                    UserName = log.User
                });
            }
        }

        internal void SetConfigurationLog(XAConfigurationLog setting, ObrotroCredential cred)
        {
            SecureString sec = null;
            MiscConverter.SecureStringTask task = null;

            // If no field is set and no user name is given, nothing is read or written and no
            // error is recorded.
            if (setting.LoggingEnabled != null ||
                setting.ChangesWhileDisconnectedAllowed != null ||
                setting.CredentialsOnClearLogRequired != null ||
                setting.AuthenticationMode != null ||
                setting.ConnectionString != null ||
                setting.DatabaseType != null ||
                (cred != null && cred.UserName != null))
            {
                // The password is passed to the task in every case, but it is stored only when the
                // credential also has a user name.
                sec = (cred == null) ? null : cred.Password;
                if (task == null)
                    task = pwd =>
                    {
                        // The stored settings are read inside the task so that the merge starts
                        // from the current values. A failed read ends the task, and its error
                        // stays on Handler.
                        LoggingConfiguration log;
                        if (!Handler.CheckImaError(Interop.ImaInterop.ComSrv.QueryLoggingConfiguration(out log),
                            LocalizedStrings.ErrorReadingConfigLogSetting, "QueryLoggingConfiguration", null)) return;

                        if (setting.LoggingEnabled != null && setting.LoggingEnabled != null) log.EnableLogging = setting.LoggingEnabled.Value;
                        if (setting.ChangesWhileDisconnectedAllowed != null && setting.ChangesWhileDisconnectedAllowed != null) log.AllowChangesWhenDisconnected = setting.ChangesWhileDisconnectedAllowed.Value;
                        if (setting.CredentialsOnClearLogRequired != null && setting.CredentialsOnClearLogRequired != null) log.AskForCredentialsOnClearLog = setting.CredentialsOnClearLogRequired.Value;
                        if (setting.AuthenticationMode != null && setting.AuthenticationMode != null) log.AuthenticationMode = (uint)setting.AuthenticationMode.Value;
                        // A null connection string keeps the stored one, while an empty string
                        // overwrites it.
                        if (setting.ConnectionString != null) log.ConnectString = setting.ConnectionString;
                        if (setting.DatabaseType != null && setting.DatabaseType != null) log.DatabaseType = (uint)setting.DatabaseType.Value;
                        // User and password are replaced together. A credential without a user
                        // name leaves both stored values unchanged.
                        if (cred != null && cred.UserName != null)
                        {
                            log.User = cred.UserName;
                            log.Password = pwd ?? String.Empty;
                        }

                        if (log.Password == null) log.Password = String.Empty;
                        
                        // The checks run on the merged values, not only on those given. For
                        // example, setting AuthenticationMode to Native while the stored
                        // DatabaseType is Oracle passes this check and then fails the next one.
                        if (log.DatabaseType != (uint)DatabaseType.Oracle &&
                            log.DatabaseType != (uint)DatabaseType.SqlServer)
                        {
                            Handler.AddError(LocalizedStrings.InvalidDatabaseType, "CheckConfigLogParameters", IMAResult.InvalidArgument, null);
                            return;
                        }

                        if (log.AuthenticationMode == (uint)AuthenticationMode.Native &&
                            log.DatabaseType != (uint)DatabaseType.SqlServer)
                        {
                            Handler.AddError(LocalizedStrings.InvalidAuthenticationMode, "CheckConfigLogParameters", IMAResult.InvalidArgument, null);
                            return;
                        }

                        // The user may come from the credential or from the stored settings, but
                        // the merged value must be non-empty.
                        if (log.User == null || log.User.Length == 0)
                        {
                            Handler.AddError(LocalizedStrings.UserMustBeSpecified, "CheckConfigLogParameters", IMAResult.InvalidArgument, null);
                            return;
                        }

                        IMAResult result;
                        string errMsg;
                        // Two levels are checked: the interop call's own return, and then the
                        // result and message the store reports back.
                        if (Handler.CheckImaError(Interop.ImaInterop.ComSrv.StoreLoggingConfiguration(log, out result, out errMsg),
                            LocalizedStrings.ErrorWritingConfigLogSetting, "StoreLoggingConfiguration", null))
                        {
                            Handler.CheckImaError(result, errMsg, "StoreLoggingConfiguration", null);
                        }
                    };

                MiscConverter.PerformSecureStringTask(sec, task);
            }
        }

        /// <summary>
        /// Tests a connection with the stored database type, authentication mode and connect
        /// string, using the credential's user and password. Without a credential both are empty.
        /// The stored settings are not changed.
        /// </summary>
        internal void TestConfigLog(ObrotroCredential cred)
        {
            LoggingConfiguration log;
            if (Handler.CheckImaError(Interop.ImaInterop.ComSrv.QueryLoggingConfiguration(out log),
                LocalizedStrings.ErrorReadingConfigLogSetting, "QueryLoggingConfiguration", null))
            {
                SecureString sec = (cred == null) ? null : cred.Password;
                MiscConverter.SecureStringTask task = null;
                if (task == null)
                    task = pwd =>
                    {
                        // A credential whose user name is null is sent as an empty user.
                        log.User = ((cred != null) ? cred.UserName : null) ?? String.Empty;
                        log.Password = pwd ?? String.Empty;
                        IMAResult result;
                        string errMsg;
                        if (Handler.CheckImaError(Interop.ImaInterop.ComSrv.TestConnection(
                            log.DatabaseType,
                            log.AuthenticationMode,
                            log.User,
                            log.Password,
                            log.ConnectString,
                            out result,
                            out errMsg),
                        LocalizedStrings.ErrorTestingConfigLogSetting, "TestConnection", null))
                        {
                            Handler.CheckImaError(result, errMsg, "TestConfigLog", null);
                        }
                    };

                MiscConverter.PerformSecureStringTask(sec, task);
            }
        }

        /// <summary>
        /// Clears the configuration log through the stored connection settings with the given
        /// credential, and records the outcome on Handler.
        /// </summary>
        internal void ClearConfigLog(ObrotroCredential cred)
        {
            LoggingConfiguration log;
            if (Handler.CheckImaError(Interop.ImaInterop.ComSrv.QueryLoggingConfiguration(out log),
                LocalizedStrings.ErrorReadingConfigLogSetting, "QueryLoggingConfiguration", null))
            {
                SecureString sec = (cred == null) ? null : cred.Password;
                MiscConverter.SecureStringTask task = null;
                if (task == null)
                    task = pwd =>
                    {
                        // Without a credential the user is empty. With one, the user name is
                        // passed as it stands.
                        log.User = (cred != null) ? cred.UserName : String.Empty;
                        log.Password = pwd ?? String.Empty;
                        IMAResult result;
                        string errMsg;
                        if (Handler.CheckImaError(Interop.ImaInterop.ComSrv.ClearLog(
                            log.DatabaseType,
                            log.AuthenticationMode,
                            log.User,
                            log.Password,
                            log.ConnectString,
                            out result,
                            out errMsg),
                        LocalizedStrings.ErrorClearingConfigLog, "ClearLog", null))
                        {
                            Handler.CheckImaError(result, errMsg, "ClearLog", null);
                        }
                    };

                MiscConverter.PerformSecureStringTask(sec, task);
            }
        }
    }
}
