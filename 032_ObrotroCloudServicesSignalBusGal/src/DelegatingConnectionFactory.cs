/*
 * Adapts a delegate to IConnectionFactory, so any function from ConnectionParameters to a
 * connection can serve as the factory.
 */
using System;
using Obrotro.CloudServices.SignalBus.Client;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class DelegatingConnectionFactory : IConnectionFactory
    {
        private readonly Func<ConnectionParameters, ISignalBusConnection> _innerFunc;

        public DelegatingConnectionFactory(Func<ConnectionParameters, ISignalBusConnection> innerFunc)
        {
            if (innerFunc == null)
            {
                throw new ArgumentNullException(nameof(innerFunc));
            }

            this._innerFunc = innerFunc;
        }

        /// <summary>
        /// Each call invokes the delegate again. Whether a new or shared connection comes back
        /// depends entirely on the supplied function.
        /// </summary>
        public ISignalBusConnection CreateConnection(ConnectionParameters parameters)
        {
            return this._innerFunc(parameters);
        }

        public static DelegatingConnectionFactory Wrap(Func<ConnectionParameters, ISignalBusConnection> innerFunc)
        {
            return new DelegatingConnectionFactory(innerFunc);
        }
    }
}
