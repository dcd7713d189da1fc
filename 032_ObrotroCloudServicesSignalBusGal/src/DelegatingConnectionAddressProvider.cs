/*
 * Adapts a delegate to IConnectionAddressProvider. Each address request invokes the stored
 * function with the caller's token. The synchronous Wrap overload lifts a plain function into a
 * completed task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class DelegatingConnectionAddressProvider : IConnectionAddressProvider
    {
        private readonly Func<CancellationToken, Task<string>> _innerFunc;

        public DelegatingConnectionAddressProvider(Func<CancellationToken, Task<string>> innerFunc)
        {
            this._innerFunc = innerFunc ?? throw new ArgumentNullException(nameof(innerFunc));
        }

        public Task<string> GetConnectionAddressAsync(CancellationToken cancellationToken)
        {
            return this._innerFunc(cancellationToken);
        }

        public static DelegatingConnectionAddressProvider Wrap(Func<string> innerFunc)
        {
            // innerFunc runs on every request, not at wrap time. The token is discarded. An
            // exception from innerFunc is thrown directly from GetConnectionAddressAsync rather
            // than placed in a faulted task.
            return Wrap(_ => Task.FromResult(innerFunc()));
        }

        public static DelegatingConnectionAddressProvider Wrap(Func<CancellationToken, Task<string>> innerFunc)
        {
            return new DelegatingConnectionAddressProvider(innerFunc);
        }
    }
}
