/*
 * Supplies a connection address as a string, synchronously and without arguments.
 */
namespace Obrotro.CloudServices.MessageBroker.Interfaces
{
    public interface IConnectionAddressProvider
    {
        string GetConnectionAddress();
    }
}
