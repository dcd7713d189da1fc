/*
 * Names the performance counters to read; a member's name, as text, is the key used to look its
 * counter up.
 */
namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics
{
    public enum CounterType
    {
        CallsPerMinute5,
        CallsPerMinute60,
        AverageLatency5,
        AverageLatency60,
        MessageCount
    }
}
