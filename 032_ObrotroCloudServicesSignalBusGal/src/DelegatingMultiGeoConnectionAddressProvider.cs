/*
 * Adapts a delegate to IMultiGeoConnectionAddressProvider. Each request calls the stored function
 * with the caller's token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class DelegatingMultiGeoConnectionAddressProvider : IMultiGeoConnectionAddressProvider
    {
        private readonly Func<CancellationToken, Task<ConnectUrl2Response>> _innerFunc;

        public DelegatingMultiGeoConnectionAddressProvider(Func<CancellationToken, Task<ConnectUrl2Response>> innerFunc)
        {
            _innerFunc = innerFunc ?? throw new ArgumentNullException(nameof(innerFunc));
        }

        public Task<ConnectUrl2Response> GetConnectionAddressAsync(CancellationToken cancellationToken)
        {
            return _innerFunc(cancellationToken);
        }

        public static DelegatingMultiGeoConnectionAddressProvider Wrap(Func<ConnectUrl2Response> innerFunc)
        {
            // The synchronous function runs on every request and ignores the token. Its exceptions
            // surface directly from GetConnectionAddressAsync instead of through the task.
            return Wrap(_ => Task.FromResult(innerFunc()));
        }

        public static DelegatingMultiGeoConnectionAddressProvider Wrap(Func<CancellationToken, Task<ConnectUrl2Response>> innerFunc)
        {
            return new DelegatingMultiGeoConnectionAddressProvider(innerFunc);
        }
    }
}
