/*
 * Builds a LoggerSettings from a new registry settings reader and an enum-keyed updating cache.
 * The cache takes MinimumPollSeconds from LoggingSettings and is tied to the given token. No cloud
 * configuration is passed, so LoggerSettings creates its own.
 */
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache;

namespace Obrotro.CloudServices.AgentLogger.Common.Settings;

public static class SettingsFactory
{
    public static ILoggerSettings CreateSettings(ILogContext logContext, CancellationToken cancellation)
    {
        var registrySettings = new Obrotro.CloudServices.AgentFoundation.Common.Registry.Settings(logContext);
        var updatingCache = new UpdatingCache<System.Enum, Setting>(new UpdatingCacheSettings
        {
            MinimumPollSeconds = LoggingSettings.MinimumPollSeconds
        }, cancellation);
        return new LoggerSettings(logContext, registrySettings, updatingCache);
    }
}
