/*
 * Builds a LoggingSettings from a new registry settings reader and a new enum-keyed updating
 * cache. The cache gets MinimumPollSeconds from LoggingSettings and the caller's cancellation
 * token. The log context goes to both the registry settings and the result.
 */
using System;
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache;

namespace Obrotro.CloudServices.AgentLogger.Common;

public static class LoggingSettingsFactory
{
    public static ILoggingSettings CreateSettings(ILogContext logContext, CancellationToken cancellation)
    {
        var registrySettings = new Obrotro.CloudServices.AgentFoundation.Common.Registry.Settings(logContext);
        var updatingCache = new UpdatingCache<Enum, Setting>(
            new UpdatingCacheSettings { MinimumPollSeconds = LoggingSettings.MinimumPollSeconds }, cancellation);
        return new LoggingSettings(logContext, updatingCache, registrySettings);
    }
}
