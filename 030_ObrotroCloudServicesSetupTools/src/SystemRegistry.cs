using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;

using static System.Environment;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Defines registry locations used by Obrotro products.
    /// </summary>
    public static class SystemRegistry
    {
        /// <remarks>
        /// This is the Local Machine hive in the 32-bit view on 32-bit operating systems; or the 64-bit view on
        /// 64-bit operating systems.
        /// </remarks>
        private static readonly RegistryView NativeView = Is64BitOperatingSystem
            ? RegistryView.Registry64
            : RegistryView.Registry32;

        /// <summary>
        /// Every location uses NativeView, so a 32-bit process on a 64-bit OS still reads the
        /// 64-bit keys rather than the redirected ones. The empty name for LocalMachine makes
        /// OpenRegistryKey return the hive's base key itself.
        /// </summary>
        private static readonly IDictionary<RegistryLocation, RegistryLocationDescriptor> LocationMap =
            new Dictionary<RegistryLocation, RegistryLocationDescriptor>
            {
                [RegistryLocation.Debug] = new RegistryLocationDescriptor(
                    RegistryHive.LocalMachine,
                    NativeView,
                    @"Software\Obrotro\CloudServicesDebug"),
                [RegistryLocation.Install] = new RegistryLocationDescriptor(
                    RegistryHive.LocalMachine,
                    NativeView,
                    @"Software\Obrotro\CloudServices\Install"),
                [RegistryLocation.AgentFoundation] = new RegistryLocationDescriptor(
                    RegistryHive.LocalMachine,
                    NativeView,
                    @"Software\Obrotro\CloudServices\AgentFoundation"),
                [RegistryLocation.Demo] = new RegistryLocationDescriptor(
                    RegistryHive.LocalMachine,
                    NativeView,
                    @"Software\Obrotro\CloudServices\EdgeServiceDemo"),
                [RegistryLocation.LocalMachine] = new RegistryLocationDescriptor(
                    RegistryHive.LocalMachine,
                    NativeView,
                    string.Empty)
            };

        /// <summary>
        /// Only backslashes are trimmed from each name part, so surrounding spaces stay part of the
        /// key name.
        /// </summary>
        private static readonly char[] KeyNameTrimChars = {'\\'};

        private const RegistryHive LocalMachineHive = RegistryHive.LocalMachine;

        /// <summary>
        /// Provides the ability to open the registry root of a predefined location used by Obrotro products.
        /// </summary>
        /// <param name="location"><see cref="RegistryLocation"/> to open.</param>
        /// <returns>A <see cref="RegistryKey"/> representing the location.</returns>
        public static RegistryKey OpenRegistryKey(RegistryLocation location)
        {
            // An enum value without an entry in LocationMap makes this indexer throw
            // KeyNotFoundException rather than return null.
            var locationDescriptor = LocationMap[location];

            return OpenRegistryKey(
                locationDescriptor.Hive,
                locationDescriptor.View,
                locationDescriptor.Name);
        }

        /// <summary>
        /// Provides the ability to open a specific registry key in a predefined location used by Obrotro products.
        /// </summary>
        /// <param name="location"><see cref="RegistryLocation"/> containing the key to open.</param>
        /// <param name="keyName">Key name to open.</param>
        /// <returns>A <see cref="RegistryKey"/> representing the specified key in the location.</returns>
        /// <remarks><paramref name="keyName"/> may include sub-keys, delimited using backslashes (\).</remarks>
        public static RegistryKey OpenRegistryKey(RegistryLocation location, string keyName)
        {
            // Here the location name and keyName are both passed as separate parts, so a leading
            // or trailing backslash on either is trimmed before they are joined. For example,
            // "Install" with "\Sub\" opens "Software\Obrotro\CloudServices\Install\Sub".
            var locationDescriptor = LocationMap[location];

            return OpenRegistryKey(
                locationDescriptor.Hive,
                locationDescriptor.View,
                locationDescriptor.Name,
                keyName);
        }

        /// <summary>
        /// Returns the connector's EdgeServerId from the AgentFoundation key, or a new identifier when none is stored yet.
        /// </summary>
        public static string GetOrCreateEdgeServerId()
        {
            var edgeServerId = GetAgentFoundationValue("EdgeServerId");

            return string.IsNullOrEmpty(edgeServerId) ? System.Guid.NewGuid().ToString() : edgeServerId;
        }

        /// <summary>
        /// Returns the ServiceAddressFormat stored in the AgentFoundation key, or an empty string.
        /// </summary>
        public static string GetServiceAddressFormat()
        {
            return GetAgentFoundationValue("ServiceAddressFormat") ?? string.Empty;
        }

        private static string GetAgentFoundationValue(string valueName)
        {
            using (var key = OpenRegistryKey(RegistryLocation.AgentFoundation))
            {
                return key?.GetValue(valueName) as string;
            }
        }

        /// <summary>
        /// Opens a registry key in the specified hive and view.
        /// </summary>
        /// <param name="hive">Registry hive to scope the key name.</param>
        /// <param name="view">Registry view to open the key in.</param>
        /// <param name="keyNames">Optional Registry key name(s).</param>
        /// <returns>A <see cref="RegistryKey"/> representing the specified key.</returns>
        /// <remarks><paramref name="keyNames"/> may include name components delimited using backslashes (\).</remarks>
        private static RegistryKey OpenRegistryKey(RegistryHive hive, RegistryView view, params string[] keyNames)
        {
            // Sanitise the specified key names to exclude null and empty strings, and leading or trailing backslashes.
            // The remaining names are joined using backslashes, as used by the underlying Windows API.
            var sanitisedKeyName = string.Join(
                @"\",
                keyNames.Where(s => !string.IsNullOrEmpty(s))
                    .Select(s => s.Trim(KeyNameTrimChars))
                    .Where(s => !string.IsNullOrEmpty(s)));

            // An empty, or null, key name indicates the base key was requested, rather than a sub-key.
            // Return the base key, scoped to the selected view.
            if (string.IsNullOrEmpty(sanitisedKeyName))
            {
                // The caller owns the returned base key and must dispose it.
                return RegistryKey.OpenBaseKey(hive, view);
            }

            // A specific key name was requested.
            // Open the key, via the base key scoped to the selected view and relativise it to the specified key name.
            using (var rootKey = RegistryKey.OpenBaseKey(hive, view))
            {
                // The returned sub-key is a separate handle that stays valid after rootKey is
                // disposed. It is opened read-only, and it is null when the key does not exist, so
                // callers must check for null before use.
                return rootKey.OpenSubKey(sanitisedKeyName);
            }
        }

        /// <summary>
        /// Describes the registry hive and view for each registry location, and defines
        /// the relative location, used by Obrotro products.
        /// </summary>
        private sealed class RegistryLocationDescriptor
        {
            /// <summary>
            /// Name is stored as given and is not sanitised here. Trimming and empty handling
            /// happen only when the key is opened.
            /// </summary>
            public RegistryLocationDescriptor(RegistryHive hive, RegistryView view, string name)
            {
                Hive = hive;
                View = view;
                Name = name;
            }

            /// <summary>The registry hive for the location.</summary>
            public RegistryHive Hive { get; }

            /// <summary>The registry view for the location.</summary>
            public RegistryView View { get; }

            /// <summary>The relative location name.</summary>
            /// <remarks>This may be an empty string, for the base key.</remarks>
            public string Name { get; }
        }
    }
}
