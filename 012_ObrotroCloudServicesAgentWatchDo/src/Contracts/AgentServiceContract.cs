using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentFoundation.Contracts
{
    /// <summary>
    /// A remote command and its reply as they travel over SignalBus, serialised as JSON: the command name in Type and its
    /// argument or result, itself JSON, in Payload.
    /// </summary>
    public sealed class Message
    {
        public string Id { get; set; }

        public string Type { get; set; }

        public string Payload { get; set; }
    }

    /// <summary>
    /// Runs a remote command received over SignalBus and returns the reply to send back.
    /// </summary>
    public interface IAgentService
    {
        Task<Message> Send(Message message, string transactionId);
    }
}
