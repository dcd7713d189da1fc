/*
 * Creates client or server named pipe wrappers for a pipe name; the server form also takes the
 * pipe security to apply.
 */
using System.IO.Pipes;

namespace Obrotro.CloudServices.MessageBroker.NamedPipe
{
    public class NamedPipeFactory : INamedPipeFactory
    {
        public INamedPipe CreateClient(string pipeName)
        {
            return new ClientNamedPipe(pipeName);
        }

        public INamedPipe CreateServer(string pipeName, PipeSecurity pipeSecurity)
        {
            return new ServerNamedPipe(pipeName, pipeSecurity);
        }
    }
}
