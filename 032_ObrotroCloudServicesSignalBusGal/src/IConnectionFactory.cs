/*
 * Builds a SignalBus connection from a ConnectionParameters object.
 */
using Obrotro.CloudServices.SignalBus.Client;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public interface IConnectionFactory
    {
        ISignalBusConnection CreateConnection(ConnectionParameters parameters);
    }
}
