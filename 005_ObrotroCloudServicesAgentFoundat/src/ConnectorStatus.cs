/*
 * Reports whether the connector is in maintenance by reading local settings through an optional
 * injected registry. No channel call is involved.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public sealed class ConnectorStatus : IConnectorStatus
    {
        private readonly IRegistry _registry;

        public ConnectorStatus(IRegistry registry = null)
        {
            _registry = registry;
        }

        /// <summary>
        /// A new Settings is built on every read, so each access reflects the registry at that
        /// moment.
        /// </summary>
        public bool InMaintenance => new Settings(null, _registry).InMaintenance;
    }
}
