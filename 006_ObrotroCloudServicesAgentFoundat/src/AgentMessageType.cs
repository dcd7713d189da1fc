/*
 * Lists the kinds of agent message; Unknown is zero, so it is the default for an unset value.
 */
namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    public enum AgentMessageType
    {
        Unknown=0,
        Registration=1,
        Deregistration=2,
        StartMaintenance=3,
        StopMaintenance=4,
        Ping=5,
        CheckConnectivityTest=6,
        HealthData=7,
        Heartbeat=8
    }
}
