/*
 * Holds a single messaging connect address as a settable property.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public class ConnectionUrlResult
    {
        public string MessagingConnectUrl { get; set; }
    }
}
