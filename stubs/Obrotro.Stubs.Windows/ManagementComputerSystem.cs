// Stand-in for WMI objects bound by path (System.Management: new ManagementObject(path), Properties[name].Value).
// Answers ROOT\CIMV2:Win32_ComputerSystem.Name='<this machine>' with the properties read from this machine: host and
// DNS names, DMI vendor data under /sys/class/dmi/id, processors and memory from /proc, the time zone, and the
// architecture. A property the machine does not tell is null, as WMI gives an unset property.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace System.Management
{
    public partial class ManagementBaseObject
    {
        public PropertyDataCollection Properties => new PropertyDataCollection(this);
    }

    public class PropertyDataCollection
    {
        private readonly ManagementBaseObject _owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            _owner = owner;
        }

        /// <summary>An unknown property throws ManagementException "Not found".</summary>
        public PropertyData this[string propertyName] => new PropertyData(propertyName, _owner[propertyName]);
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public partial class ManagementObject
    {
        /// <summary>
        /// Binds to the object at a path such as ROOT\CIMV2:Win32_ComputerSystem.Name='HOST'. An object that does not
        /// exist has no properties: reading one throws "Not found".
        /// </summary>
        public ManagementObject(string path) : this(ToManagementPath(path))
        {
            var relativePath = ToManagementPath(path).RelativePath;
            var name = Environment.MachineName;
            // Only this machine's Win32_ComputerSystem is filled, and the namespace before the
            // colon is not checked, so the same properties come back under any namespace; every
            // other class, which WMI would answer, is left with no properties.
            if (string.Equals(relativePath, "Win32_ComputerSystem.Name='" + name + "'", StringComparison.OrdinalIgnoreCase))
            {
                foreach (var property in ComputerSystem(name))
                {
                    this[property.Key] = property.Value;
                }
            }
        }

        private static ManagementPath ToManagementPath(string path)
        {
            var separator = path?.IndexOf(':') ?? -1;
            return new ManagementPath
            {
                NamespacePath = separator < 0 ? @"ROOT\CIMV2" : path.Substring(0, separator),
                RelativePath = separator < 0 ? path : path.Substring(separator + 1)
            };
        }

        private static IDictionary<string, object> ComputerSystem(string name)
        {
            var cpuInfo = File.Exists("/proc/cpuinfo") ? File.ReadAllLines("/proc/cpuinfo") : Array.Empty<string>();
            var packages = cpuInfo.Where(l => l.StartsWith("physical id", StringComparison.Ordinal)).Distinct().Count();
            var memTotal = File.ReadLines("/proc/meminfo").First(line => line.StartsWith("MemTotal:", StringComparison.Ordinal));
            var domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            var now = DateTime.Now;
            return new Dictionary<string, object>
            {
                ["Name"] = name,
                ["Caption"] = name,
                ["Description"] = null,
                ["Manufacturer"] = Dmi("sys_vendor"),
                ["Model"] = Dmi("product_name"),
                ["SystemFamily"] = Dmi("product_family"),
                ["SystemSKUNumber"] = Dmi("product_sku"),
                ["PCSystemTypeEx"] = null,
                ["SystemType"] = RuntimeInformation.OSArchitecture == Architecture.Arm64 ? "ARM64-based PC" : RuntimeInformation.OSArchitecture == Architecture.X64 ? "x64-based PC" : null,
                ["DNSHostName"] = Dns.GetHostName(),
                ["CurrentTimeZone"] = (short)TimeZoneInfo.Local.GetUtcOffset(now).TotalMinutes,
                ["DaylightInEffect"] = TimeZoneInfo.Local.IsDaylightSavingTime(now),
                ["NumberOfLogicalProcessors"] = (uint)Environment.ProcessorCount,
                ["NumberOfProcessors"] = (uint)Math.Max(packages, 1),
                ["HypervisorPresent"] = cpuInfo.Any(l => l.StartsWith("flags", StringComparison.Ordinal) && l.Split(' ').Contains("hypervisor")) || File.Exists("/sys/hypervisor/type"),
                ["TotalPhysicalMemory"] = ulong.Parse(memTotal.Substring("MemTotal:".Length).Trim().Split(' ')[0]) * 1024,
                ["Domain"] = string.IsNullOrEmpty(domain) || domain == "(none)" ? "WORKGROUP" : domain,
                ["DomainRole"] = (ushort)0
            };
        }

        private static string Dmi(string field)
        {
            var path = Path.Combine("/sys/class/dmi/id", field);
            try
            {
                return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }
    }
}
