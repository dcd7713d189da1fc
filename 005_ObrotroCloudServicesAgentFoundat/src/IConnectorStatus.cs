/*
 * Reports whether the connector is currently in maintenance.
 */
namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public interface IConnectorStatus
    {
        bool InMaintenance { get; }
    }
}
