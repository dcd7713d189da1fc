// Stand-in for WMI queries (System.Management: ObjectQuery, ManagementObjectSearcher, ManagementObjectCollection,
// ManagementObject). Answers "SELECT * FROM <class>" for the classes the code queries, with the properties read
// from this machine: Win32_OperatingSystem.TotalVisibleMemorySize (kilobytes) from /proc/meminfo.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; set; }
    }

    public partial class ManagementBaseObject : IDisposable
    {
        private readonly IDictionary<string, object> _properties;

        internal ManagementBaseObject(IDictionary<string, object> properties)
        {
            _properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        public object this[string propertyName]
        {
            get
            {
                if (!_properties.TryGetValue(propertyName, out var value))
                {
                    throw new ManagementException("Not found");
                }

                return value;
            }
            set => _properties[propertyName] = value;
        }

        public void Dispose()
        {
        }
    }

    public partial class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(IDictionary<string, object> properties) : base(properties)
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            _objects = objects.ToList();
        }

        public int Count => _objects.Count;

        public IEnumerator GetEnumerator() => _objects.GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex SelectAll = new Regex(@"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);

        public ManagementObjectSearcher(ObjectQuery query)
        {
            Query = query;
        }

        public ObjectQuery Query { get; set; }

        public ManagementObjectCollection Get()
        {
            var match = SelectAll.Match(Query?.QueryString ?? string.Empty);
            if (!match.Success)
            {
                throw new ManagementException("Invalid query");
            }

            switch (match.Groups[1].Value.ToUpperInvariant())
            {
                case "WIN32_OPERATINGSYSTEM":
                    return new ManagementObjectCollection(new[] { OperatingSystem() });
                default:
                    throw new ManagementException("Invalid class");
            }
        }

        private static ManagementObject OperatingSystem()
        {
            // /proc/meminfo gives "MemTotal:       16318412 kB", the same unit as TotalVisibleMemorySize.
            var memTotal = File.ReadLines("/proc/meminfo").First(line => line.StartsWith("MemTotal:", StringComparison.Ordinal));
            var kilobytes = ulong.Parse(memTotal.Substring("MemTotal:".Length).Trim().Split(' ')[0]);
            // Only TotalVisibleMemorySize is filled in, so reading any other Win32_OperatingSystem
            // property through the indexer throws Not found, where WMI would give its value.
            return new ManagementObject(new Dictionary<string, object>
            {
                ["TotalVisibleMemorySize"] = kilobytes
            });
        }

        public void Dispose()
        {
        }
    }
}
