/*
 * Each Create call returns a new RegistryWrap as the IRegistry.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    public class RegistryFactory : IRegistryFactory
    {
        public IRegistry Create()
        {
            return new RegistryWrap();
        }
    }
}
