/*
 * Ping reply carrying the current date and time as a string.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class SignalBusPingReply
    {
        public string CurrentDateTime { get; set; }
    }
}
