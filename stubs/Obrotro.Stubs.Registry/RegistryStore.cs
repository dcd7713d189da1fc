// Stand-in for the Windows registry database behind Microsoft.Win32.RegistryKey: each hive is one JSON file under the
// folder named by OBROTRO_REGISTRY_ROOT (default ~/.obrotro-registry). Every operation reads the file under an
// exclusive lock file, so several processes share one store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;

namespace Microsoft.Win32
{
    internal sealed class RegistryNode
    {
        [JsonObjectCreationHandling(JsonObjectCreationHandling.Populate)]
        public Dictionary<string, RegistryNode> Keys { get; } = new Dictionary<string, RegistryNode>(StringComparer.OrdinalIgnoreCase);

        [JsonObjectCreationHandling(JsonObjectCreationHandling.Populate)]
        public Dictionary<string, RegistryStoredValue> Values { get; } = new Dictionary<string, RegistryStoredValue>(StringComparer.OrdinalIgnoreCase);

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<string> Acl { get; set; }
    }

    internal sealed class RegistryStoredValue
    {
        public RegistryValueKind Kind { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Text { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string[] Lines { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public long? Number { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public byte[] Bytes { get; set; }
    }

    internal static class RegistryStore
    {
        private static readonly object Gate = new object();
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("OBROTRO_REGISTRY_ROOT");
                return string.IsNullOrEmpty(root)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".obrotro-registry")
                    : root;
            }
        }

        /// <summary>Splits a key path on backslashes, dropping empty parts.</summary>
        public static string[] Split(string path)
        {
            return (path ?? string.Empty).Split('\\', StringSplitOptions.RemoveEmptyEntries);
        }

        public static RegistryNode Find(RegistryNode root, IEnumerable<string> parts)
        {
            var node = root;
            foreach (var part in parts)
            {
                if (!node.Keys.TryGetValue(part, out node))
                {
                    return null;
                }
            }
            return node;
        }

        public static RegistryNode FindOrCreate(RegistryNode root, IEnumerable<string> parts)
        {
            var node = root;
            foreach (var part in parts)
            {
                if (!node.Keys.TryGetValue(part, out var child))
                {
                    child = new RegistryNode();
                    node.Keys.Add(part, child);
                }
                node = child;
            }
            return node;
        }

        /// <summary>
        /// Runs <paramref name="action"/> on the hive's tree. With <paramref name="write"/> set the tree is saved once
        /// the action returns; an action that throws saves nothing.
        /// </summary>
        public static T Use<T>(string hiveName, bool write, Func<RegistryNode, T> action)
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Root);
                var file = Path.Combine(Root, hiveName + ".json");
                using (AcquireLock(file + ".lock"))
                {
                    var root = File.Exists(file)
                        ? JsonSerializer.Deserialize<RegistryNode>(File.ReadAllText(file), JsonOptions) ?? new RegistryNode()
                        : new RegistryNode();
                    var result = action(root);
                    if (write)
                    {
                        var temp = file + "." + Environment.ProcessId + ".tmp";
                        File.WriteAllText(temp, JsonSerializer.Serialize(root, JsonOptions));
                        File.Move(temp, file, true);
                    }
                    return result;
                }
            }
        }

        private static FileStream AcquireLock(string lockFile)
        {
            // While the lock file stays busy, this retries every 10 ms, and on the 500th retry it
            // rethrows the IOException. So after roughly five seconds of waiting, a registry call
            // fails with IOException. The Windows registry serialises concurrent access itself and
            // raises no such error for contention.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 500)
                {
                    // Another process holds the hive; wait for it.
                    Thread.Sleep(10);
                }
            }
        }
    }
}
