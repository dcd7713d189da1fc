/*
 * Reads and writes farm-wide settings through the ImaInterop wrappers and returns the outcome in a
 * GetFarmConfigurationResults container. GetFarmConfiguration builds one XAFarmConfiguration by
 * running one Load step per setting group, then adds it to the model. SetFarmConfiguration runs
 * the matching Save steps. Most Save steps do nothing when all of their input properties are null;
 * otherwise they read the current values, overlay only the supplied ones and write the whole group
 * back. Every step checks its calls with Handler.CheckImaError, and Handler.Errors becomes the
 * error list of the results. ClearConfigLog, TestConfigLog and TestLicenseServer are separate
 * operations on the logging database and license server settings.
 */
namespace Obrotro.XenApp.Service
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security;
    using Obrotro.IMA;
    using Obrotro.IMA.Interop;
    using Obrotro.XenApp.Commands;

    /// <summary>
    /// Provides the core functionality for the farm configuration service.
    /// </summary>
    /// <remarks>
    /// In the design of the code it was decided that the validation of input
    /// parameters and the transformation into to wanted IMA objects should be
    /// done in the cmdlet (i.e. front-end) and not in this model.
    /// </remarks>
    internal class FarmConfigurationModel : TraceModel<XAFarmConfiguration>
    {
        #region Constructors

        #region FarmConfigurationModel
        /// <summary>
        /// Initializes a new instance of the FarmConfigurationModel class.
        /// </summary>
        /// <param name="msg">The session request for tracing.</param>
        public FarmConfigurationModel(string msg) : base(msg)
        {
        }

        #endregion
        #endregion

        #region Instance Properties

        #region GetFarmConfigurationResults
        /// <summary>
        /// Gets an output object (container).
        /// </summary>
        /// <value>
        /// An instance of the GetFarmConfigurationResults class containing the results
        /// (i.e. farm configuraton) and possible error items.
        /// </value>
        public GetFarmConfigurationResults GetFarmConfigurationResults
        {
            // A new container is built on every read, so it shows Items and Handler.Errors as they
            // are at the moment of the call. Farm is null when Items holds nothing, for example
            // when GetFarmConfiguration returned early because the farm name could not be read.
            get
            {
                return new GetFarmConfigurationResults()
                {
                    Farm = Items.FirstOrDefault(),
                    ErrorItems = Handler.Errors
                };
            }
        }

        #endregion
        #endregion

        #region Instance Methods

        #region GetFarmConfiguration
        /// <summary>
        /// Queries IMA for the requested server information and stores an
        /// XAFarmConfiguration instance in the model.
        /// </summary>
        internal void GetFarmConfiguration()
        {
            // One XAFarmConfiguration collects every group. Each Load step fills only the
            // properties whose read succeeded, so a failed read leaves that group unset instead of
            // stopping the whole query.
            XAFarmConfiguration result = new XAFarmConfiguration();

            // Farm name has a special status.
            string farmName;
            // The farm name is the one read that is fatal: if it fails, nothing is loaded and no
            // object is added. Every Load call below reports its own failure and lets the rest
            // continue. The trailing null is the target argument, which among the CheckImaError
            // calls here only SaveConnectionAccessControls fills in.
            if (!Handler.CheckImaError(ImaInterop.ImaSystem.GetFarmName(out farmName), LocalizedStrings.ErrorReadingFarmName, "GetFarmName", null))
            {
                return;
            }

            result.FarmName = farmName;

            // Read all properties.
            LoadConnectionAccessControls(result);
            LoadConnectionLimits(result);
            LoadHmrSettings(result);
            LoadConfigLogSettings(result);
            LoadMemorySettings(result);
            LoadCpuSettings(result);
            LoadGeneralSettings(result);
            LoadShadowPolicy(result);
            LoadSessionReliability(result);
            LoadStreaming(result);
            LoadVipSettings(result);
            LoadAutoClientReconnect(result);
            LoadDisplay(result);
            LoadIcaKeepAlive(result);
            LoadLicenseServer(result);
            LoadContentRedirection(result);
            LoadRemoteConsole(result);
            LoadSnmp(result);
            LoadBrowserAcceleration(result);
            LoadFlashAcceleration(result);
            LoadMultimediaAcceleration(result);
            LoadOfflineAccess(result);
            // LoadRebootSchedule and LoadCpuSettings handle an IMAException carrying
            // ImaResultInvalidMessage themselves. Any other IMAException raised during a Load step
            // propagates out of this method before Add is reached.
            LoadRebootSchedule(result);

            // Add to output stream.
            Add(result);
        }
        #endregion
        #region SetFarmConfiguration
        /// <summary>
        /// Modifies the farm using the specified input.
        /// </summary>
        internal void SetFarmConfiguration(XAFarmConfiguration farm, ObrotroCredential memCred, string logUser, SecureString logPwd, string[] loopbackServers)
        {
            // The Save steps are independent. A step with nothing to write does nothing, and a
            // step whose read or write fails reports through Handler and returns, so the following
            // steps still run. Order matters in one way: an IMAException that escapes a step stops
            // every later step and leaves the farm partly updated. Only the
            // ImaResultInvalidMessage cases caught here and in SaveRebootSchedule are handled.
            SaveConnectionAccessControls(farm);
            SaveConnectionLimits(farm);
            SaveHmrSettings(farm);
            // memCred is used only by SaveMemorySettings. Passing it alone, with
            // MemoryOptimizationLocalSystemAccountUsed null, switches the memory optimization user
            // context away from the local system account.
            SaveMemorySettings(farm, memCred);
            // logUser and logPwd replace the stored logging credentials only when logUser is not
            // null; a password given without a user is ignored.
            SaveConfigLogSettings(farm, logUser, logPwd);
            try
            {
                SaveCpuSettings(farm);
            }
            catch (IMAException e)
            {
                // ImaResultInvalidMessage from the level-based call is taken to mean the server
                // lacks that setting. Any other IMAException is rethrown, which stops the
                // remaining saves.
                if (e.Result != ImaUtil.ImaResultInvalidMessage)
                {
                    throw;
                }
                // The server does not support the farm CPU management level; fall back
                // to the legacy on/off setting.
                SaveCpuSettingsLegacy(farm);
            }
            SaveGeneralSettings(farm);
            SaveShadowPolicy(farm);
            SaveSessionReliability(farm);
            SaveStreaming(farm);
            // loopbackServers is passed apart from farm because it holds server names that must be
            // resolved to UIDs before they can be written.
            SaveVipSettings(farm, loopbackServers);
            SaveAutoClientReconnect(farm);
            SaveDisplay(farm);
            SaveIcaKeepAlive(farm);
            SaveLicenseServer(farm);
            SaveContentRedirection(farm);
            SaveRemoteConsole(farm);
            SaveSnmp(farm);
            SaveBrowserAcceleration(farm);
            SaveFlashAcceleration(farm);
            SaveMultimediaAcceleration(farm);
            SaveOfflineAccess(farm);
            SaveRebootSchedule(farm);
        }
        #endregion
        #region ClearConfigLog
        /// <summary>
        /// Clears the configuration log.
        /// </summary>
        /// <param name="user">The user name.</param>
        /// <param name="pwd">The user password.</param>
        /// <remarks>The user parameter is ignored when using windows authentication.</remarks>
        internal void ClearConfigLog(string user, SecureString pwd)
        {
            // ClearLog needs the full database connection details, so the stored logging
            // configuration is read first. Only its credentials are then replaced with the
            // caller's. When that read fails, nothing is cleared.
            LoggingConfiguration config;
            IMAResult outputResult = default(IMAResult);
            string outputString = null;
            if (Handler.CheckImaError(ImaInterop.ComSrv.QueryLoggingConfiguration(out config), LocalizedStrings.ErrorReadingFarmConfiguration, "QueryLoggingConfiguration", null))
            {
                // A null user becomes an empty string so the interop call always receives a
                // string. The SecureString is converted with MiscConverter.ToString only for this
                // call.
                config.User = user ?? String.Empty;
                config.Password = MiscConverter.ToString(pwd);

                // Two results are checked. The returned IMAResult says whether the call itself
                // went through. Only then is outputResult checked, with outputString as its
                // message, to see whether clearing the log succeeded.
                if (Handler.CheckImaError(ImaInterop.ComSrv.ClearLog(config.DatabaseType, config.AuthenticationMode, config.User, config.Password, config.ConnectString, out outputResult, out outputString), LocalizedStrings.ErrorReadingFarmConfiguration, "ClearLog", null))
                {
                    Handler.CheckImaError(outputResult, outputString, "ClearLog", null);
                }
            }
        }
        #endregion
        #region TestConfigLog
        /// <summary>
        /// Checks the availability of the specified configuration log database.
        /// </summary>
        /// <param name="input">The database test input.</param>
        /// <remarks>
        /// The user name and password parameter are ignored when using windows authentication.
        /// </remarks>
        internal void TestConfigLog(ConfigurationLogParams input)
        {
            // All connection details come from input rather than from the stored configuration, so
            // a database can be tested before it is saved. AuthenticationMode and DatabaseType
            // must carry values, because .Value on an empty nullable throws
            // InvalidOperationException; this model leaves such checks to the caller.
            IMAResult outputResult = default(IMAResult);
            string outputString = null;
            string user = input.UserName;
            string password = MiscConverter.ToString(input.UserPassword);
            uint authenticationMode = (uint)input.AuthenticationMode.Value;
            uint databaseType = (uint)input.DatabaseType.Value;
            string connectionString = input.ConnectionString;

            // As in ClearConfigLog, the outer result covers the call and outputResult covers the
            // connection attempt. outputResult is examined only when the call itself succeeded.
            IMAResult result = ImaInterop.ComSrv.TestConnection(databaseType, authenticationMode, user, password, connectionString, out outputResult, out outputString);
            if (Handler.CheckImaError(result, LocalizedStrings.ErrorReadingFarmConfiguration, "TestConnection", null))
            {
                Handler.CheckImaError(outputResult, outputString, "TestConnection", null);
            }
        }
        #endregion
        #region TestLicenseServer
        /// <summary>
        /// Validates a license server name and port and sorts any failure into one of three errors
        /// on Handler: invalid server, incompatible server, or any other error result, which is
        /// reported as unreachable. A successful check adds nothing, so the caller sees no new
        /// error. PortNumber must have a value, because .Value is read unconditionally.
        /// </summary>
        internal void TestLicenseServer(LicenseServerParams input)
        {
            IMAResult imaResult = ImaInterop.ComSrv.ValidateLSSettings(input.ServerName, (uint)input.PortNumber.Value);

            // The two specific results are tested first; any other result with IsError set falls
            // into the generic branch.
            if (imaResult == ImaUtil.ImaResultInvalidLicenseServer)
            {
                // License server not valid.
                Handler.AddError(LocalizedStrings.ErrorInvalidLicenseServer, "ValidateLSSettings", imaResult, input.ServerName);
            }
            else if (imaResult == ImaUtil.ImaResultIncompatibleLicenseServer)
            {
                // License server incompatible.
                Handler.AddError(LocalizedStrings.ErrorIncompatibleLicenseServer, "ValidateLSSettings", imaResult, input.ServerName);
            }
            else if (imaResult.IsError)
            {
                // Unknown error.
                Handler.AddError(LocalizedStrings.ErrorReachingLicenseServer, "ValidateLSSettings", imaResult, input.ServerName);
            }
        }
        #endregion

        #region SaveRebootSchedule
        /// <summary>
        /// Read-modify-write of the farm restart notification schedule. The current six values are
        /// fetched, only the properties supplied in farm replace them, and all six are written back
        /// together. A server that rejects the request with ImaResultInvalidMessage yields a
        /// FeatureNotSupported error instead of an exception; any other IMAException is rethrown.
        /// </summary>
        private void SaveRebootSchedule(XAFarmConfiguration farm)
        {
            // Returning when every property is null avoids a needless read and write; a single
            // non-null property is enough to run the whole sequence.
            if (farm.RestartSendMessage == null && farm.RestartMessageWait == null &&
                farm.RestartMessageInterval == null && farm.RestartCustomMessageEnabled == null &&
                farm.RestartCustomMessage == null && farm.RestartDisabledLogOnsInterval == null)
            {
                // Nothing to do.
                return;
            }

            try
            {
                // Get the current values.
                bool sendMessage;
                uint waitTime;
                uint onPeriod;
                bool customMessageEnabled;
                string customMessage;
                uint disabledPeriod;

                // The current values are needed because the setter takes all six at once; without
                // them, properties that were not supplied would be overwritten. A failed read
                // returns without writing.
                if (!Handler.CheckImaError(ImaInterop.ComSrv.GetGlobalRebootScheduleDetail(out sendMessage, out waitTime, out onPeriod, out customMessageEnabled, out customMessage, out disabledPeriod), LocalizedStrings.ErrorReadingFarmConfiguration, "GetGlobalRebootScheduleDetail", null))
                {
                    return;
                }

                if (farm.RestartSendMessage.HasValue)
                {
                    sendMessage = farm.RestartSendMessage.Value;
                }
                if (farm.RestartMessageWait.HasValue)
                {
                    waitTime = (uint)farm.RestartMessageWait.Value;
                }
                if (farm.RestartMessageInterval.HasValue)
                {
                    onPeriod = (uint)farm.RestartMessageInterval.Value;
                }
                if (farm.RestartCustomMessageEnabled.HasValue)
                {
                    customMessageEnabled = farm.RestartCustomMessageEnabled.Value;
                }
                // RestartCustomMessage is a string, so it is tested against null rather than
                // HasValue; an empty string still replaces the stored message.
                if (farm.RestartCustomMessage != null)
                {
                    customMessage = farm.RestartCustomMessage;
                }
                if (farm.RestartDisabledLogOnsInterval.HasValue)
                {
                    disabledPeriod = (uint)farm.RestartDisabledLogOnsInterval.Value;
                }

                // Only write if IMA doesn't throw an not supported exception.
                Handler.CheckImaError(ImaInterop.ComSrv.SetGlobalRebootScheduleDetail(sendMessage, waitTime, onPeriod, customMessageEnabled, customMessage, disabledPeriod), LocalizedStrings.ErrorReadingFarmConfiguration, "SetGlobalRebootScheduleDetail", null);
            }
            catch (IMAException e)
            {
                if (e.Result != ImaUtil.ImaResultInvalidMessage)
                {
                    throw;
                }

                // Recording the error here instead of rethrowing lets the remaining Save steps in
                // SetFarmConfiguration continue on servers that lack this feature.
                Handler.AddError(LocalizedStrings.FeatureNotSupported, "SetGlobalRebootScheduleDetail", ImaUtil.ImaResultInvalidMessage, null);
            }
        }
        #endregion
        #region SaveHmrSettings
        /// <summary>
        /// Writes the HMR enabled flag and maximum server percentage together. Whichever of the two
        /// is not supplied keeps the value just read, because SetFarmHcaSettings takes both values
        /// at once.
        /// </summary>
        private void SaveHmrSettings(XAFarmConfiguration farm)
        {
            if (farm.HmrEnabled == null && farm.HmrMaximumServerPercent == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            bool enabled;
            uint serverPercent;
            IList<uint> policyList;
            if (!Handler.CheckImaError(ImaInterop.ComSrv.GetFarmHcaSettings(false, out enabled, out serverPercent, out policyList), LocalizedStrings.ErrorReadingFarmConfiguration, "GetFarmHcaSettings", null))
            {
                return;
            }

            if (farm.HmrEnabled != null)
            {
                enabled = farm.HmrEnabled.Value;
            }
            if (farm.HmrMaximumServerPercent != null)
            {
                serverPercent = (uint)farm.HmrMaximumServerPercent.Value;
            }

            // Write the values.
            Handler.CheckImaError(ImaInterop.ComSrv.SetFarmHcaSettings(enabled, serverPercent), LocalizedStrings.ErrorWritingFarmConfiguration, "SetFarmHcaSettings", null);
        }
        #endregion
        #region SaveOfflineAccess
        /// <summary>
        /// Offline accounts and the offline license period are written independently and without a
        /// prior read, so either can change while the other stays as it is.
        /// </summary>
        private void SaveOfflineAccess(XAFarmConfiguration farm)
        {
            if (farm.OfflineAccounts != null)
            {
                // ToAccountDNArray converts the account objects into strings for SetOfflineUsers.
                // When it returns null the stored offline user list is not written. A supplied
                // empty collection is still passed on.
                string[] accounts = AccountConverter.ToAccountDNArray(farm.OfflineAccounts, Handler);

                // User validity already verified by the Handler object.
                if (accounts != null)
                {
                    Handler.CheckImaError(ImaInterop.RadeApp.SetOfflineUsers(accounts), LocalizedStrings.ErrorWritingFarmConfiguration, "SetOfflineUsers", null);
                }
            }

            // Write the values.
            if (farm.OfflineLicensePeriod != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetRadeOfflineLicensePeriod((uint)farm.OfflineLicensePeriod.Value), LocalizedStrings.ErrorWritingFarmConfiguration, "SetRadeOfflineLicensePeriod", null);
            }
        }
        #endregion
        #region SaveMultimediaAcceleration
        /// <summary>
        /// Overlays any supplied multimedia acceleration values on the current ones from
        /// GetRaveFarmInfo: enabled flag, default-buffer flag and custom buffer size. All three are
        /// then written back in one call. A failed read returns without writing.
        /// </summary>
        private void SaveMultimediaAcceleration(XAFarmConfiguration farm)
        {
            if (farm.MultimediaAccelerationEnabled == null && farm.MultimediaAccelerationCustomBuffer == null && farm.MultimediaAccelerationDefaultBuffer == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            bool enabled;
            bool defaultBuffer;
            uint customBuffer;

            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetRaveFarmInfo(out enabled, out defaultBuffer, out customBuffer), LocalizedStrings.ErrorReadingFarmConfiguration, "GetRAVEFarmInfo", null))
            {
                return;
            }

            // Fix the parameters we want to modify.
            if (farm.MultimediaAccelerationEnabled != null)
            {
                enabled = farm.MultimediaAccelerationEnabled.Value;
            }
            if (farm.MultimediaAccelerationCustomBuffer != null)
            {
                customBuffer = (uint)farm.MultimediaAccelerationCustomBuffer.Value;
            }
            if (farm.MultimediaAccelerationDefaultBuffer != null)
            {
                defaultBuffer = farm.MultimediaAccelerationDefaultBuffer.Value;
            }

            // Write the values.
            Handler.CheckImaError(ImaInterop.MFSrv.SetRaveFarmInfo(enabled, defaultBuffer, customBuffer), LocalizedStrings.ErrorWritingFarmConfiguration, "SetRAVEFarmInfo", null);
        }
        #endregion
        #region SaveFlashAcceleration
        /// <summary>
        /// Read-modify-write of the speed flash settings. String.Empty is passed as the first
        /// argument, as in the other speed, keep-alive, reconnect and console calls.
        /// FlashAccelerationEnabled maps to the fourth value, ieBackInTime, not to enabled; enabled
        /// is passed back as read.
        /// </summary>
        private void SaveFlashAcceleration(XAFarmConfiguration farm)
        {
            if (farm.FlashAccelerationEnabled == null && farm.FlashAccelerationOption == null && farm.BrowserAccelerationCompressionLevel == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            bool enabled;
            byte flashOption;
            byte flashQuality;
            bool ieBackInTime;

            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetSpeedFlashInfo(String.Empty, out enabled, out flashOption, out flashQuality, out ieBackInTime), LocalizedStrings.ErrorReadingFarmConfiguration, "GetSpeedFlashInfo", null))
            {
                return;
            }

            // Fix the parameters we want to modify.
            if (farm.FlashAccelerationEnabled != null)
            {
                ieBackInTime = farm.FlashAccelerationEnabled.Value;
            }
            if (farm.FlashAccelerationOption != null)
            {
                flashOption = (byte)farm.FlashAccelerationOption.Value;
            }
            if (farm.BrowserAccelerationCompressionLevel != null)
            {
                flashQuality = (byte)farm.BrowserAccelerationCompressionLevel.Value;
            }

            // Write the values.
            Handler.CheckImaError(ImaInterop.MFSrv.SetSpeedFlashInfo(String.Empty, enabled, flashOption, flashQuality, ieBackInTime), LocalizedStrings.ErrorWritingFarmConfiguration, "SetSpeedFlashInfo", null);
        }
        #endregion
        #region SaveBrowserAcceleration
        /// <summary>
        /// unknown1 and unknown2 are read only so they can be passed back unchanged, because
        /// SetSpeedBrowseInfo takes all six values at once. The other four are replaced when
        /// supplied.
        /// </summary>
        private void SaveBrowserAcceleration(XAFarmConfiguration farm)
        {
            if (farm.BrowserAccelerationEnabled == null && farm.BrowserAccelerationCompressionEnabled == null && farm.BrowserAccelerationCompressionLevel == null && farm.BrowserAccelerationVariableImageCompression == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            bool unknown1;
            bool enabled;
            bool compressionEnabled;
            byte compressionLevel;
            bool varCompression;
            bool unknown2;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetSpeedBrowseInfo(String.Empty, out unknown1, out enabled, out compressionEnabled, out compressionLevel, out varCompression, out unknown2), LocalizedStrings.ErrorReadingFarmConfiguration, "GetSpeedBrowseInfo", null))
            {
                return;
            }

            // Fix the parameters we want to modify.
            if (farm.BrowserAccelerationEnabled != null)
            {
                enabled = farm.BrowserAccelerationEnabled.Value;
            }
            if (farm.BrowserAccelerationCompressionEnabled != null)
            {
                compressionEnabled = farm.BrowserAccelerationCompressionEnabled.Value;
            }
            if (farm.BrowserAccelerationCompressionLevel != null)
            {
                // The farm-side CompressionLevel is one higher than the stored byte. For example,
                // an enum value of 3 is written as 2, and LoadBrowserAcceleration adds 1 back so
                // the value round-trips.
                compressionLevel = (byte)((int)farm.BrowserAccelerationCompressionLevel.Value - 1);
            }
            if (farm.BrowserAccelerationVariableImageCompression != null)
            {
                varCompression = farm.BrowserAccelerationVariableImageCompression.Value;
            }

            // Write the values.
            Handler.CheckImaError(ImaInterop.MFSrv.SetSpeedBrowseInfo(String.Empty, unknown1, enabled, compressionEnabled, compressionLevel, varCompression, unknown2), LocalizedStrings.ErrorWritingFarmConfiguration, "SetSpeedBrowseInfo", null);
        }
        #endregion
        #region SaveSnmp
        /// <summary>
        /// SNMP settings share one read-modify-write. The enabled flag and the per-server limit are
        /// replaced directly, but the four trap switches are separate bits of trapTypes, so
        /// changing one leaves the other bits as they were read.
        /// </summary>
        private void SaveSnmp(XAFarmConfiguration farm)
        {
            if (farm.SnmpEnabled == null && farm.SnmpLimitPerServer == null && farm.SnmpLogOnEnabled == null && farm.SnmpLogOffEnabled == null &&
                farm.SnmpDisconnectEnabled == null && farm.SnmpLimitEnabled == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            bool unknown;
            bool enabled;
            int limitPerServer;
            uint trapTypes;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetSnmpInformation(true, out unknown, out enabled, out limitPerServer, out trapTypes), LocalizedStrings.ErrorReadingFarmConfiguration, "GetSNMPInformation", null))
            {
                return;
            }

            // Fix the parameters we want to modify.
            if (farm.SnmpEnabled != null)
            {
                enabled = farm.SnmpEnabled.Value;
            }
            if (farm.SnmpLimitPerServer != null)
            {
                limitPerServer = farm.SnmpLimitPerServer.Value;
            }
            if (farm.SnmpLogOnEnabled != null)
            {
                // Bits 0x1, 0x2, 0x4 and 0x8 hold the logon, logoff, disconnect and limit traps,
                // the same masks LoadSnmp tests. MiscConverter.SetFlag receives the current mask,
                // the requested value and one bit.
                trapTypes = MiscConverter.SetFlag(trapTypes, farm.SnmpLogOnEnabled.Value, 0x1);
            }
            if (farm.SnmpLogOffEnabled != null)
            {
                trapTypes = MiscConverter.SetFlag(trapTypes, farm.SnmpLogOffEnabled.Value, 0x2);
            }
            if (farm.SnmpDisconnectEnabled != null)
            {
                trapTypes = MiscConverter.SetFlag(trapTypes, farm.SnmpDisconnectEnabled.Value, 0x4);
            }
            if (farm.SnmpLimitEnabled != null)
            {
                trapTypes = MiscConverter.SetFlag(trapTypes, farm.SnmpLimitEnabled.Value, 0x8);
            }
            // Write the values.
            Handler.CheckImaError(ImaInterop.MFSrv.SetSnmpInformation(true, unknown, enabled, limitPerServer, trapTypes), LocalizedStrings.ErrorWritingFarmConfiguration, "SetSNMPInformation", null);
        }
        #endregion
        #region SaveRemoteConsole
        /// <summary>
        /// Only the enabled flag changes, and password is passed back as read. A null
        /// RemoteConsoleEnabled means no interop call at all; a supplied value leaves the password
        /// setting as it was.
        /// </summary>
        private void SaveRemoteConsole(XAFarmConfiguration farm)
        {
            if (farm.RemoteConsoleEnabled == null)
            {
                return;
            }

            bool password, nonadmin, enabled;

            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetConnectToConsoleSetting(String.Empty, out password, out nonadmin, out enabled), LocalizedStrings.ErrorReadingFarmConfiguration, "GetConnectToConsoleSetting", null))
            {
                return;
            }

            enabled = farm.RemoteConsoleEnabled.Value;

            Handler.CheckImaError(ImaInterop.MFSrv.SetConnectToConsoleSetting(String.Empty, password, enabled), LocalizedStrings.ErrorWritingFarmConfiguration, "SetConnectToConsoleSetting", null);
        }
        #endregion
        #region SaveContentRedirection
        /// <summary>
        /// Content redirection is held in the second value of the FTA pair, the variable named
        /// unknown. The first value, enabled, is passed back unchanged, and LoadContentRedirection
        /// reads the same position.
        /// </summary>
        private void SaveContentRedirection(XAFarmConfiguration farm)
        {
            bool enabled, unknown;

            if (farm.ContentRedirectionEnabled == null)
            {
                return;
            }

            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetFtaEnabled(true, out enabled, out unknown), LocalizedStrings.ErrorReadingFarmConfiguration, "GetFTAEnabled", null))
            {
                return;
            }

            unknown = farm.ContentRedirectionEnabled.Value;

            Handler.CheckImaError(ImaInterop.MFSrv.SetFtaEnabled(true, enabled, unknown), LocalizedStrings.ErrorWritingFarmConfiguration, "SetFTAEnabled", null);
        }
        #endregion
        #region SaveLicenseServer
        /// <summary>
        /// The license server name and port are merged with the current settings before writing.
        /// SetLSSettings takes the preserved unknown flag as its last argument, whereas
        /// GetLSSettings returns it before the name and port.
        /// </summary>
        private void SaveLicenseServer(XAFarmConfiguration farm)
        {
            bool unknown;
            string licenseServer;
            uint licensePort;
            if (farm.LicenseServerName == null && farm.LicenseServerPortNumber == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetLSSettings(true, false, out unknown, out licenseServer, out licensePort), LocalizedStrings.ErrorReadingFarmConfiguration, "GetLSSettings", null))
            {
                return;
            }

            // Fix the parameters we want to modify.
            if (farm.LicenseServerName != null)
            {
                licenseServer = farm.LicenseServerName;
            }
            if (farm.LicenseServerPortNumber != null)
            {
                licensePort = (uint)farm.LicenseServerPortNumber.Value;
            }

            // Write the values.
            Handler.CheckImaError(ImaInterop.MFSrv.SetLSSettings(true, licenseServer, licensePort, unknown), LocalizedStrings.ErrorWritingFarmConfiguration, "SetLSSettings", null);
        }
        #endregion
        #region SaveIcaKeepAlive
        /// <summary>
        /// Keep-alive enablement lives in the second value, unknown, and that is what
        /// KeepAliveEnabled replaces. The first value, enabled, is kept as read, and the timeout is
        /// cast to uint and written with them.
        /// </summary>
        private void SaveIcaKeepAlive(XAFarmConfiguration farm)
        {
            if (farm.KeepAliveEnabled == null && farm.KeepAliveTimeout == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            bool enabled;
            bool unknown;
            uint timeout;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetIcaKeepAliveInfo(String.Empty, out enabled, out unknown, out timeout), LocalizedStrings.ErrorReadingFarmConfiguration, "GetICAKeepAliveInfo", null))
            {
                return;
            }

            // Fix the parameters we want to modify.
            if (farm.KeepAliveEnabled != null)
            {
                unknown = farm.KeepAliveEnabled.Value;
            }
            if (farm.KeepAliveTimeout != null)
            {
                timeout = (uint)farm.KeepAliveTimeout.Value;
            }

            // Write the values.
            Handler.CheckImaError(ImaInterop.MFSrv.SetIcaKeepAliveInfo(String.Empty, enabled, unknown, timeout), LocalizedStrings.ErrorWritingFarmConfiguration, "SetICAKeepAliveInfo", null);
        }
        #endregion
        #region SaveDisplay
        /// <summary>
        /// The display settings form one block of seven values. unknown1 and unknown4 are carried
        /// through untouched, so only the supplied farm properties change.
        /// </summary>
        private void SaveDisplay(XAFarmConfiguration farm)
        {
            if (farm.DisplayCacheImageForSmoothScrolling == null && farm.DisplayDegradationBias == null && farm.DisplayDiscardQueuedImages == null && farm.DisplayMaximumGraphicsMemory == null && farm.DisplayNotifyUser == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            bool unknown1;
            bool discardQueuedImages;
            bool cacheImageForSmoothScrolling;
            bool unknown4;
            bool notifyUser;
            bool maximumDegradationBias;
            uint maximumGraphicsMemory;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetThinwireInformation(true, out unknown1, out discardQueuedImages, out cacheImageForSmoothScrolling, out unknown4, out notifyUser, out maximumDegradationBias, out maximumGraphicsMemory), LocalizedStrings.ErrorReadingFarmConfiguration, "GetThinwireInformation", null))
            {
                return;
            }

            // Fix the parameters we want to modify.
            if (farm.DisplayCacheImageForSmoothScrolling != null)
            {
                cacheImageForSmoothScrolling = farm.DisplayCacheImageForSmoothScrolling.Value;
            }
            if (farm.DisplayDegradationBias != null)
            {
                // The stored bias is a boolean: ColorDepth is stored as true, and any other
                // DegradationBias value, Resolution included, is stored as false.
                maximumDegradationBias = farm.DisplayDegradationBias.Value == DegradationBias.ColorDepth;
            }
            if (farm.DisplayDiscardQueuedImages != null)
            {
                discardQueuedImages = (Boolean)farm.DisplayDiscardQueuedImages;
            }
            if (farm.DisplayMaximumGraphicsMemory != null)
            {
                // The farm value is in units 1024 times larger than the stored one. For example, 5
                // is written as 5120. LoadDisplay divides by 1024 with integer division, so a
                // stored 5000 reads back as 4.
                maximumGraphicsMemory = (uint)(farm.DisplayMaximumGraphicsMemory.Value * 1024);
            }
            if (farm.DisplayNotifyUser != null)
            {
                notifyUser = farm.DisplayNotifyUser.Value;
            }

            // Write the values.
            Handler.CheckImaError(ImaInterop.MFSrv.SetThinwireInformation(true, unknown1, discardQueuedImages, cacheImageForSmoothScrolling, unknown4, notifyUser, maximumDegradationBias, maximumGraphicsMemory), LocalizedStrings.ErrorWritingFarmConfiguration, "SetThinwireInformation", null);
        }
        #endregion
        #region SaveAutoClientReconnect
        /// <summary>
        /// ACR enablement and reconnection logging are merged into the current settings; unknown1
        /// and unknown2 are passed back as read because the setter takes all four.
        /// </summary>
        private void SaveAutoClientReconnect(XAFarmConfiguration farm)
        {
            if (farm.AcrEnabled == null && farm.AcrLogReconnections == null)
            {
                // Nothing to do.
                return;
            }

            bool unknown1;
            bool enabled;
            bool logReconnections;
            uint unknown2;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetAutoReconnectInfo(String.Empty, out unknown1, out enabled, out logReconnections, out unknown2), LocalizedStrings.ErrorReadingFarmConfiguration, "GetAutoReconnectInfo", null))
            {
                return;
            }

            if (farm.AcrEnabled != null)
            {
                enabled = farm.AcrEnabled.Value;
            }
            if (farm.AcrLogReconnections != null)
            {
                logReconnections = farm.AcrLogReconnections.Value;
            }

            Handler.CheckImaError(ImaInterop.MFSrv.SetAutoReconnectInfo(String.Empty, unknown1, enabled, logReconnections, unknown2), LocalizedStrings.ErrorWritingFarmConfiguration, "SetAutoReconnectInfo", null);
        }
        #endregion
        #region SaveVipSettings
        /// <summary>
        /// VIP settings are written in three separate steps: the logging flag directly; the process
        /// and loopback process lists after a read that keeps whichever list is not supplied; and
        /// the loopback server list resolved from names. A failed process-list read returns from
        /// the method, so the loopback servers are then not written either.
        /// </summary>
        private void SaveVipSettings(XAFarmConfiguration farm, string[] loopbackServers)
        {
            if (farm.VirtualIPLoggingEnabled != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetVipLoggingInFarm((Boolean)farm.VirtualIPLoggingEnabled), LocalizedStrings.ErrorWritingFarmConfiguration, "SetVipLoggingInFarm", null);
            }

            if (farm.VirtualIPProcesses != null || farm.VirtualIPLoopbackProcesses != null)
            {
                string[] processList;
                string[] loopbackList;

                if (!Handler.CheckImaError(ImaInterop.MFSrv.GetVipProcessesInFarm(out processList, out loopbackList), LocalizedStrings.ErrorReadingFarmConfiguration, "GetVIPProcessesInFarm", null))
                {
                    return;
                }

                if (farm.VirtualIPProcesses != null)
                {
                    // The lists are replaced as a whole, not merged: a supplied empty array clears
                    // that list.
                    processList = farm.VirtualIPProcesses;
                }
                if (farm.VirtualIPLoopbackProcesses != null)
                {
                    loopbackList = farm.VirtualIPLoopbackProcesses;
                }

                Handler.CheckImaError(ImaInterop.MFSrv.SetVipProcessesInFarm(processList, loopbackList), LocalizedStrings.ErrorWritingFarmConfiguration, "SetVipProcessesInFarm", null);
            }

            if (loopbackServers != null)
            {
                // Each server name is resolved to a UID, and names that resolve to 0 are left out.
                // For example, three names of which one does not resolve produce a two-entry list.
                // An empty loopbackServers array still causes a write, with an empty list.
                List<ulong> serverList = new List<ulong>();
                foreach (string server in loopbackServers)
                {
                    ulong uid = ServerConverter.GetServerUid(server, Handler);
                    if (uid != 0)
                    {
                        serverList.Add(uid);
                    }
                }

                Handler.CheckImaError(ImaInterop.MFSrv.SetVLoopbackServersInFarm(serverList), LocalizedStrings.ErrorWritingFarmConfiguration, "SetVLoopbackServersInFarm", null);
            }
        }
        #endregion
        #region SaveStreaming
        /// <summary>
        /// The two streaming flags are written independently and only when supplied. There is no
        /// prior read, because each setter takes a single value.
        /// </summary>
        private void SaveStreaming(XAFarmConfiguration farm)
        {
            if (farm.StreamingLogEvents != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetLogRadeAppEvents((Boolean)farm.StreamingLogEvents), LocalizedStrings.ErrorWritingFarmConfiguration, "SetLogRadeAppEvents", null);
            }

            if (farm.StreamingTrustClient != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetTrustRadeClient((Boolean)farm.StreamingTrustClient), LocalizedStrings.ErrorWritingFarmConfiguration, "SetTrustRadeClient", null);
            }
        }
        #endregion
        #region SaveSessionReliability
        /// <summary>
        /// The session reliability enabled flag, port and timeout are read with GetCgpConfig2 and
        /// written with SetCgpConfig, replacing only the supplied values. The port is cast to
        /// ushort to match the type of the value read.
        /// </summary>
        private void SaveSessionReliability(XAFarmConfiguration farm)
        {
            if (farm.SessionReliabilityEnabled == null && farm.SessionReliabilityPort == null && farm.SessionReliabilityTimeout == null)
            {
                // Nothing to do.
                return;
            }

            // Get the current values.
            bool enabled;
            ushort port;
            uint timeout;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetCgpConfig2(false, out enabled, out port, out timeout), LocalizedStrings.ErrorReadingFarmConfiguration, "GetCGPConfig2", null))
            {
                return;
            }

            // Fix the parameters we want to modify.
            if (farm.SessionReliabilityEnabled != null)
            {
                enabled = farm.SessionReliabilityEnabled.Value;
            }
            if (farm.SessionReliabilityPort != null)
            {
                port = (ushort)farm.SessionReliabilityPort.Value;
            }
            if (farm.SessionReliabilityTimeout != null)
            {
                timeout = (uint)farm.SessionReliabilityTimeout.Value;
            }

            // Write the values.
            Handler.CheckImaError(ImaInterop.MFSrv.SetCgpConfig(enabled, port, timeout), LocalizedStrings.ErrorWritingFarmConfiguration, "SetCgpConfig", null);
        }
        #endregion
        #region SaveShadowPolicy
        /// <summary>
        /// The merge setting is written directly because its setter takes a single value;
        /// LoadShadowPolicy reads it back with GetShadowPolicyMergeSetting2.
        /// </summary>
        private void SaveShadowPolicy(XAFarmConfiguration farm)
        {
            if (farm.ShadowPoliciesMerge != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetShadowPolicyMergeSetting((Boolean)farm.ShadowPoliciesMerge), LocalizedStrings.ErrorWritingFarmConfiguration, "SetShadowPolicyMergeSetting", null);
            }
        }
        #endregion
        #region SaveGeneralSettings
        /// <summary>
        /// Writes several independent farm settings. The two browser registration flags are written
        /// after a read that keeps multipleFpn unchanged. The two client local time flags are
        /// written after a similar read. The DNS resolution mode, preferred NDS tree and enhanced
        /// icon flag are written directly. A failed read skips only its own pair.
        /// </summary>
        private void SaveGeneralSettings(XAFarmConfiguration farm)
        {
            if (farm.RespondDataCollectors != null || farm.RespondRasServers != null)
            {
                bool registerCcm, registerRasSrv, multipleFpn;
                if (Handler.CheckImaError(ImaInterop.Browser.GetFarmSetting(out registerCcm, out registerRasSrv, out multipleFpn), LocalizedStrings.ErrorReadingFarmConfiguration, "GetFarmSetting", null))
                {
                    if (farm.RespondDataCollectors != null)
                    {
                        registerCcm = (Boolean)farm.RespondDataCollectors;
                    }
                    if (farm.RespondRasServers != null)
                    {
                        registerRasSrv = (Boolean)farm.RespondRasServers;
                    }

                    Handler.CheckImaError(ImaInterop.Browser.SetFarmSetting(registerCcm, registerRasSrv, multipleFpn), LocalizedStrings.ErrorReadingFarmConfiguration, "SetFarmSetting", null);
                }
            }

            if (farm.ClientLocalTimeEnabled != null || farm.ClientLocalTimeEstimationEnabled != null)
            {
                bool allow = false, clienttime = false;
                if (Handler.CheckImaError(ImaInterop.Browser.GetPerUserTimeZoneSettings(out allow, out clienttime), LocalizedStrings.ErrorReadingFarmConfiguration, "GetPerUserTimeZoneSettings", null))
                {
                    if (farm.ClientLocalTimeEnabled != null)
                    {
                        allow = (Boolean)farm.ClientLocalTimeEnabled;
                    }
                    if (farm.ClientLocalTimeEstimationEnabled != null)
                    {
                        // The stored value has the opposite sense of the farm property:
                        // ClientLocalTimeEstimationEnabled true is stored as false and false as
                        // true. LoadGeneralSettings inverts it back.
                        clienttime = !(Boolean)farm.ClientLocalTimeEstimationEnabled;
                    }

                    Handler.CheckImaError(ImaInterop.Browser.SetPerUserTimeZoneSettings(allow, clienttime), LocalizedStrings.ErrorWritingFarmConfiguration, "SetPerUserTimeZoneSettings", null);
                }
            }

            if (farm.DnsAddressResolution != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetDnsAddressResolutionMode((Boolean)farm.DnsAddressResolution), LocalizedStrings.ErrorWritingFarmConfiguration, "SetDNSAddressResolutionMode", null);
            }

            if (farm.NdsPreferredTree != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetPreferredNdsTree(farm.NdsPreferredTree), LocalizedStrings.ErrorWritingFarmConfiguration, "SetPreferredNDSTree", null);
            }

            if (farm.EnhancedIconEnabled != null)
            {
                Handler.CheckImaError(ImaInterop.ComSrv.SetExtendedIconSupport((Boolean)farm.EnhancedIconEnabled), LocalizedStrings.ErrorWritingFarmConfiguration, "SetExtendedIconSupport", null);
            }
        }
        #endregion
        #region SaveCpuSettings
        /// <summary>
        /// Writes the CPU management level as a byte. An IMAException raised here is handled by
        /// SetFarmConfiguration, which falls back to SaveCpuSettingsLegacy for
        /// ImaResultInvalidMessage.
        /// </summary>
        private void SaveCpuSettings(XAFarmConfiguration farm)
        {
            if (farm.CpuManagementLevel == null)
            {
                // Nothing to do.
                return;
            }

            Handler.CheckImaError(ImaInterop.MFSrv.SetCpuMgmtFarmLevel((byte)farm.CpuManagementLevel.Value), LocalizedStrings.ErrorWritingFarmConfiguration, "SetCpuMgmtFarmLevel", null);
        }
        #endregion
        #region SaveCpuSettingsLegacy
        /// <summary>
        /// The legacy setting is a plain on/off switch: ResourceBased turns it on, and every other
        /// CpuManagementLevel, NoManagement included, turns it off.
        /// </summary>
        private void SaveCpuSettingsLegacy(XAFarmConfiguration farm)
        {
            if (farm.CpuManagementLevel == null)
            {
                // Nothing to do.
                return;
            }

            Handler.CheckImaError(ImaInterop.MFSrv.SetCpuMgmtFarmInfo(farm.CpuManagementLevel.Value == CpuManagementLevel.ResourceBased), LocalizedStrings.ErrorWritingFarmConfiguration, "SetCpuMgmtFarmInfo", null);
        }
        #endregion
        #region SaveConfigLogSettings
        /// <summary>
        /// Merges the supplied configuration log settings into the stored LoggingConfiguration and
        /// stores it again. A non-null user alone is enough to run this step, so credentials can
        /// change without any farm property being set. A null user leaves both the stored user and
        /// the stored password in place.
        /// </summary>
        private void SaveConfigLogSettings(XAFarmConfiguration farm, string user, SecureString pwd)
        {
            if (farm.ConfigLogEnabled == null && farm.ConfigLogChangesWhileDisconnectedAllowed == null && farm.ConfigLogCredentialsOnClearLogRequired == null && farm.ConfigLogDatabaseAuthenticationMode == null && farm.ConfigLogDatabaseConnectionString == null && farm.ConfigLogDatabaseType == null && user == null)
            {
                // Nothing to do.
                return;
            }

            LoggingConfiguration loggingConfiguration;
            if (!Handler.CheckImaError(ImaInterop.ComSrv.QueryLoggingConfiguration(out loggingConfiguration), LocalizedStrings.ErrorReadingFarmConfiguration, "QueryLoggingConfiguration", null))
            {
                return;
            }

            if (farm.ConfigLogEnabled != null)
            {
                loggingConfiguration.EnableLogging = farm.ConfigLogEnabled.Value;
            }

            if (farm.ConfigLogChangesWhileDisconnectedAllowed != null)
            {
                loggingConfiguration.AllowChangesWhenDisconnected = farm.ConfigLogChangesWhileDisconnectedAllowed.Value;
            }

            if (farm.ConfigLogCredentialsOnClearLogRequired != null)
            {
                loggingConfiguration.AskForCredentialsOnClearLog = farm.ConfigLogCredentialsOnClearLogRequired.Value;
            }

            if (farm.ConfigLogDatabaseAuthenticationMode != null)
            {
                loggingConfiguration.AuthenticationMode = (uint)farm.ConfigLogDatabaseAuthenticationMode.Value;
            }

            if (farm.ConfigLogDatabaseConnectionString != null)
            {
                loggingConfiguration.ConnectString = farm.ConfigLogDatabaseConnectionString;
            }

            if (farm.ConfigLogDatabaseType != null)
            {
                loggingConfiguration.DatabaseType = (uint)farm.ConfigLogDatabaseType.Value;
            }

            if (user != null)
            {
                loggingConfiguration.User = user;
                // The password is taken from pwd only together with a user, so user and password
                // always change as a pair.
                loggingConfiguration.Password = MiscConverter.ToString(pwd);
            }

            // A null password, whatever its source, is replaced by an empty string before storing.
            if (loggingConfiguration.Password == null)
            {
                loggingConfiguration.Password = String.Empty;
            }

            IMAResult result;
            IMAResult outputResult = default(IMAResult);
            string resultString = null;
            // StoreLoggingConfiguration reports twice: result for the call, and outputResult with
            // its resultString for the store itself. The second is checked only if the first
            // succeeded.
            result = ImaInterop.ComSrv.StoreLoggingConfiguration(loggingConfiguration, out outputResult, out resultString);

            if (Handler.CheckImaError(result, LocalizedStrings.ErrorWritingFarmConfiguration, "SetFarmMemoryOptSetting", null))
                Handler.CheckImaError(outputResult, resultString, "StoreLoggingConfiguration", null);
        }
        #endregion
        #region SaveMemorySettings
        /// <summary>
        /// Memory optimization is written in up to four independent parts: the enabled flag, the
        /// exclusion list, the schedule (read-modify-write) and the user context. A failed schedule
        /// read returns from the method, which also skips the user context write that follows.
        /// </summary>
        private void SaveMemorySettings(XAFarmConfiguration farm, ObrotroCredential cred)
        {
            if (farm.MemoryOptimizationEnabled != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetFarmMemoryOptSetting((Boolean)farm.MemoryOptimizationEnabled), LocalizedStrings.ErrorWritingFarmConfiguration, "SetFarmMemoryOptSetting", null);
            }

            if (farm.MemoryOptimizationExcludedApplications != null)
            {
                Handler.CheckImaError(ImaInterop.MFSrv.SetMemoryOptExclusionList(farm.MemoryOptimizationExcludedApplications), LocalizedStrings.ErrorWritingFarmConfiguration, "SetMemoryOptExclusionList", null);
            }

            if (farm.MemoryOptimizationScheduleType != null || farm.MemoryOptimizationScheduleDayOfWeek != null || farm.MemoryOptimizationScheduleDayOfMonth != null || farm.MemoryOptimizationScheduleTime != null)
            {
                byte hour, minute, type, taskData;
                if (!Handler.CheckImaError(ImaInterop.MFSrv.GetMemoryOptSchedule(false, out hour, out minute, out type, out taskData), LocalizedStrings.ErrorReadingFarmConfiguration, "GetMemoryOptSchedule", null))
                {
                    return;
                }

                if (farm.MemoryOptimizationScheduleType != null)
                {
                    // The schedule type is applied first because it decides which of the following
                    // inputs are used. A time, day of week or day of month that does not fit the
                    // resulting type is ignored.
                    type = (byte)farm.MemoryOptimizationScheduleType.Value;
                }

                // Type 1 takes no time. Otherwise the time must have exactly two colon-separated
                // parts. For example, "02:30" gives hour 2 and minute 30, "2:30:00" is ignored
                // entirely, and in "xx:30" only the minute changes.
                if (type != 1 && farm.MemoryOptimizationScheduleTime != null)
                {
                    string[] parts = farm.MemoryOptimizationScheduleTime.Split(':');
                    if (parts.Length == 2)
                    {
                        uint value;
                        // NumberStyles.Number accepts surrounding white space and group
                        // separators, and parsing uses the current UI culture, so " 07" parses as
                        // 7.
                        if (UInt32.TryParse(parts[0], NumberStyles.Number, CultureInfo.CurrentUICulture, out value))
                        {
                            hour = (byte)value;
                        }
                        if (UInt32.TryParse(parts[1], NumberStyles.Number, CultureInfo.CurrentUICulture, out value))
                        {
                            minute = (byte)value;
                        }
                    }
                }

                // For type 3 the day of week becomes a single bit from ToImaScheduleData; for
                // example, Wednesday becomes 0x8. For type 4 the day of month is stored as a byte.
                // Any other type keeps the taskData that was read.
                if (type == 3 && farm.MemoryOptimizationScheduleDayOfWeek != null)
                {
                    taskData = ToImaScheduleData(farm.MemoryOptimizationScheduleDayOfWeek);
                }

                if (type == 4 && farm.MemoryOptimizationScheduleDayOfMonth != null)
                {
                    taskData = (byte)farm.MemoryOptimizationScheduleDayOfMonth.Value;
                }

                Handler.CheckImaError(ImaInterop.MFSrv.SetMemoryOptSchedule(hour, minute, type, taskData), LocalizedStrings.ErrorWritingFarmConfiguration, "SetMemoryOptSchedule", null);
            }

            if (cred != null || farm.MemoryOptimizationLocalSystemAccountUsed != null)
            {
                // Without a credential the user is empty and the password is a zero-length array.
                // With a credential, null parts of the converted ImaCredential are replaced the
                // same way, so the setter never receives null.
                string user = String.Empty;
                byte[] pass = new byte[0];
                if (cred != null)
                {
                    ImaCredential imaCredential = MiscConverter.ToImaCredential(cred);
                    user = imaCredential.UserName ?? String.Empty;
                    pass = imaCredential.PasswordBytes ?? new byte[0];
                }
                // An explicit MemoryOptimizationLocalSystemAccountUsed always wins; otherwise the
                // local system account is used exactly when no credential was given. For example,
                // a credential with the flag null gives false, and the flag true with no
                // credential gives true with an empty user.
                bool localSystem = farm.MemoryOptimizationLocalSystemAccountUsed ?? (cred == null);
                Handler.CheckImaError(ImaInterop.MFSrv.SetMemoryOptUserContext(localSystem, user, pass), LocalizedStrings.ErrorWritingFarmConfiguration, "SetMemoryOptUserContext", null);
            }
        }
        /// <summary>
        /// Maps a day to the one-bit mask used for weekly schedules, from Sunday 0x1 doubling up to
        /// Saturday 0x40; null gives 0x0. ToDayOfWeek performs the reverse mapping.
        /// </summary>
        private static byte ToImaScheduleData(DayOfWeek? day)
        {
            if (day != null)
            {
                switch (day.Value)
                {
                    case DayOfWeek.Sunday:
                        return 0x1;
                    case DayOfWeek.Monday:
                        return 0x2;
                    case DayOfWeek.Tuesday:
                        return 0x4;
                    case DayOfWeek.Wednesday:
                        return 0x8;
                    case DayOfWeek.Thursday:
                        return 0x10;
                    case DayOfWeek.Friday:
                        return 0x20;
                    case DayOfWeek.Saturday:
                        return 0x40;
                }
            }
            return 0x0;
        }
        #endregion
        #region SaveConnectionLimits
        /// <summary>
        /// The per-user connection limit, logging of over-limit attempts and enforcement on
        /// administrators are merged into the current values and written together.
        /// </summary>
        private void SaveConnectionLimits(XAFarmConfiguration farm)
        {
            if (farm.ConnectionLimitsMaximumPerUser == null && farm.ConnectionLimitsLogOverLimits == null && farm.ConnectionLimitsEnforceAdministrators == null)
            {
                // Nothing to do.
                return;
            }

            int maxPerUserLimit;
            bool logOverLimit, enforceAdmins;
            if (!Handler.CheckImaError(ImaInterop.MFSrv.GetMaxUserSessionLimit(false, out maxPerUserLimit, out logOverLimit, out enforceAdmins), LocalizedStrings.ErrorReadingFarmConfiguration, "GetMaxUserSessionLimit", null))
            {
                return;
            }

            if (farm.ConnectionLimitsMaximumPerUser != null)
            {
                maxPerUserLimit = farm.ConnectionLimitsMaximumPerUser.Value;
            }

            if (farm.ConnectionLimitsLogOverLimits != null)
            {
                logOverLimit = (Boolean)farm.ConnectionLimitsLogOverLimits;
            }

            if (farm.ConnectionLimitsEnforceAdministrators != null)
            {
                enforceAdmins = (Boolean)farm.ConnectionLimitsEnforceAdministrators;
            }

            Handler.CheckImaError(ImaInterop.MFSrv.SetMaxUserSessionLimit(maxPerUserLimit, logOverLimit, enforceAdmins), LocalizedStrings.ErrorWritingFarmConfiguration, "SetMaxUserSessionLimit", null);
        }
        #endregion
        #region SaveConnectionAccessControls
        /// <summary>
        /// Maps the three supported ConnectionAccessControls values to the two web access flags:
        /// AllowAnyConnection clears both, AllowOneTypeOnly sets only requireTicket, and
        /// AllowMultipleTypes sets both. Any other value, such as None, adds an invalid-parameter
        /// error and writes nothing. This is the only Save step that passes farm as the error
        /// target.
        /// </summary>
        private void SaveConnectionAccessControls(XAFarmConfiguration farm)
        {
            bool requireTicket, requireMalibu;

            if (farm.ConnectionAccessControls == null)
            {
                // Nothing to do.
                return;
            }

            switch (farm.ConnectionAccessControls.Value)
            {
                case ConnectionAccessControls.AllowAnyConnection:
                    requireTicket = false;
                    requireMalibu = false;
                    break;
                case ConnectionAccessControls.AllowOneTypeOnly:
                    requireTicket = true;
                    requireMalibu = false;
                    break;
                case ConnectionAccessControls.AllowMultipleTypes:
                    requireTicket = true;
                    requireMalibu = true;
                    break;

                default:
                    // IMAResult.Failure and the rejected value are passed so the error carries
                    // what was refused; returning here means no write happens.
                    Handler.AddError(LocalizedStrings.ErrorInvalidParameterValue, "SaveConnectionAccessControls", IMAResult.Failure, farm.ConnectionAccessControls.Value);
                    return;
            }

            Handler.CheckImaError(ImaInterop.MFSrv.SetWebAccessSettings(requireTicket, requireMalibu), LocalizedStrings.ErrorWritingFarmConfiguration, "SetWebAccessSettings", farm);
        }
        #endregion

        #region LoadRebootSchedule
        /// <summary>
        /// Fills the six restart schedule properties when the read succeeds.
        /// ImaResultInvalidMessage is swallowed without an error, leaving those properties unset,
        /// so servers without the feature still return a configuration. Other IMAExceptions are
        /// rethrown.
        /// </summary>
        private void LoadRebootSchedule(XAFarmConfiguration farm)
        {
            try
            {
                // Get the current values.
                bool sendMessage;
                uint waitTime;
                uint onPeriod;
                bool customMessageEnabled;
                string customMessage;
                uint disabledPeriod;

                if (Handler.CheckImaError(ImaInterop.ComSrv.GetGlobalRebootScheduleDetail(out sendMessage, out waitTime, out onPeriod, out customMessageEnabled, out customMessage, out disabledPeriod), LocalizedStrings.ErrorReadingFarmConfiguration, "GetGlobalRebootScheduleDetail", null))
                {
                    farm.RestartSendMessage = sendMessage;
                    // The uint values are cast to int for the nullable properties;
                    // SaveRebootSchedule casts them back to uint.
                    farm.RestartMessageWait = (int)waitTime;
                    farm.RestartMessageInterval = (int)onPeriod;
                    farm.RestartCustomMessageEnabled = customMessageEnabled;
                    farm.RestartCustomMessage = customMessage;
                    farm.RestartDisabledLogOnsInterval = (int)disabledPeriod;
                }
            }
            catch (IMAException e)
            {
                if (e.Result != ImaUtil.ImaResultInvalidMessage)
                {
                    throw;
                }
            }
        }
        #endregion
        #region LoadHmrSettings
        /// <summary>
        /// Copies the HMR flag and maximum server percentage when the read succeeds, using the same
        /// false first argument as SaveHmrSettings.
        /// </summary>
        private void LoadHmrSettings(XAFarmConfiguration farm)
        {
            bool enabled;
            uint serverPercent;
            IList<uint> policyList;
            if (Handler.CheckImaError(ImaInterop.ComSrv.GetFarmHcaSettings(false, out enabled, out serverPercent, out policyList), LocalizedStrings.ErrorReadingFarmConfiguration, "GetFarmHcaSettings", null))
            {
                farm.HmrEnabled = enabled;
                farm.HmrMaximumServerPercent = (int)serverPercent;
            }
        }
        #endregion
        #region LoadOfflineAccess
        /// <summary>
        /// The two reads are independent, so a failed user enumeration still leaves the license
        /// period to be filled. Accounts are converted with a newly constructed ImaCredential.
        /// </summary>
        private void LoadOfflineAccess(XAFarmConfiguration farm)
        {
            string[] accounts;
            if (Handler.CheckImaError(ImaInterop.RadeApp.EnumerateOfflineUsers(out accounts), LocalizedStrings.ErrorReadingFarmConfiguration, "EnumerateOfflineUsers", null))
            {
                farm.OfflineAccounts = AccountConverter.ToXAAccountArray(accounts, new ImaCredential(), Handler);
            }

            uint period;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetRadeOfflineLicensePeriod(out period), LocalizedStrings.ErrorReadingFarmConfiguration, "GetRadeOfflineLicensePeriod", null))
            {
                farm.OfflineLicensePeriod = (int)period;
            }
        }
        #endregion
        #region LoadMultimediaAcceleration
        private void LoadMultimediaAcceleration(XAFarmConfiguration farm)
        {
            bool enabled;
            bool defaultBuffer;
            uint customBuffer;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetRaveFarmInfo(out enabled, out defaultBuffer, out customBuffer), LocalizedStrings.ErrorReadingFarmConfiguration, "GetRAVEFarmInfo", null))
            {
                farm.MultimediaAccelerationEnabled = enabled;
                farm.MultimediaAccelerationCustomBuffer = (int)customBuffer;
                farm.MultimediaAccelerationDefaultBuffer = defaultBuffer;
            }
        }
        #endregion
        #region LoadFlashAcceleration
        /// <summary>
        /// FlashAccelerationEnabled comes from ieBackInTime, and the option byte is cast to
        /// FlashAccelerationOption, matching the values SaveFlashAcceleration writes.
        /// </summary>
        private void LoadFlashAcceleration(XAFarmConfiguration farm)
        {
            bool enabled;
            byte option;
            byte quality; // unused
            bool ieBackInTime;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetSpeedFlashInfo(String.Empty, out enabled, out option, out quality, out ieBackInTime), LocalizedStrings.ErrorReadingFarmConfiguration, "GetSpeedFlashInfo", null))
            {
                farm.FlashAccelerationEnabled = ieBackInTime;
                farm.FlashAccelerationOption = (FlashAccelerationOption)option;
            }
        }
        #endregion
        #region LoadBrowserAcceleration
        /// <summary>
        /// The stored compression level byte is shifted up by one into CompressionLevel; for
        /// example, a stored 0 becomes enum value 1.
        /// </summary>
        private void LoadBrowserAcceleration(XAFarmConfiguration farm)
        {
            bool unknown1; // unused
            bool enabled;
            bool compressionEnabled;
            byte compressionLevel;
            bool varCompression;
            bool unknown2; // unused
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetSpeedBrowseInfo(String.Empty, out unknown1, out enabled, out compressionEnabled, out compressionLevel, out varCompression, out unknown2), LocalizedStrings.ErrorReadingFarmConfiguration, "GetSpeedBrowseInfo", null))
            {
                farm.BrowserAccelerationEnabled = enabled;
                farm.BrowserAccelerationCompressionEnabled = compressionEnabled;
                farm.BrowserAccelerationCompressionLevel = (CompressionLevel)(compressionLevel + 1);
                farm.BrowserAccelerationVariableImageCompression = varCompression;
            }
        }
        #endregion
        #region LoadSnmp
        /// <summary>
        /// Each trap switch is one bit of trapTypes. For example, 0x5 gives logon and disconnect
        /// true and logoff and limit false.
        /// </summary>
        private void LoadSnmp(XAFarmConfiguration farm)
        {
            bool unknown; // unused
            bool enabled;
            int limitPerServer;
            uint trapTypes;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetSnmpInformation(true, out unknown, out enabled, out limitPerServer, out trapTypes), LocalizedStrings.ErrorReadingFarmConfiguration, "GetSNMPInformation", null))
            {
                farm.SnmpEnabled = enabled;
                farm.SnmpLimitPerServer = limitPerServer;
                farm.SnmpLogOnEnabled = (trapTypes & 0x1) != 0;
                farm.SnmpLogOffEnabled = (trapTypes & 0x2) != 0;
                farm.SnmpDisconnectEnabled = (trapTypes & 0x4) != 0;
                farm.SnmpLimitEnabled = (trapTypes & 0x8) != 0;
            }
        }
        #endregion
        #region LoadRemoteConsole
        /// <summary>
        /// Copies the console connection flag from the third value returned, the one
        /// SaveRemoteConsole replaces.
        /// </summary>
        private void LoadRemoteConsole(XAFarmConfiguration farm)
        {
            bool password, nonadmin, enabled;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetConnectToConsoleSetting(String.Empty, out password, out nonadmin, out enabled), LocalizedStrings.ErrorReadingFarmConfiguration, "GetConnectToConsoleSetting", null))
            {
                farm.RemoteConsoleEnabled = enabled;
            }
        }
        #endregion
        #region LoadContentRedirection
        /// <summary>
        /// Content redirection is read from the second value, the one named unknown, matching what
        /// SaveContentRedirection writes.
        /// </summary>
        private void LoadContentRedirection(XAFarmConfiguration farm)
        {
            bool enabled, unknown;

            if (Handler.CheckImaError(ImaInterop.MFSrv.GetFtaEnabled(true, out enabled, out unknown), LocalizedStrings.ErrorReadingFarmConfiguration, "GetFTAEnabled", null))
            {
                farm.ContentRedirectionEnabled = unknown;
            }
        }
        #endregion
        #region LoadLicenseServer
        /// <summary>
        /// Copies the license server name and port when the read succeeds, converting the port from
        /// uint to int.
        /// </summary>
        private void LoadLicenseServer(XAFarmConfiguration farm)
        {
            bool unknown; // unused
            string serverName;
            uint portNumber;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetLSSettings(true, false, out unknown, out serverName, out portNumber), LocalizedStrings.ErrorReadingFarmConfiguration, "GetLSSettings", null))
            {
                farm.LicenseServerName = serverName;
                farm.LicenseServerPortNumber = (int)portNumber;
            }
        }
        #endregion
        #region LoadIcaKeepAlive
        /// <summary>
        /// KeepAliveEnabled comes from the second value, unknown, not from enabled, matching
        /// SaveIcaKeepAlive.
        /// </summary>
        private void LoadIcaKeepAlive(XAFarmConfiguration farm)
        {
            bool enabled;
            bool unknown;
            uint timeout;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetIcaKeepAliveInfo(String.Empty, out enabled, out unknown, out timeout), LocalizedStrings.ErrorReadingFarmConfiguration, "GetICAKeepAliveInfo", null))
            {
                farm.KeepAliveEnabled = unknown;
                farm.KeepAliveTimeout = (int)timeout;
            }
        }
        #endregion
        #region LoadDisplay
        /// <summary>
        /// The boolean bias maps back to ColorDepth when true and Resolution when false. Graphics
        /// memory is divided by 1024, with the remainder dropped.
        /// </summary>
        private void LoadDisplay(XAFarmConfiguration farm)
        {
            bool unknown1, discardQueuedImages, cacheImageForSmoothScrolling, unknown4, notifyUser, maximumDegradationBias;
            uint maximumGraphicsMemory;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetThinwireInformation(true, out unknown1, out discardQueuedImages, out cacheImageForSmoothScrolling, out unknown4, out notifyUser, out maximumDegradationBias, out maximumGraphicsMemory), LocalizedStrings.ErrorReadingFarmConfiguration, "GetThinwireInformation", null))
            {
                farm.DisplayCacheImageForSmoothScrolling = cacheImageForSmoothScrolling;
                farm.DisplayDegradationBias = maximumDegradationBias ? DegradationBias.ColorDepth : DegradationBias.Resolution;
                farm.DisplayDiscardQueuedImages = discardQueuedImages;
                farm.DisplayMaximumGraphicsMemory = (int)(maximumGraphicsMemory / 1024);
                farm.DisplayNotifyUser = notifyUser;
            }
        }
        #endregion
        #region LoadAutoClientReconnect
        /// <summary>
        /// Copies the same two values that SaveAutoClientReconnect can change, only when the read
        /// succeeds.
        /// </summary>
        private void LoadAutoClientReconnect(XAFarmConfiguration farm)
        {
            bool unknown1, enabled, logReconnections;
            uint unknown2;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetAutoReconnectInfo(String.Empty, out unknown1, out enabled, out logReconnections, out unknown2), LocalizedStrings.ErrorReadingFarmConfiguration, "GetAutoReconnectInfo", null))
            {
                farm.AcrEnabled = enabled;
                farm.AcrLogReconnections = logReconnections;
            }
        }
        #endregion
        #region LoadVipSettings
        /// <summary>
        /// The logging flag comes from GetVipSettingsInFarm and the process lists from a separate
        /// read, so either part can be filled while the other fails.
        /// </summary>
        private void LoadVipSettings(XAFarmConfiguration farm)
        {
            bool isLogging;
            ImaVipRange[] ranges;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetVipSettingsInFarm(out ranges, out isLogging), LocalizedStrings.ErrorReadingFarmConfiguration, "GetVIPSettingsInFarm", null))
            {
                farm.VirtualIPLoggingEnabled = isLogging;
            }

            string[] processList;
            string[] loopbackList;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetVipProcessesInFarm(out processList, out loopbackList), LocalizedStrings.ErrorReadingFarmConfiguration, "GetVIPProcessesInFarm", null))
            {
                farm.VirtualIPProcesses = processList;
                farm.VirtualIPLoopbackProcesses = loopbackList;
            }
        }
        #endregion
        #region LoadStreaming
        /// <summary>
        /// The enabled variable is reused for both reads; each result is copied into farm before
        /// the next read overwrites it.
        /// </summary>
        private void LoadStreaming(XAFarmConfiguration farm)
        {
            bool enabled;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetLogRadeAppEvents(false, out enabled), LocalizedStrings.ErrorReadingFarmConfiguration, "GetLogRadeAppEvents", null))
            {
                farm.StreamingLogEvents = enabled;
            }

            if (Handler.CheckImaError(ImaInterop.MFSrv.GetTrustRadeClient(false, out enabled), LocalizedStrings.ErrorReadingFarmConfiguration, "GetTrustRadeClient", null))
            {
                farm.StreamingTrustClient = enabled;
            }
        }
        #endregion
        #region LoadSessionReliability
        /// <summary>
        /// Copies the enabled flag, port and timeout; the ushort port is assigned directly, while
        /// the timeout is cast from uint to int.
        /// </summary>
        private void LoadSessionReliability(XAFarmConfiguration farm)
        {
            bool enabled;
            ushort port;
            uint timeout;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetCgpConfig2(false, out enabled, out port, out timeout), LocalizedStrings.ErrorReadingFarmConfiguration, "GetCGPConfig2", null))
            {
                farm.SessionReliabilityEnabled = enabled;
                farm.SessionReliabilityPort = port;
                farm.SessionReliabilityTimeout = (int)timeout;
            }
        }
        #endregion
        #region LoadShadowPolicy
        /// <summary>
        /// Copies the shadow policy merge flag only when GetShadowPolicyMergeSetting2 succeeds.
        /// </summary>
        private void LoadShadowPolicy(XAFarmConfiguration farm)
        {
            bool enabled;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetShadowPolicyMergeSetting2(false, out enabled), LocalizedStrings.ErrorReadingFarmConfiguration, "GetShadowPolicyMergeSetting2", null))
            {
                farm.ShadowPoliciesMerge = enabled;
            }
        }
        #endregion
        #region LoadGeneralSettings
        /// <summary>
        /// Five independent reads, each filling its own properties only on success.
        /// ClientLocalTimeEstimationEnabled is the inverse of the stored flag, as in
        /// SaveGeneralSettings.
        /// </summary>
        private void LoadGeneralSettings(XAFarmConfiguration farm)
        {
            bool registerCcm, registerRasSrv, multipleFpn;
            if (Handler.CheckImaError(ImaInterop.Browser.GetFarmSetting(out registerCcm, out registerRasSrv, out multipleFpn), LocalizedStrings.ErrorReadingFarmConfiguration, "GetFarmSetting", null))
            {
                farm.RespondDataCollectors = registerCcm;
                farm.RespondRasServers = registerRasSrv;
            }

            bool allow = false, clienttime = false;
            if (Handler.CheckImaError(ImaInterop.Browser.GetPerUserTimeZoneSettings(out allow, out clienttime), LocalizedStrings.ErrorReadingFarmConfiguration, "GetPerUserTimeZoneSettings", null))
            {
                farm.ClientLocalTimeEnabled = allow;
                farm.ClientLocalTimeEstimationEnabled = !clienttime;
            }

            bool dnsResolution = false;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetDnsAddressResolutionMode2(false, out dnsResolution), LocalizedStrings.ErrorReadingFarmConfiguration, "GetDNSAddressResolutionMode2", null))
            {
                farm.DnsAddressResolution = dnsResolution;
            }

            string ndsPreferredTree;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetPreferredNdsTree(true, out ndsPreferredTree), LocalizedStrings.ErrorReadingFarmConfiguration, "GetPreferredNDSTree", null))
            {
                farm.NdsPreferredTree = ndsPreferredTree;
            }

            bool enhancedIcons = false;
            if (Handler.CheckImaError(ImaInterop.ComSrv.GetExtendedIconSupport(true, out enhancedIcons), LocalizedStrings.ErrorReadingFarmConfiguration, "GetExtendedIconSupport", null))
            {
                farm.EnhancedIconEnabled = enhancedIcons;
            }
        }
        #endregion
        #region LoadCpuSettings
        /// <summary>
        /// Prefers the level-based CPU setting. When the server answers ImaResultInvalidMessage, it
        /// falls back to the legacy on/off flag, mapping true to ResourceBased and false to
        /// NoManagement. Any other IMAException is rethrown.
        /// </summary>
        private void LoadCpuSettings(XAFarmConfiguration farm)
        {
            try
            {
                byte level;
                if (Handler.CheckImaError(ImaInterop.MFSrv.GetCpuMgmtFarmLevel(false, out level), LocalizedStrings.ErrorReadingFarmConfiguration, "GetCpuMgmtFarmLevel", null))
                {
                    farm.CpuManagementLevel = (CpuManagementLevel)level;
                }
            }
            catch (IMAException e)
            {
                if (e.Result != ImaUtil.ImaResultInvalidMessage)
                {
                    throw;
                }

                bool enabled;
                if (Handler.CheckImaError(ImaInterop.MFSrv.GetCpuMgmtFarmInfo(false, out enabled), LocalizedStrings.ErrorReadingFarmConfiguration, "GetCpuMgmtFarmInfo", null))
                {
                    farm.CpuManagementLevel = enabled ? CpuManagementLevel.ResourceBased : CpuManagementLevel.NoManagement;
                }
            }
        }
        #endregion
        #region LoadConfigLogSettings
        /// <summary>
        /// Copies the stored logging settings, including the database user name. The password is
        /// not copied into the output.
        /// </summary>
        private void LoadConfigLogSettings(XAFarmConfiguration farm)
        {
            LoggingConfiguration data;
            if (Handler.CheckImaError(ImaInterop.ComSrv.QueryLoggingConfiguration(out data), LocalizedStrings.ErrorReadingFarmConfiguration, "QueryLoggingConfiguration", null))
            {
                farm.ConfigLogEnabled = data.EnableLogging;
                farm.ConfigLogChangesWhileDisconnectedAllowed = data.AllowChangesWhenDisconnected;
                farm.ConfigLogCredentialsOnClearLogRequired = data.AskForCredentialsOnClearLog;
                farm.ConfigLogDatabaseAuthenticationMode = (AuthenticationMode)data.AuthenticationMode;
                farm.ConfigLogDatabaseType = (DatabaseType)data.DatabaseType;
                farm.ConfigLogDatabaseConnectionString = data.ConnectString;
                farm.ConfigLogDatabaseUserName = data.User;
            }
        }
        #endregion
        #region LoadMemorySettings
        /// <summary>
        /// Four independent reads fill the enabled flag, the exclusion list, the schedule and the
        /// user context, each only when its read succeeds.
        /// </summary>
        private void LoadMemorySettings(XAFarmConfiguration farm)
        {
            bool enabled;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetFarmMemoryOptSetting(false, out enabled), LocalizedStrings.ErrorReadingFarmConfiguration, "GetFarmMemoryOptSetting", null))
            {
                farm.MemoryOptimizationEnabled = enabled;
            }

            string[] exclusionList;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetMemoryOptExclusionList(false, out exclusionList), LocalizedStrings.ErrorReadingFarmConfiguration, "GetMemoryOptExclusionList", null))
            {
                farm.MemoryOptimizationExcludedApplications = exclusionList;
            }

            byte hour, minute, type, taskData;
            bool localSystem = false;
            string user = null;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetMemoryOptSchedule(false, out hour, out minute, out type, out taskData), LocalizedStrings.ErrorReadingFarmConfiguration, "GetMemoryOptSchedule", null))
            {
                farm.MemoryOptimizationScheduleType = (OptimizationScheduleType)type;
                // The type comes from a plain byte cast, and these comparisons decide which extra
                // fields get filled; for any other type those fields stay unset.
                if (farm.MemoryOptimizationScheduleType != OptimizationScheduleType.AtStartup)
                {
                    // The time is formatted as two-digit hours and minutes with the invariant
                    // culture; for example, hour 7 and minute 5 give "07:05", which
                    // SaveMemorySettings can parse back.
                    farm.MemoryOptimizationScheduleTime = String.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}", hour, minute);
                }

                if (farm.MemoryOptimizationScheduleType == OptimizationScheduleType.Weekly)
                {
                    farm.MemoryOptimizationScheduleDayOfWeek = ToDayOfWeek(taskData);
                }

                if (farm.MemoryOptimizationScheduleType == OptimizationScheduleType.Monthly)
                {
                    farm.MemoryOptimizationScheduleDayOfMonth = taskData;
                }
            }

            if (Handler.CheckImaError(ImaInterop.MFSrv.GetMemoryOptUserContext(false, out localSystem, out user), LocalizedStrings.ErrorReadingFarmConfiguration, "GetMemoryOptUserContext", null))
            {
                farm.MemoryOptimizationLocalSystemAccountUsed = localSystem;
                farm.MemoryOptimizationUser = user;
            }
        }
        /// <summary>
        /// Reverses ToImaScheduleData for the single bits 0x1 to 0x20. Every other byte, including
        /// 0x40, 0 and combinations such as 0x3, becomes Saturday.
        /// </summary>
        private static DayOfWeek ToDayOfWeek(byte taskData)
        {
            switch (taskData)
            {
                case 0x1:
                    return DayOfWeek.Sunday;
                case 0x2:
                    return DayOfWeek.Monday;
                case 0x4:
                    return DayOfWeek.Tuesday;
                case 0x8:
                    return DayOfWeek.Wednesday;
                case 0x10:
                    return DayOfWeek.Thursday;
                case 0x20:
                    return DayOfWeek.Friday;
            }
            return DayOfWeek.Saturday;
        }
        #endregion
        #region LoadConnectionLimits

        /// <summary>
        /// Copies the per-user limit and the two limit flags when the read succeeds.
        /// </summary>
        private void LoadConnectionLimits(XAFarmConfiguration farm)
        {
            int maxPerUserLimit;
            bool logOverLimit, enforceAdmins;
            if (Handler.CheckImaError(ImaInterop.MFSrv.GetMaxUserSessionLimit(false, out maxPerUserLimit, out logOverLimit, out enforceAdmins), LocalizedStrings.ErrorReadingFarmConfiguration, "GetMaxUserSessionLimit", null))
            {
                farm.ConnectionLimitsMaximumPerUser = maxPerUserLimit;
                farm.ConnectionLimitsLogOverLimits = logOverLimit;
                farm.ConnectionLimitsEnforceAdministrators = enforceAdmins;
            }
        }
        #endregion
        #region LoadConnectionAccessControls
        /// <summary>
        /// Translates the two web access flags back into a ConnectionAccessControls value through
        /// ToConnectionAccessControl.
        /// </summary>
        private void LoadConnectionAccessControls(XAFarmConfiguration farm)
        {
            bool requireTicket, requireMalibu;

            if (Handler.CheckImaError(ImaInterop.MFSrv.GetWebAccessSettings(false, out requireTicket, out requireMalibu), LocalizedStrings.ErrorReadingFarmConfiguration, "GetWebAccessSettings", null))
            {
                farm.ConnectionAccessControls = ToConnectionAccessControl(requireTicket, requireMalibu);
            }
        }
        /// <summary>
        /// Inverse of the mapping in SaveConnectionAccessControls: neither flag gives
        /// AllowAnyConnection, both give AllowMultipleTypes, and requireTicket alone gives
        /// AllowOneTypeOnly. requireMalibu alone, which SaveConnectionAccessControls never
        /// produces, gives None.
        /// </summary>
        private static ConnectionAccessControls ToConnectionAccessControl(Boolean requireTicket, Boolean requireMalibu)
        {
            if (!requireTicket && !requireMalibu)
            {
                return ConnectionAccessControls.AllowAnyConnection;
            }
            if (requireTicket)
            {
                if (requireMalibu)
                {
                    return ConnectionAccessControls.AllowMultipleTypes;
                }
            }
            if (requireTicket)
            {
                return ConnectionAccessControls.AllowOneTypeOnly;
            }
            return ConnectionAccessControls.None;
        }
        #endregion
        #endregion
    }
}
