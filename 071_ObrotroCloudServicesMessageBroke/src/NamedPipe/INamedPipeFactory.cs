/*
 * Creates pipe endpoints by name. Only the server side takes PipeSecurity access settings.
 */
using System.IO.Pipes;

namespace Obrotro.CloudServices.MessageBroker.NamedPipe
{
    public interface INamedPipeFactory
    {
        INamedPipe CreateClient(string pipeName);
        INamedPipe CreateServer(string pipeName, PipeSecurity pipeSecurity);
    }
}
