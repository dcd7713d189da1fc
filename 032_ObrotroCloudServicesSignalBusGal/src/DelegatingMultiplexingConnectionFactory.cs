/*
 * Adapts a delegate to IMultiplexingConnectionFactory. Each CreateConnection call forwards the
 * parameters unchanged to the stored function.
 */
using System;
using Obrotro.CloudServices.SignalBus.Client;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class DelegatingMultiplexingConnectionFactory : IMultiplexingConnectionFactory
    {
        private readonly Func<MultiplexingConnectionParameters, ISignalBusConnection> _innerFunc;

        public DelegatingMultiplexingConnectionFactory(Func<MultiplexingConnectionParameters, ISignalBusConnection> innerFunc)
        {
            _innerFunc = innerFunc ?? throw new ArgumentNullException(nameof(innerFunc));
        }

        public ISignalBusConnection CreateConnection(MultiplexingConnectionParameters parameters)
        {
            // Called again on every request; the delegate decides whether connections are new or
            // reused.
            return _innerFunc(parameters);
        }

        public static DelegatingMultiplexingConnectionFactory Wrap(Func<MultiplexingConnectionParameters, ISignalBusConnection> innerFunc)
        {
            return new DelegatingMultiplexingConnectionFactory(innerFunc);
        }
    }
}
