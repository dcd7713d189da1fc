/*
 * Builds a SignalBus connection from MultiplexingConnectionParameters, the multiplexing
 * counterpart of IConnectionFactory.
 */
using Obrotro.CloudServices.SignalBus.Client;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public interface IMultiplexingConnectionFactory
    {
        ISignalBusConnection CreateConnection(MultiplexingConnectionParameters parameters);
    }
}
