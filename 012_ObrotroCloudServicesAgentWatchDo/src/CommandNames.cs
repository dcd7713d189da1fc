/*
 * Command name constants; nameof makes each value equal its own identifier, so Install holds
 * "Install".
 */
namespace Obrotro.CloudServices.AgentWatchDog
{
    public static class CommandNames
    {
        public const string Install = nameof(Install);
        public const string Uninstall = nameof(Uninstall);
        public const string Upgrade = nameof(Upgrade);

    }
}
