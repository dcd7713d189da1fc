/*
 * Pairs a service path and a message with a bool status that reads false until assigned.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerRecreateServiceHostResultModel
    {
        public string ServicePath { get; set; }

        public bool Status { get; set; }

        public string Message { get; set; }
    }
}
