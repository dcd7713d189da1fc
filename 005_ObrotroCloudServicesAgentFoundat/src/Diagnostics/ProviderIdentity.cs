/*
 * Resolves a product name and version by finding the installed product whose upgrade code matches,
 * searching the Windows Uninstall registry keys in both the 64-bit and the 32-bit view. On a match
 * with an install source, the name is the first .msi file name in that folder and the version is
 * DisplayVersion. Otherwise the default name is used, with whatever version was found, possibly
 * null. Directory and registry access go through interfaces, and real implementations are created
 * when none are given. Every lookup failure is absorbed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.CloudServices.AgentFoundation.Common.MsiProducts;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics.Helpers;
using Microsoft.Win32;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics
{
    public sealed class ProviderIdentity : IProviderIdentity
    {
        private readonly IDirectory _directory;
        private readonly IRegistry _registry;

        public string Name { get; private set; }
        public string Version { get; private set; }

        /// <summary>
        /// Leaves Name and Version null; only the other constructor resolves them.
        /// </summary>
        public ProviderIdentity()
        {
        }

        /// <summary>
        /// All resolution happens here; the instance returned by GetProviderIdentityFromMsi is this
        /// object, and the return value is discarded.
        /// </summary>
        public ProviderIdentity(string upgradeCode, string defaultName, IDirectory directory = null, IRegistry registry = null)
        {
            _directory = directory;
            _registry = registry;
            GetProviderIdentityFromMsi(upgradeCode, defaultName);
        }

        private ProviderIdentity GetProviderIdentityFromMsi(string upgradeCode, string defaultName)
        {
            var (productVersion, installLocation) = FindProductByUpgradeCode(upgradeCode);

            if (string.IsNullOrEmpty(installLocation))
            {
                return DefaultProviderIdentity(defaultName, productVersion);
            }
            // A missing or unreadable folder throws and also falls back to the default name, still
            // keeping the registry version.
            try
            {
                var directory = _directory ?? new DirectoryWrapper();
                // Only the top level is searched, and the first file enumerated wins; a folder
                // holding Agent.msi gives the name "Agent".
                var file = directory.EnumerateFiles(installLocation, "*.msi", SearchOption.TopDirectoryOnly)?.FirstOrDefault();

                if (file == null)
                {
                    return DefaultProviderIdentity(defaultName, productVersion);
                }

                Name = Path.GetFileNameWithoutExtension(file);
                Version = productVersion;
                return this;
            }
            catch (Exception)
            {
                //swallow all exceptions..use default identity
                return DefaultProviderIdentity(defaultName, productVersion);
            }
        }

        private ProviderIdentity DefaultProviderIdentity(string name, string version)
        {
            Name = name;
            Version = version;
            return this;
        }

        /// <summary>
        /// Returns (null, null) if the upgrade code is not a GUID, if no product matches, or if
        /// anything in the search throws; the search stops at the first match.
        /// </summary>
        private (string productVersion, string productLocation) FindProductByUpgradeCode(string upgradeCode)
        {
            try
            {
                var productCode = Guid.Parse(upgradeCode);

                // Bundle entries give their upgrade code as the first string of BundleUpgradeCode;
                // other entries resolve it through MsiProductsHelper from the product code, which
                // is the key name after its last backslash.
                var prod = GetProductKeys()
                    .Select(subKey => new
                    {
                        DisplayVersion = subKey.GetValue("DisplayVersion")?.ToString(),
                        InstallSource = subKey.GetValue("InstallSource")?.ToString(),
                        UpgradeCode = subKey.GetValue("BundleUpgradeCode") != null
                            ? (Guid?)Guid.Parse(((string[])subKey.GetValue("BundleUpgradeCode"))[0])
                            : MsiProductsHelper.GetUpgradeCode(Guid.Parse(subKey.Name.Split('\\').Last()))
                    })
                    .FirstOrDefault(p => p.UpgradeCode == productCode);

                return (prod?.DisplayVersion, prod?.InstallSource);
            }
            catch
            {
                return (null, null);
            }
        }

        /// <summary>
        /// Yields the GUID-named subkeys under Uninstall, first in the 64-bit view (1 &lt;&lt; 8 is
        /// RegistryView.Registry64), then in the 32-bit view (1 &lt;&lt; 9 is Registry32); a view
        /// lacking the key is skipped.
        /// </summary>
        private IEnumerable<IRegistryKey> GetProductKeys()
        {
            // Note that the registry keys for MSI installed components can be stored in both 64- and 32-bit hives on 64bit systems.
            // Here we enumerate both to be sure.
            for (var view = 8; view < 10; view++) // WindowsRegistryView 64 and 32-bit 
            {
                var registry = _registry ?? new RegistryFactory().Create();
                using (var hklm = registry.OpenBaseKey(RegistryHive.LocalMachine, (RegistryView)(1 << view)))
                using (var key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (key == null)
                    {
                        continue;
                    }

                    // Keeps only braced-GUID key names, which is what the key-name parse above
                    // depends on; each match is bounded by a one-second timeout.
                    var productKeyNames = key.GetSubKeyNames()
                        .Where(k =>
                            Regex.IsMatch(k,
                                "^\\{[A-F0-9]{8}-(?:[A-F0-9]{4}-){3}[A-F0-9]{12}\\}$",
                                RegexOptions.IgnoreCase,
                                TimeSpan.FromMilliseconds(1000)));

                    foreach (var productKeyName in productKeyNames)
                    {
                        // Each subkey is disposed when the consumer moves on, so its values must
                        // be read before advancing, as the Select above does.
                        using (var subKey = key.OpenSubKey(productKeyName))
                        {
                            yield return subKey;
                        }
                    }
                }
            }
        }
    }
}
