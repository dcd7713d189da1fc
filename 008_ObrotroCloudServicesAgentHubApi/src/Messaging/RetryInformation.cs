/*
 * Pairs two integers, Count and Max, both defaulting to 0.
 */
namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class RetryInformation
    {
        public int Count { get; set; }
        public int Max { get; set; }
    }
}
