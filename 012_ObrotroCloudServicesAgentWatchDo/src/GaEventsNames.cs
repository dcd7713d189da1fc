/*
 * Settable static event-name strings. CloudConnectivityCheckState and UpgradeStatus carry a {0}
 * composite-format placeholder that the caller fills in.
 */
namespace Obrotro.CloudServices.AgentWatchDog
{
    public class GaEventsNames
    {
        public static string CloudConnectivityCheckUser { get; set; } =
            "Cloud Connectivity Check Initiated";

        public static string CloudConnectivityCheckState { get; set; } =
            "Cloud Connectivity Check {0}";

        public static string CloudConnectivityCheckTiming { get; set; } =
            "Timing: Cloud Connectivity Check";

        public static string UpgradeStatus { get; set; } = "Upgrade Status {0}";
    }
}
