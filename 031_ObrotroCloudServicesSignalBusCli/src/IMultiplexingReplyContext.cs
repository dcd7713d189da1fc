using Obrotro.CloudServices.SignalBus.Client.Models;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Represents the context of a reply to a reply stream.
    /// </summary>
    public interface IMultiplexingReplyContext
    {
        /// <summary>
        /// Sends the specified message back to the reply stream.
        /// </summary>
        /// <param name="reply">The reply.</param>
        Task SendAsync(ReplyMessage reply);
    }
}
