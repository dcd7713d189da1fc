/*
 * Declares the logging settings contract, which adds an asynchronous start with cancellation to
 * the common cached settings. It also provides a settings class that passes its log context,
 * updating cache and registry settings unchanged to its base.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache;

namespace Obrotro.CloudServices.AgentLogger.Common;

public interface ILoggingSettings : ICommonSettingsWithCache
{
    Task StartAsync(CancellationToken cancellation);
}

public class LoggingSettings : SettingsBase, ILoggingSettings
{
    /// <summary>
    /// Both settings factories copy this value into the updating cache's MinimumPollSeconds.
    /// </summary>
    public const double MinimumPollSeconds = 10.0;

    public LoggingSettings(ILogContext logContext, IUpdatingCache<Enum, Setting> updatingCache, ISettings registrySettings)
        : base(logContext, updatingCache, registrySettings)
    {
    }
}
