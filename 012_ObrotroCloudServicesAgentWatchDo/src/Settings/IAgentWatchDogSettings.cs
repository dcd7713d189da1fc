/*
 * Watchdog settings built on the shared cached common settings: messaging address and resource
 * location, status check intervals, maintenance wait, log queue details, installed component
 * versions, the agent process list, reboot and uninstall bookkeeping and signing keys. Most values
 * are read-only, while EnabledState, the reboot and delete-received fields and the authentication
 * signing key are settable so the watchdog can record state. InitAsync and RunAsync are the
 * asynchronous entry points, RunAsync taking the secure settings.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentHub.ApiClient;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.Settings
{
    public interface IAgentWatchDogSettings : ICommonSettingsWithCache
    {
        string ResourceLocationId { get; }
        string MessagingAddress { get; }
        /// <summary>
        /// Delay before the first status check, then the gap between later ones.
        /// </summary>
        TimeSpan IntervalBeforeFirstStatusCheck { get; }
        TimeSpan IntervalBeforeNextStatusCheck { get; }
        int MaxMaintenanceWaitTimeMinutes { get; }
        string GetSignedKey(string url);
        AgentWatchDogEnabled EnabledState { get; set; }
        string LogQueueConnectionString { get; }
        string LogQueueName { get; }
        IEnumerable<AgentProcessModel> GetAgentProcessList { get; }
        string BootstrapperVersion { get; }
        string ComponentsVersion { get; }
        string PrerequisitesVersion { get; }
        int RebootMessageTimeoutSeconds { get; }
        /// <summary>
        /// Reboot time, message id and reason are nullable, so null means none is recorded.
        /// </summary>
        DateTime? RebootDateTime { get; set; }
        DateTime? DeleteReceived { get; set; }
        TimeSpan UninstallWait { get; }
        Guid? RebootMessageId { get; set; }
        RebootReason? RebootReason { get; set; }
        bool AutoRebootDisabled { get; }
        string AuthenticationSigningKey { get; set; }
        bool NewInstallingSomethingDisabled { get; }
        /// <summary>
        /// Whether the local message broker carries the providers' SignalBus traffic.
        /// </summary>
        bool IsMessageBrokerEnabled { get; }


        Task InitAsync(CancellationToken cancellation);
        Task RunAsync(ISecureSettings secureSettings, CancellationToken cancellation);
    }
}
