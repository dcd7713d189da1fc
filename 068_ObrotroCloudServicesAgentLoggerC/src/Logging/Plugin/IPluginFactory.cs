using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Plugin
{
    /// <summary>
    /// Source of the plugins used for plugin logging.
    /// </summary>
    public interface IPluginFactory
    {
        /// <summary>
        /// Gets all available plugins.
        /// </summary>
        /// <returns>Collection of plugin objects.</returns>
        IEnumerable<IPlugin> GetPlugins();
    }
}
