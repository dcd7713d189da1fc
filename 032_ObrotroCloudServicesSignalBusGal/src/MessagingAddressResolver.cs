using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    /// <summary>
    /// Reduces a messaging address to its scheme, host and port.
    /// </summary>
    public class MessagingAddressResolver
    {
        private readonly Uri _uri;

        public MessagingAddressResolver(MessagingGeoConnectUrl messagingGeoConnectUrl)
        {
            // Throws UriFormatException for a relative or malformed address.
            _uri = new Uri(messagingGeoConnectUrl.MessagingConnectUrl);
        }

        public MessagingAddressResolver(string url)
        {
            _uri = new Uri(url);
        }

        public string GetBaseUrl()
        {
            return _uri.GetLeftPart(UriPartial.Authority);
        }
    }
}
