using System;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;

namespace Obrotro.CloudServices.AgentFoundation.Common.Clients
{
    /// <summary>
    /// Paths use the colon-separated "hive:key:subkey" form that RegistryClient parses.
    /// </summary>
    public interface IRegistryClient : IDisposable
    {
        CommunicationState CommunicationState { get; }
        RegistryProviderResponse CreateRegistryKey(string path);
        RegistryProviderResponse SetRegistryKeyValue(string path, string valueName, RegistryValueType valueType,
            string value);

        RegistryProviderResponse DeleteRegistryKey(string path);
        RegistryProviderResponse DeleteRegistryValue(string path, string valueName);
    }

    /// <summary>
    /// The value names of this enum do not line up with RegistryValueKind, so it is mapped
    /// explicitly by ConvertToRegistryValueKind. Adding a member also needs a case there, or the
    /// value is sent as Unknown.
    /// </summary>
    public enum RegistryValueType
    {
        /// <summary>
        /// A 32-bit number.
        /// </summary>
        Dword,
        /// <summary>
        /// A null-terminated string. This will be either a Unicode or an ANSI string, depending on whether you use the Unicode or ANSI functions.
        /// </summary>
        String,
        /// <summary>
        /// Un-expanded environment variable string (REG_EXPAND_SZ).
        /// </summary>
        ExpandedString,
        /// <summary>
        /// Array of null-terminated strings, terminated by two null characters.
        /// </summary>
        MultiString,
        /// <summary>
        /// Binary data in any form
        /// </summary>
        Binary,
        /// <summary>
        /// A 64-bit number
        /// </summary>
        Qword,
    }
}
