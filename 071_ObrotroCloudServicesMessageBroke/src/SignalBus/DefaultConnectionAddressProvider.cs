/*
 * Supplies the signal bus address by reading SignalBusUri from the configuration manager on each
 * call, so the next request sees a refreshed address.
 */
using Obrotro.CloudServices.MessageBroker.Interfaces;

namespace Obrotro.CloudServices.MessageBroker.SignalBus
{
    public class DefaultConnectionAddressProvider : IConnectionAddressProvider
    {
        private readonly IConfigurationManager _configurationManager;

        public DefaultConnectionAddressProvider(IConfigurationManager configurationManager)
        {
            _configurationManager = configurationManager;
        }

        public string GetConnectionAddress() => _configurationManager.SignalBusUri;
    }
}
