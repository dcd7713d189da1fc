using System.IO.Pipes;

namespace Obrotro.CloudServices.SignalBus.Client.Pipe
{
    /// <summary>
    /// An ACL unsecured publisher stream
    /// </summary>
    public class UnsecuredListenStreamFactory : IListenStreamFactory
    {
        /// <summary>
        /// At most one instance, so only one client can connect, and no explicit pipe security is
        /// set.
        /// </summary>
        public NamedPipeServerStream Create(string pipeName)
        {
            return new NamedPipeServerStream(pipeName, 
                PipeDirection.InOut, 
                1, 
                PipeStreamExtensions.TransmissionMode,
                PipeOptions.Asynchronous);
        }
    }
}
