/*
 * Adapts a Func<string> to ISigningKeyProvider. The delegate runs on every GetSigningKey call, so
 * the key is read each time rather than captured once.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth
{
    /// <summary>
    /// Delegating signing key provider
    /// </summary>
    internal sealed class DelegatingSigningKeyProvider : ISigningKeyProvider
    {
        private readonly Func<string> _providerFunc;

        /// <summary>
        /// Parameterized constructor.
        /// </summary>
        public DelegatingSigningKeyProvider(Func<string> providerFunc)
        {
            // A null delegate is rejected here, so GetSigningKey never has to check it.
            _providerFunc = providerFunc ?? throw new ArgumentNullException("providerFunc");
        }

        public string GetSigningKey()
        {
            return _providerFunc();
        }

        public static DelegatingSigningKeyProvider Wrap(Func<string> providerFunc)
        {
            return new DelegatingSigningKeyProvider(providerFunc);
        }
    }
}
