/*
 * Instance wrapper that forwards registry reads and writes to the static RegistryHelper, so
 * RebootLimitCheck can be given a substitute IRegistryHelperWrapper.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    public class RegistryHelperWrapper : IRegistryHelperWrapper
    {
        /// <summary>
        /// Subkey path relative to whichever hive the caller passes; RebootLimitCheck reads it
        /// under LocalMachine.
        /// </summary>
        public string AgentFoundationRegistry => "SOFTWARE\\Obrotro\\CloudServices\\AgentFoundation";

        public RegistryResult GetValue(RegistryHive hive, string key, string name, IRegistry registry = null)
        {
            return RegistryHelper.GetValue(hive, key, name, registry);
        }

        public RegistryResult SetValue(RegistryHive hive, string key, string name, RegistryValueKind valueKind, object value, IRegistry registry = null)
        {
            return RegistryHelper.SetValue(hive, key, name, valueKind, value, registry);
        }
    }
}
