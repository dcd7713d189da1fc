/*
 * Holds one timestamped event message and its success flag for display.
 */
namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages.NewUI
{
    public struct EventItem
    {
        public string Message { get; set; }

        public bool IsSuccess { get; set; }
    }
}
