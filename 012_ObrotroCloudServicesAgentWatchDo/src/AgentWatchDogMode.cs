/*
 * Run mode passed to endpoint startup; Normal is the zero default value.
 */
namespace Obrotro.CloudServices.AgentWatchDog
{
    public enum AgentWatchDogMode
    {
        Normal,
        DisableWcfEndpoints,
    }
}
