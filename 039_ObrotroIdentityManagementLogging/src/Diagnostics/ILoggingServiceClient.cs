using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.IdentityManagement.Logging.Diagnostics
{
    /// <summary>
    /// Manages send data to logging service.
    /// </summary>
    public interface ILoggingServiceClient
    {
        /// <summary>
        /// Sends data to logging service.
        /// </summary>
        /// <param name="content">Data to be sent.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>True if data is successfully sent, otherwise false.</returns>
        Task<bool> SendAsync(string content, CancellationToken cancellationToken);
    }
}
