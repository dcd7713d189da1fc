/*
 * Base set of asynchronous hooks that the agent messaging callback invokes for each notification
 * the watchdog pushes. AgentMessagingClient receives an instance and hands it to its callback
 * object. Subclasses override the hooks they support. Without overrides, a ping answers true and
 * every other hook answers null.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public class MessageNotifier
    {
        /// <summary>
        /// A true result by default tells the caller the agent is alive even when no subclass
        /// overrides this.
        /// </summary>
        public virtual Task<bool> PingNotification(CancellationToken cancellation) 
        {
            return Task.FromResult(true);
        }
        public virtual Task<StartMaintenanceResultModel> StartMaintenanceNotification(CancellationToken cancellation)
        {
            // Null means no maintenance result is reported unless a subclass provides one.
            return Task.FromResult<StartMaintenanceResultModel>(null);
        }

        public virtual Task<StopMaintenanceResultModel> StopMaintenanceNotification(CancellationToken cancellation)
        {
            return Task.FromResult<StopMaintenanceResultModel>(null);
        }

        /// <summary>
        /// Null rather than an empty list by default, so callers of these hooks must handle a null
        /// sequence.
        /// </summary>
        public virtual Task<IEnumerable<ConnectivityCheckResultModel>> CheckConnectivityTestNotification(CancellationToken cancellation)
        {
            return Task.FromResult<IEnumerable<ConnectivityCheckResultModel>>(null);
        }

        public virtual Task<IEnumerable<HealthDataResultModel>> GetHealthDataNotification(CancellationToken cancellation)
        {
            return Task.FromResult<IEnumerable<HealthDataResultModel>>(null);
        }
    }
}
