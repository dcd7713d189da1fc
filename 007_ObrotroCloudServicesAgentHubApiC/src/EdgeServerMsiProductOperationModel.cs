/*
 * Pairs an integer exit code with a message text, with no logic.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerMsiProductOperationModel
    {
        public int ExitCode { get; set; }
        public string Message { get; set; }
    }
}
