using Obrotro.CloudServices.AgentLogger.Common.Plugin;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    /// <summary>
    /// A source of log files, with the formatter that turns its entries into logger lines.
    /// </summary>
    public class Plugin : IPlugin
    {
        /// <param name="isUploadable">False when the files are only to be removed, not read and uploaded.</param>
        public Plugin(string pluginName, IPluginLogFileDataAccess pluginLogFileDataAccess, IPluginLogFormatter pluginLogFormatter, bool isUploadable = true)
        {
            PluginName = pluginName;
            PluginLogFileDataAccess = pluginLogFileDataAccess;
            PluginLogFormatter = pluginLogFormatter;
            IsUploadable = isUploadable;
        }

        public string PluginName { get; }

        public bool IsUploadable { get; }

        public IPluginLogFileDataAccess PluginLogFileDataAccess { get; }

        public IPluginLogFormatter PluginLogFormatter { get; }
    }
}
