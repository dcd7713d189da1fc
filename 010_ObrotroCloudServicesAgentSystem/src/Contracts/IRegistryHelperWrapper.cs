using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    /// <summary>
    /// The registry reads and writes that RebootLimitCheck makes, so that it can be given a replacement.
    /// </summary>
    public interface IRegistryHelperWrapper
    {
        /// <summary>
        /// HKLM key that holds the restart counters.
        /// </summary>
        string AgentFoundationRegistry { get; }

        RegistryResult GetValue(RegistryHive hive, string key, string name, IRegistry registry = null);

        RegistryResult SetValue(RegistryHive hive, string key, string name, RegistryValueKind valueKind, object value, IRegistry registry = null);
    }
}
