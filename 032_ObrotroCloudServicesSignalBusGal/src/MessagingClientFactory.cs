/*
 * Creates a messaging server client for a geo URL by reducing it to its base address and passing
 * that string to the supplied function. Geo URLs on the same scheme, host and port therefore
 * produce the same argument.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class MessagingClientFactory : IMessagingClientFactory
    {
        private Func<string, IMessagingServerClient> _innerFunc;

        public MessagingClientFactory(Func<string, IMessagingServerClient> createMessagingClientFunc)
        {
            this._innerFunc = createMessagingClientFunc;
        }

        /// <summary>
        /// Path and query of the geo URL never reach the supplied function.
        /// </summary>
        public IMessagingServerClient Create(MessagingGeoConnectUrl messagingGeoConnectUrl)
        {
            var resolver = new MessagingAddressResolver(messagingGeoConnectUrl);
            var baseUri = resolver.GetBaseUrl();

            return _innerFunc(baseUri);
        }

        public static MessagingClientFactory Wrap(Func<string, IMessagingServerClient> innerFunc)
        {
            return new MessagingClientFactory(innerFunc);
        }
    }
}
