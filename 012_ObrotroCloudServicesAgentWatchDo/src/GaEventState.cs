/*
 * Two settable static strings naming an outcome: Success and Failed.
 */
namespace Obrotro.CloudServices.AgentWatchDog
{
    public class GaEventState
    {
        public static string Success { get; set; } = "Success";

        public static string Failed { get; set; } = "Failed";
    }
}
