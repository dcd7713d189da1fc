/*
 * Extends the logging settings with the log queue's connection string and name. Both are fetched
 * from a cloud configuration object through WcfRetry.Do on every call, and nothing is stored here.
 * When no configuration is passed in, a CloudConfiguration is created. Dispose disposes whichever
 * one is held, including one supplied by the caller.
 */
using System;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.AgentFoundation.Common.UpdatingCache;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using Obrotro.CloudServices.AgentLogger.Common;

namespace Obrotro.CloudServices.AgentLogger.Common.Settings;

public interface ILoggerSettings : ILoggingSettings
{
    string LogQueueConnectionString();

    string LogQueueName();
}

public sealed class LoggerSettings : LoggingSettings, ILoggerSettings, IDisposable
{
    private readonly ICloudConfiguration _cloudConfiguration;

    /// <summary>
    /// Registry settings come before the cache here, unlike the base constructor's order.
    /// </summary>
    public LoggerSettings(ILogContext logContext, ISettings registrySettings, IUpdatingCache<Enum, Setting> updatingCache,
        ICloudConfiguration cloudConfiguration = null)
        : base(logContext, updatingCache, registrySettings)
    {
        _cloudConfiguration = cloudConfiguration ?? new CloudConfiguration();
    }

    public string LogQueueConnectionString()
    {
        return WcfRetry.Do(() => _cloudConfiguration.GetLogQueueConnectionString());
    }

    public string LogQueueName()
    {
        return WcfRetry.Do(() => _cloudConfiguration.GetLogQueueName());
    }

    public void Dispose()
    {
        _cloudConfiguration?.Dispose();
    }
}
