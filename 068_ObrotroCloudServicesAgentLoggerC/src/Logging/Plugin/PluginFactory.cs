/*
 * Builds the set of log-source plugins the logger reads from. There are nine fixed plugins, each
 * pairing a name with a file data access object and a formatter, plus one plugin per trace
 * provider and one per Serilog provider listed in the registry settings. GetPlugins creates each
 * fixed plugin on its first call and keeps it in a field, so later calls return the same
 * instances. Provider plugins are rebuilt from the settings on every call. Every plugin except
 * InstallLogs uses the CDF formatter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentLogger.Common.Plugin;
using Obrotro.CloudServices.AgentLogger.Common.Plugin.InstallLogs;
using Obrotro.CloudServices.AgentLogger.Common.Settings;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    public class PluginFactory : IPluginFactory
    {
        private readonly ILogContext _logContext;
        private readonly ILoggerSettings _settings;
        /// <summary>
        /// Lazily filled caches for the fixed plugins. Each is null until the first GetPlugins call
        /// and is reused by every later call on this factory.
        /// </summary>
        private IPlugin _xaXdCloudProxyPlugin;
        private IPlugin _cdfCaptureService;
        private IPlugin _remoteHclServer;
        private IPlugin _configSyncService;
        private IPlugin _highAvailabilityService;
        private IPlugin _netScalerCloudGateway;
        private IPlugin _connectivityCheck;
        private IPlugin _autoUpdater;
        private IPlugin _installLogs;

        /// <summary>
        /// Names of the fixed plugins. For those built on PluginLogFileDataAccess, the name is also
        /// the subdirectory under PluginLogFileLocation, and every one except XaXdCloudProxy also
        /// uses it as the file-name prefix. PluginLogManager compares PluginName with the literal
        /// "InstallLogs", so that literal must stay in step with InstallLogs here.
        /// </summary>
        public const string XaXdCloudProxy = "XaXdCloudProxy";
        public const string CdfCaptureService = "CdfCaptureService";
        public const string ConfigSyncService = "ConfigSyncService";
        public const string HighAvailabilityService = "HighAvailabilityService";
        public const string RemoteHCLServer = "RemoteHCLServer";
        public const string NetScalerCloudGateway = "NetScalerCloudGateway";
        public const string ConnectivityCheck = "ConnectivityCheck";
        public const string AutoUpdater = "AutoUpdater";
        public const string InstallLogs = "InstallLogs";

        public PluginFactory(ILogContext logContext, ILoggerSettings settings)
        {
            _logContext = logContext;
            _settings = settings;
        }

        public IEnumerable<IPlugin> GetPlugins()
        {
            _logContext.Log.Verbose("PluginFactory.GetPlugins()");

            // The ?? keeps the first instance of each fixed plugin, so its data access and
            // formatter objects are built once per factory rather than once per call.
            _xaXdCloudProxyPlugin = _xaXdCloudProxyPlugin ?? GetXaXdCloudProxyPlugin();
            _cdfCaptureService = _cdfCaptureService ?? GetCdfCaptureService();
            _remoteHclServer = _remoteHclServer ?? GetRemoteHclServer();
            _configSyncService = _configSyncService ?? GetConfigSyncServicePlugin();
            _highAvailabilityService = _highAvailabilityService ?? GetHighAvailabilityServicePlugin();
            _netScalerCloudGateway = _netScalerCloudGateway ?? GetNetScalerCloudGateway();
            _connectivityCheck = _connectivityCheck ?? GetConnectivityCheck();
            _autoUpdater = _autoUpdater ?? GetAutoUpdater();
            _installLogs = _installLogs ?? GetInstallLogs();

            // The fixed plugins come first, in this order, followed by trace-provider plugins and
            // then Serilog-provider plugins, each group in settings order.
            var plugins = new List<IPlugin>
            {
                _xaXdCloudProxyPlugin,
                _cdfCaptureService,
                _remoteHclServer,
                _configSyncService,
                _highAvailabilityService,
                _netScalerCloudGateway,
                _connectivityCheck,
                _autoUpdater,
                _installLogs
            };

            // Either provider list may be null in settings, and a null list skips that group
            // instead of reaching Select. These plugins are not cached, so they are re-read from
            // settings and rebuilt on every call.
            if (_settings.RegistrySettings.LogTraceProviders != null)
            {
                plugins.AddRange(_settings.RegistrySettings.LogTraceProviders.Select(GetLogTraceProviderPlugin).Where(logTraceProviderPlugin => logTraceProviderPlugin != null));
            }

            if (_settings.RegistrySettings.SerilogProviders != null)
            {
                plugins.AddRange(_settings.RegistrySettings.SerilogProviders.Select(GetSerilogPlugin).Where(logTraceProviderPlugin => logTraceProviderPlugin != null));
            }

            return plugins;
        }

        /// <summary>
        /// Wraps one trace-provider string as a plugin. The plugin name comes from LogFormatting's
        /// application-name mapping. The raw provider string goes to
        /// PluginLogTraceProviderFileDataAccess, which derives its own directory and file pattern
        /// from it.
        /// </summary>
        private IPlugin GetLogTraceProviderPlugin(string logTraceProvider)
        {
            _logContext.Log.Verbose("PluginFactory.GetLogTraceProviderPlugin('" + logTraceProvider + "')");

            string pluginName = LogFormatting.GetLogTraceProviderApplicationName(logTraceProvider);
            var pluginLogFileDataAccess = new PluginLogTraceProviderFileDataAccess(_logContext, logTraceProvider, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(pluginName, pluginLogFileDataAccess, pluginLogFormatter);
        }

        /// <summary>
        /// Builds a Serilog provider plugin on the generic PluginLogFileDataAccess. That class
        /// lists the files matching fileName + "*" inside the directory named pluginName.
        /// </summary>
        private IPlugin GetSerilogPlugin(string providerName)
        {
            _logContext.Log.Verbose("PluginFactory.GetSerilogPlugin('" + providerName + "')");

            string pluginName = LogFormatting.GetLogTraceProviderApplicationName(providerName);
            string logTraceFile = LogFormatting.GetLogTraceProviderLogfileName(providerName);
            // Dropping a trailing .log widens the prefix match. A log file name of "Agent.log"
            // becomes "Agent", so the search pattern "Agent*" also finds rolled files such as
            // "Agent_001.log", which "Agent.log*" would miss. Names without the suffix are left
            // unchanged.
            const string fileExtension = ".log";
            if (logTraceFile.EndsWith(fileExtension)) { logTraceFile = logTraceFile.Remove(logTraceFile.Length - fileExtension.Length); }
            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, pluginName, logTraceFile, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(pluginName, pluginLogFileDataAccess, pluginLogFormatter);
        }

        private IPlugin GetXaXdCloudProxyPlugin()
        {
            _logContext.Log.Verbose("PluginFactory.GetXaXdCloudProxyPlugin()");

            // The directory and plugin name are XaXdCloudProxy, but files are matched by the
            // different prefix XaXdProxyEventLog*.
            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, XaXdCloudProxy, "XaXdProxyEventLog", _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(XaXdCloudProxy, pluginLogFileDataAccess, pluginLogFormatter);
        }

        private IPlugin GetCdfCaptureService()
        {
            _logContext.Log.Verbose("PluginFactory.GetCdfCaptureService()");

            // This constructor takes the name only once and uses it as both the directory name and
            // the file prefix, so files match CdfCaptureService* inside the CdfCaptureService
            // directory.
            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, CdfCaptureService, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(CdfCaptureService, pluginLogFileDataAccess, pluginLogFormatter);
        }

        private IPlugin GetConfigSyncServicePlugin()
        {
            _logContext.Log.Verbose("PluginFactory.GetConfigSyncServicePlugin()");

            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, ConfigSyncService, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(ConfigSyncService, pluginLogFileDataAccess, pluginLogFormatter);
        }

        private IPlugin GetHighAvailabilityServicePlugin()
        {
            _logContext.Log.Verbose("PluginFactory.GetHighAvailabilityServicePlugin()");

            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, HighAvailabilityService, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(HighAvailabilityService, pluginLogFileDataAccess, pluginLogFormatter);
        }

        private IPlugin GetRemoteHclServer()
        {
            _logContext.Log.Verbose("PluginFactory.GetRemoteHclServer()");

            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, RemoteHCLServer, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            // The only fixed plugin built with the extra false argument to Plugin; every other
            // plugin uses the constructor without it.
            return new Plugin(RemoteHCLServer, pluginLogFileDataAccess, pluginLogFormatter, false);
        }

        private IPlugin GetNetScalerCloudGateway()
        {
            _logContext.Log.Verbose("PluginFactory.GetNetScalerCloudGateway()");

            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, NetScalerCloudGateway, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(NetScalerCloudGateway, pluginLogFileDataAccess, pluginLogFormatter);
        }

        private IPlugin GetConnectivityCheck()
        {
            _logContext.Log.Verbose("PluginFactory.GetConnectivityCheck()");

            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, ConnectivityCheck, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(ConnectivityCheck, pluginLogFileDataAccess, pluginLogFormatter);
        }

        private IPlugin GetAutoUpdater()
        {
            _logContext.Log.Verbose("PluginFactory.GetAutoUpdater()");

            var pluginLogFileDataAccess = new PluginLogFileDataAccess(_logContext, AutoUpdater, _settings);
            var pluginLogFormatter = new CdfPluginLogFormatter(_settings);

            return new Plugin(AutoUpdater, pluginLogFileDataAccess, pluginLogFormatter);
        }

        private IPlugin GetInstallLogs()
        {
            _logContext.Log.Verbose("PluginFactory.GetInstallLogs()");

            // InstallLogs is the one fixed plugin with its own data access and formatter types. It
            // also gets a Settings object built here from the log context, which happens once
            // because GetPlugins caches the result.
            var settings = new Settings(_logContext);
            var pluginLogFileDataAccess = new InstallLogsFileDataAccess(_settings, _logContext, settings);
            var pluginLogFormatter = new InstallPluginLogFormatter(_settings);

            return new Plugin(InstallLogs, pluginLogFileDataAccess, pluginLogFormatter);
        }
    }
}
