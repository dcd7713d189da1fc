/*
 * Creates a named pipe server stream for a given pipe name.
 */
using System.IO.Pipes;

namespace Obrotro.CloudServices.SignalBus.Client.Pipe
{
    public interface IListenStreamFactory
    {
        NamedPipeServerStream Create(string pipeName);
    }
}
