using System.IO.Pipes;

namespace Obrotro.CloudServices.SignalBus.Client.Pipe
{
    /// <summary>
    /// A publisher stream without an explicit ACL; only the current user may connect to it
    /// </summary>
    public class UnsecuredListenStreamFactory : IListenStreamFactory
    {
        public NamedPipeServerStream Create(string pipeName)
        {
            return new NamedPipeServerStream(pipeName, 
                PipeDirection.InOut, 
                1, 
                PipeStreamExtensions.TransmissionMode,
                PipeOptions.Asynchronous | PipeOptions.CurrentUserOnly);
        }
    }
}
