/*
 * One plugin: its name, whether its logs are uploadable, and its log file data access and
 * formatter.
 */
using Obrotro.CloudServices.AgentLogger.Common.Plugin;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    public interface IPlugin
    {
        string PluginName { get; }

        bool IsUploadable { get; }

        IPluginLogFileDataAccess PluginLogFileDataAccess { get; }

        IPluginLogFormatter PluginLogFormatter { get; }
    }
}
