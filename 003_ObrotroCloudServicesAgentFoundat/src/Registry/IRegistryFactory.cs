/*
 * Creates IRegistry instances, so callers obtain a registry abstraction without constructing one
 * directly.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    public interface IRegistryFactory
    {
        IRegistry Create();
    }
}
