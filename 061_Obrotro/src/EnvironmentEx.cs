using System;
using System.ComponentModel;
using System.DirectoryServices.ActiveDirectory;
using System.Text;
using Domain = System.DirectoryServices.ActiveDirectory.Domain;
using ExtendedEnvironment = System.Environment;

namespace Obrotro
{
    /// <summary>
    /// Provides operating system environment and state information that is not exposed
    /// through the <see cref="System.Environment" /> class.
    /// </summary>
    public static class EnvironmentEx
    {
        /// <summary>
        /// Retrieves the specified NetBIOS or DNS name, of the local computer.
        /// </summary>
        /// <param name="nameType">
        /// A value from the <see cref="ComputerNameFormat" /> enumeration. This parameter
        /// specifies the name to be retrieved.
        /// </param>
        /// <returns>
        /// A NetBIOS or DNS name of the local computer.
        /// </returns>
        public static string GetComputerName(ComputerNameFormat nameType)
        {
            // Size counts characters and is passed by ref, so the API can update it. The buffer
            // holds one extra character for the terminating null.
            var size = 1024;
            var name = new StringBuilder(size + 1);

            // The cast relies on ComputerNameFormat values matching the native enumeration.
            // Win32Exception() takes its code from the last Win32 error.
            if (!NativeMethods.GetComputerNameEx((NativeMethods.COMPUTER_NAME_FORMAT)nameType, name, ref size))
            {
                throw new Win32Exception();
            }

            return name.ToString();
        }

        /// <summary>
        /// Retrieves the name of the local computer's directory object in the specified format.
        /// </summary>
        /// <param name="format">
        /// A value from the <see cref="ComputerObjectNameFormat" /> enumeration.
        /// </param>
        /// <returns>
        /// An object name.
        /// </returns>
        public static string GetComputerObjectName(ComputerObjectNameFormat format)
        {
            var size = 1024;
            var name = new StringBuilder(size + 1);

            // The cast relies on ComputerObjectNameFormat values matching the native
            // EXTENDED_NAME_FORMAT. Failure throws with the last Win32 error.
            if (!NativeMethods.GetComputerObjectName((NativeMethods.EXTENDED_NAME_FORMAT)format, name, ref size))
            {
                throw new Win32Exception();
            }

            return name.ToString();
        }

        /// <summary>
        /// Gets the name of the Active Directory domain that the computer is a member of.
        /// </summary>
        public static string ComputerDomainName => _environmentInfo.Value.ComputerDomainName;

        /// <summary>
        /// Gets a value indicating whether the computer is joined to a domain.
        /// </summary>
        public static bool IsComputerJoinedToDomain => _environmentInfo.Value.IsComputerJoinedToDomain;

        /// <summary>
        /// Gets service pack information about the operating system.
        /// </summary>
        public static Version OperatingSystemServicePackVersion => _environmentInfo.Value.OperatingSystemServicePackVersion;

        /// <summary>
        /// Gets product type.
        /// </summary>
        public static OperatingSystemProductType OperatingSystemProductType =>
            _environmentInfo.Value.OperatingSystemProductType;

        /// <summary>
        /// Gets a value indicating whether this operating system is a server type operating
        /// system.
        /// </summary>
        public static bool IsServerOperatingSystem => _environmentInfo.Value.IsServerOperatingSystem;

        /// <summary>
        /// Indicates if the current user's domain is the local computer.
        /// </summary>
        /// <returns>
        /// true if the current user's domain name equals the computer name;
        /// otherwise, false.
        /// </returns>
        public static bool IsLocalUser()
        {
            // For a local account, the user's domain is the machine name. The comparison is
            // ordinal and ignores case.
            return ExtendedEnvironment.UserDomainName.Equals(ExtendedEnvironment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets the amount of time that has elapsed since the system started.
        /// </summary>
        public static TimeSpan SystemUpTime => TimeSpan.FromMilliseconds(NativeMethods.GetTickCount64());

        // Gets environment settings.
        private static EnvironmentInfo GetEnvironmentInfo()
        {
            // "=@" selects the single Win32_OperatingSystem instance. The object is disposed once
            // the values have been read.
            using (var environmentInfo = new System.Management.ManagementObject(@"\\.\root\cimv2:Win32_OperatingSystem=@"))
            {
                string domainName = null;
                try
                {
                    // A computer outside any domain throws ActiveDirectoryObjectNotFoundException.
                    // That leaves the name null, so IsComputerJoinedToDomain is false, and any
                    // other exception propagates.
                    domainName = Domain.GetComputerDomain().Name;
                }
                catch (ActiveDirectoryObjectNotFoundException)
                {
                }

                // Convert.ToInt32 turns a null property value into 0.
                var servicePackMajor = Convert.ToInt32(environmentInfo["ServicePackMajorVersion"]);
                var servicePackMinor = Convert.ToInt32(environmentInfo["ServicePackMinorVersion"]);
                // The number is cast directly, so OperatingSystemProductType member values must
                // match the WMI ProductType numbers.
                var productType = (OperatingSystemProductType)Convert.ToInt32(environmentInfo["ProductType"]);

                return new EnvironmentInfo
                {
                    ComputerDomainName = domainName,
                    IsComputerJoinedToDomain = !string.IsNullOrEmpty(domainName),
                    OperatingSystemServicePackVersion = new Version(servicePackMajor, servicePackMinor),
                    OperatingSystemProductType = productType,
                    IsServerOperatingSystem = productType == OperatingSystemProductType.DomainController ||
                                              productType == OperatingSystemProductType.Server
                };
            }
        }

        /// <summary>
        /// Lazy&lt;T&gt; queries once, on first access, in a thread-safe way, and the values never
        /// refresh. An exception from GetEnvironmentInfo is cached and rethrown on every later
        /// access.
        /// </summary>
        private static readonly Lazy<EnvironmentInfo> _environmentInfo =
            new Lazy<EnvironmentInfo>(GetEnvironmentInfo);

        // Represents environment and OS information.
        private sealed class EnvironmentInfo
        {
            public string ComputerDomainName { get; set; }
            public bool IsComputerJoinedToDomain { get; set; }
            public Version OperatingSystemServicePackVersion { get; set; }
            public OperatingSystemProductType OperatingSystemProductType { get; set; }
            public bool IsServerOperatingSystem { get; set; }
        }
    }
}
