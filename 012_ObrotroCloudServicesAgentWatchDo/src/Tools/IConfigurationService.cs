/*
 * Reports whether the maintenance lock can currently be taken.
 */
namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public interface IConfigurationService
    {
        bool CanGrabMaintenanceLock();
    }
}
