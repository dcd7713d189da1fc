/*
 * Upgrade progress states; Upgrading is 0, so an unset field reads as Upgrading.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public enum UpgradingStatus
    {
        Upgrading = 0,
        Upgraded,
        Rebooting,
        Rebooted,
        Failed,
        Scheduled,
        OnHold
    }
}
