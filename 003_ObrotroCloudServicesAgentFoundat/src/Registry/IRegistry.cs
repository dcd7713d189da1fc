/*
 * Abstracts the registry root: it opens a base key for a hive and view, or hands out the five
 * standard hives as IRegistryKey wrappers.
 */
using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    public interface IRegistry
    {
        IRegistryKey OpenBaseKey(RegistryHive hive, RegistryView view);

        IRegistryKey LocalMachine { get; }

        IRegistryKey ClassesRoot { get; }

        IRegistryKey CurrentConfig { get; }

        IRegistryKey CurrentUser { get; }

        IRegistryKey Users { get; }
    }
}
