/*
 * Three-state switch for the watchdog; Unknown is the zero default value.
 */
namespace Obrotro.CloudServices.AgentWatchDog
{
    public enum AgentWatchDogEnabled
    {
        Unknown,
        Enabled,
        Disabled
    }
}
