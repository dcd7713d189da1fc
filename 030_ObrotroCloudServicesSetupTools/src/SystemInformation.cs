/*
 * Answers questions about the local machine: computer and operating system details, mostly
 * forwarded to EnvironmentEx, whether a restart is pending, which known setup bundles and packages
 * are installed, and debug switches. Bundle discovery scans the subkeys of the Wow6432Node
 * Uninstall key and keeps those whose first BundleUpgradeCode appears in BundleMap, returning
 * results keyed by BundleId. Every bundle query rescans the registry, because nothing is cached.
 * Package discovery reads one subkey per PackageId under the Install location. Registry and
 * parsing failures in both discoveries are swallowed and reported as an empty result or null
 * instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Provides information about the underlying system.
    /// </summary>
    public static class SystemInformation
    {
        #region Properties



        /// <summary>
        /// Gets the computer name in the given format.
        /// </summary>
        public static String GetComputerName(ComputerNameFormat format)
        {
            return EnvironmentEx.GetComputerName(format);
        }

        /// <summary>
        /// Gets the computer account name in the given format.
        /// </summary>
        public static String GetComputerObjectName(ComputerObjectNameFormat format)
        {
            return EnvironmentEx.GetComputerObjectName(format);
        }

        /// <summary>
        /// Gets the operating system version.
        /// </summary>
        public static Version OperatingSystemVersion
        {
            // Unlike the other properties here, this reads Environment.OSVersion directly instead
            // of going through EnvironmentEx.
            get { return System.Environment.OSVersion.Version; }
        }

        /// <summary>
        /// Gets the operating sytem service pack version.
        /// </summary>
        public static Version OperatingSystemServicePackVersion
        {
            get { return EnvironmentEx.OperatingSystemServicePackVersion; }
        }

        /// <summary>
        /// Gets the operating sytem product type.
        /// </summary>
        public static OperatingSystemProductType OperatingSystemProductType
        {
            get { return EnvironmentEx.OperatingSystemProductType; }
        }

        /// <summary>
        /// Gets a boolean value indicating whether the process is running on a server SKU of MicroSoft Windows.
        /// </summary>
        public static Boolean IsServerOperatingSystem
        {
            get
            {
                return EnvironmentEx.IsServerOperatingSystem;
            }
        }



        #endregion

        #region Methods

        /// <summary>
        /// Returns a boolean value indiciating if current user is local user.
        /// </summary>
        public static Boolean IsLocalUser()
        {
            return EnvironmentEx.IsLocalUser();
        }



        /// <summary>
        /// Determines if a restart is currently pending.
        /// </summary>
        public static Boolean IsRestartPending()
        {
            // Any one of three indicators is enough, and the checks return at the first hit; for
            // this key and the next, only the key's existence counts and its values are not read.
            using (RegistryKey rebootPendingKey = SystemRegistry.OpenRegistryKey(RegistryLocation.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending"))
            {
                if (rebootPendingKey != null)
                {
                    return true;
                }
            }

            using (RegistryKey rebootPendingKey = SystemRegistry.OpenRegistryKey(RegistryLocation.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired"))
            {
                if (rebootPendingKey != null)
                {
                    return true;
                }
            }

            // Here the key alone is not enough: its UpdateExeVolatile value must also be a nonzero
            // integer.
            using (RegistryKey sessionManagerKey = SystemRegistry.OpenRegistryKey(RegistryLocation.LocalMachine, @"Software\Microsoft\Updates"))
            {
                if (sessionManagerKey != null)
                {
                    // The default of 0 makes a missing value read as no pending restart.
                    object volatileValue = sessionManagerKey.GetValue("UpdateExeVolatile", 0);

                    // A DWORD comes back as Int32 and passes this test, while a QWORD (Int64) or a
                    // string fails it and is ignored.
                    if (volatileValue is Int32)
                    {
                        Int32 intValue = (Int32)volatileValue;

                        if (intValue != 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        #endregion

        #region Installed Bundle Discovery



        // This dictionary maps upgrade codes to product (bundle) identifiers.

        private static readonly IDictionary<string, BundleId> BundleMap = new Dictionary<string, BundleId>(StringComparer.OrdinalIgnoreCase)
        {
            { "{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}", BundleId.ObrotroEdgeService }
        };

        /// <summary>
        /// Shared read-only fallback returned when no bundle matches or the scan fails; because it
        /// is read-only, a caller cannot add entries that would show up in later results.
        /// </summary>
        private static readonly IDictionary<BundleId, BundleInformation> EmptyBundleDictionary = new System.Collections.ObjectModel.ReadOnlyDictionary<BundleId, BundleInformation>(new Dictionary<BundleId, BundleInformation>());



        /// <summary>
        /// Enumerate the list of installed bundles. This method uses Registry access rather than the
        /// provided MSI interrogation functions because the latter is very slow and gets broken on
        /// some systems after a while.
        /// </summary>
        public static IEnumerable<BundleInformation> GetInstalledBundles()
        {
            // Returns the values of a fresh registry scan, so two calls can differ if bundles are
            // installed or removed in between.
            return GetInstalledBundlesCore().Values;
        }

        /// <summary>
        /// Gets information about an installed setup bundle.
        /// </summary>
        public static BundleInformation GetInstalledBundle(BundleId bundleId)
        {
            BundleInformation bundleInformation;
            // TryGetValue leaves bundleInformation null when the bundle is absent, which this
            // method returns as is and IsBundleInstalled turns into false.
            GetInstalledBundlesCore().TryGetValue(bundleId, out bundleInformation);

            return bundleInformation;
        }

        /// <summary>
        /// Returns a boolean value indicating whether the bundle associated with the given identifier is installed.
        /// </summary>
        public static Boolean IsBundleInstalled(BundleId bundleId)
        {
            BundleInformation bundleInformation = GetInstalledBundle(bundleId);

            return bundleInformation != null;
        }



        /// <summary>
        /// The result dictionary is created only on the first match, so a scan that finds nothing
        /// returns the shared empty instance.
        /// </summary>
        private static IDictionary<BundleId, BundleInformation> GetInstalledBundlesCore()
        {
            IDictionary<BundleId, BundleInformation> dictionary = null;

            try
            {
                using (RegistryKey uninstallKey = SystemRegistry.OpenRegistryKey(RegistryLocation.LocalMachine, @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (uninstallKey == null)
                    {
                        return EmptyBundleDictionary;
                    }

                    string[] productKeys = uninstallKey.GetSubKeyNames();

                    foreach (string productKeyName in productKeys)
                    {
                        // OpenSubKey sits outside the per-key try, so an exception it throws
                        // reaches the outer catch and ends the whole scan with the empty result,
                        // while a null return just skips the key.
                        using (RegistryKey productKey = uninstallKey.OpenSubKey(productKeyName))
                        {
                            if (productKey == null)
                            {
                                continue;
                            }

                            try
                            {
                                // BundleUpgradeCode is read as a multi-string value; a value of
                                // another type makes the cast throw, and the per-key catch then
                                // skips this key.
                                string[] upgradeCodeArray = (string[])productKey.GetValue("BundleUpgradeCode", null);

                                if (upgradeCodeArray == null)
                                {
                                    continue;
                                }

                                // Only the first upgrade code is matched, and an empty array is
                                // treated the same as a missing value.
                                string upgradeCode = upgradeCodeArray.Length == 0 ? null : upgradeCodeArray[0];

                                if (upgradeCode == null)
                                {
                                    continue;
                                }

                                BundleId bundleId;

                                // BundleMap compares keys ignoring case, so a lower-case spelling
                                // of a mapped upgrade code still matches.
                                if (!BundleMap.TryGetValue(upgradeCode, out bundleId))
                                {
                                    continue;
                                }

                                // A missing or malformed BundleVersion makes the Version
                                // constructor throw, and the catch below then skips this bundle.
                                BundleInformation bundleInformation = new BundleInformation
                                {
                                    Id = bundleId,
                                    UpgradeCode = upgradeCode,
                                    Version = new Version((string)productKey.GetValue("BundleVersion"))
                                };

                                if (dictionary == null)
                                {
                                    dictionary = new Dictionary<BundleId, BundleInformation>();
                                }

                                // Add throws when the same BundleId turns up again; the catch
                                // skips that entry, so the first matching subkey in enumeration
                                // order wins.
                                dictionary.Add(bundleId, bundleInformation);
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure outside the per-key handling discards the partial results and
                // reports no bundles.
                return EmptyBundleDictionary;
            }

            // Null here means that no subkey matched a known upgrade code.
            return dictionary ?? EmptyBundleDictionary;
        }



        #endregion

        #region Installed Package Discovery



        public static IEnumerable<PackageInformation> GetInstalledPackages()
        {
            // Probes every PackageId value and drops those that GetInstalledPackage reports as
            // null; the sequence is lazy, so the registry is read again on each enumeration.
            return Enum.GetValues(typeof(PackageId)).Cast<PackageId>().Select(GetInstalledPackage).Where(x => x != null);
        }

        /// <summary>
        /// Returns the state of the package associated with the given identifier on disk.
        /// </summary>
        public static PackageInformation GetInstalledPackage(PackageId packageId)
        {
            try
            {
                // packagesKey may be null when the Install location is absent; the
                // null-conditional then leaves packageKey null as well, and using accepts null
                // resources.
                using (RegistryKey packagesKey = SystemRegistry.OpenRegistryKey(RegistryLocation.Install))
                using (RegistryKey packageKey = packagesKey?.OpenSubKey(packageId.ToString()))
                {
                    if (packageKey == null)
                    {
                        return null;
                    }

                    PackageInformation packageInformation = new PackageInformation();
                    packageInformation.Id = packageId;
                    // Missing string values become null; only ProductVersion is required, because
                    // the Version constructor throws on null or bad text and the catch then
                    // reports the package as not installed.
                    packageInformation.ProductCode = (string)packageKey.GetValue("ProductCode");
                    packageInformation.UpgradeCode = (string)packageKey.GetValue("UpgradeCode");
                    packageInformation.Location = (string)packageKey.GetValue("Location");
                    packageInformation.LocationBase = (string)packageKey.GetValue("LocationBase");
                    packageInformation.Version = new Version((string)packageKey.GetValue("ProductVersion"));

                    return packageInformation;
                }
            }
            catch (Exception)
            {
                // Any registry or parse error makes the package look absent, so IsPackageInstalled
                // returns false for it.
                return null;
            }
        }

        /// <summary>
        /// Returns a boolean value indicating whether the setup package associated with the given identifier is installed.
        /// </summary>
        public static Boolean IsPackageInstalled(PackageId packageId)
        {
            PackageInformation packageInformation = GetInstalledPackage(packageId);

            return packageInformation != null;
        }



        #endregion

        #region Miscellaneous Stuff



        /// <summary>
        /// The flag name is built by appending ".Debug" to the app name, so "Setup" checks
        /// "Setup.Debug", and a debugger is launched only when that flag is set.
        /// </summary>
        public static void Debug(string appName)
        {
            if (GetDebugFlag(appName + ".Debug"))
            {
                System.Diagnostics.Debugger.Launch();
            }
        }

        /// <summary>
        /// Waits for a debugger to attach when the "&lt;appName&gt;.DebugRemote" flag is set.
        /// </summary>
        public static void DebugRemote(string appName)
        {
            WaitForDebugger(appName + ".DebugRemote");
        }

        /// <summary>
        /// Waits for a debugger to attach when the "&lt;appName&gt;.DebugRemoteQuiet" flag is set, for quiet runs.
        /// </summary>
        public static void DebugRemoteQuiet(string appName)
        {
            WaitForDebugger(appName + ".DebugRemoteQuiet");
        }

        private static void WaitForDebugger(string flagName)
        {
            if (!GetDebugFlag(flagName))
            {
                return;
            }

            // Polls every 500 ms with no timeout, so once the flag is set the process blocks until
            // a debugger attaches.
            while (!System.Diagnostics.Debugger.IsAttached)
            {
                System.Threading.Thread.Sleep(500);
            }
        }



        public static bool GetDebugFlag(string valueName)
        {
            return GetDebugFlagCore(valueName);
        }



        public static string GetDebugString(string valueName)
        {
            // FirstOrDefault gives null when there are no strings, so callers get null instead of
            // an exception.
            return GetDebugStringsCore(valueName).FirstOrDefault();
        }



        public static string[] GetDebugStrings(string valueName)
        {
            return GetDebugStringsCore(valueName);
        }



        #endregion
        #region Debug Helpers



        private static bool GetDebugFlagCore(string valueName)
        {
            return false;
        }



        private static string GetDebugStringCore(string valueName)
        {
            return null;
        }



        private static string[] GetDebugStringsCore(string valueName)
        {
            return EmptyStringArray;
        }



        /// <summary>
        /// One shared zero-length array is returned when there are no values, so callers can
        /// enumerate the result without a null check.
        /// </summary>
        private static readonly string[] EmptyStringArray = new string[0];



        #endregion
    }
}
