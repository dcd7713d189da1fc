/*
 * Creates a messaging server client for a given geo connect URL.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public interface IMessagingClientFactory
    {
        IMessagingServerClient Create(MessagingGeoConnectUrl messagingGeoConnectUrl);
    }
}
