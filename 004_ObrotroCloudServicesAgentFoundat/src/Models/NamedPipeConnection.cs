using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.NamedPipe.Models
{
    /// <summary>
    /// The two pipes between a client and the server: RequestPipe carries this side's requests and their replies,
    /// ListenPipe the other side's requests.
    /// </summary>
    public sealed class NamedPipeConnection : IDisposable
    {
        public string ConnectionId { get; set; }

        public NamedPipe RequestPipe { get; set; }

        public NamedPipe ListenPipe { get; set; }

        public bool IsConnected => RequestPipe?.Stream.IsConnected == true && ListenPipe?.Stream.IsConnected == true;

        public void Dispose()
        {
            RequestPipe?.Dispose();
            ListenPipe?.Dispose();
        }
    }
}
