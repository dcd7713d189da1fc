// Stand-in for Microsoft.Win32.Registry, RegistryKey and their enums (Microsoft.Win32.Registry.dll), which throw on
// Linux. Keys and values live in RegistryStore's files; only the members the code base calls are here.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;

namespace Microsoft.Win32
{
    /// <summary>
    /// Imitates the Microsoft.Win32 registry types over RegistryStore, a tree of RegistryNode
    /// objects per hive that is reached through RegistryStore.Use with a read or write flag. A
    /// RegistryKey holds no values itself: it keeps only its hive, its path segments, its view and
    /// whether it may write, and Read and Write look up its node again by path on each call, so a
    /// key whose node has since been deleted throws IOException. Stored maps the 32-bit view of
    /// HKLM\SOFTWARE onto WOW6432Node. SetValue turns a value into a RegistryStoredValue, and
    /// GetValue turns it back by its kind.
    /// </summary>
    public enum RegistryHive
    {
        ClassesRoot = unchecked((int)0x80000000),
        CurrentUser = unchecked((int)0x80000001),
        LocalMachine = unchecked((int)0x80000002),
        Users = unchecked((int)0x80000003),
        PerformanceData = unchecked((int)0x80000004),
        CurrentConfig = unchecked((int)0x80000005),
    }

    public enum RegistryView
    {
        Default = 0,
        Registry64 = 0x0100,
        Registry32 = 0x0200,
    }

    public enum RegistryValueKind
    {
        Unknown = 0,
        String = 1,
        ExpandString = 2,
        Binary = 3,
        DWord = 4,
        MultiString = 7,
        QWord = 11,
        None = unchecked((int)0xFFFFFFFF),
    }

    [Flags]
    public enum RegistryValueOptions
    {
        None = 0,
        DoNotExpandEnvironmentNames = 1,
    }

    public enum RegistryKeyPermissionCheck
    {
        Default = 0,
        ReadSubTree = 1,
        ReadWriteSubTree = 2,
    }

    public static class Registry
    {
        public static readonly RegistryKey CurrentUser = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
        public static readonly RegistryKey LocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
        public static readonly RegistryKey ClassesRoot = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Default);
        public static readonly RegistryKey Users = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Default);
        public static readonly RegistryKey CurrentConfig = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, RegistryView.Default);
    }

    public sealed class RegistryKey : IDisposable
    {
        private readonly RegistryHive _hive;
        private readonly string[] _path;
        private readonly bool _writable;
        private readonly bool _systemKey;
        private RegistryKeyPermissionCheck _checkMode;
        private bool _closed;

        private RegistryKey(RegistryHive hive, RegistryView view, string[] path, bool writable, bool systemKey, RegistryKeyPermissionCheck checkMode)
        {
            _hive = hive;
            View = view;
            _path = path;
            _writable = writable;
            _systemKey = systemKey;
            _checkMode = checkMode;
        }

        public RegistryView View { get; }

        public string Name => HiveName(_hive) + string.Concat(_path.Select(p => "\\" + p));

        public int SubKeyCount => Read(node => node.Keys.Count);

        public int ValueCount => Read(node => node.Values.Count);

        public static RegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view)
        {
            HiveName(hKey);
            if (view != RegistryView.Default && view != RegistryView.Registry32 && view != RegistryView.Registry64)
            {
                throw new ArgumentException("The specified RegistryView value is not valid.", nameof(view));
            }
            return new RegistryKey(hKey, view, Array.Empty<string>(), true, true, RegistryKeyPermissionCheck.Default);
        }

        /// <summary>Only this machine can be opened; any other machine name is unreachable.</summary>
        public static RegistryKey OpenRemoteBaseKey(RegistryHive hKey, string machineName)
        {
            if (machineName == null)
            {
                throw new ArgumentNullException(nameof(machineName));
            }
            var name = machineName.TrimStart('\\');
            if (name.Length != 0 && name != "." && !name.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                && !name.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase) && name != "127.0.0.1")
            {
                throw new IOException("The network path was not found.");
            }
            return OpenBaseKey(hKey, RegistryView.Default);
        }

        public RegistryKey OpenSubKey(string name) => OpenSubKey(name, false);

        public RegistryKey OpenSubKey(string name, bool writable)
        {
            var key = Open(name, writable);
            if (key != null)
            {
                key._checkMode = writable ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree;
            }
            return key;
        }

        public RegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck)
        {
            var mode = permissionCheck == RegistryKeyPermissionCheck.Default ? _checkMode : permissionCheck;
            var key = Open(name, mode == RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (key != null)
            {
                key._checkMode = mode;
            }
            return key;
        }

        public RegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistryRights rights)
        {
            var writable = permissionCheck == RegistryKeyPermissionCheck.ReadWriteSubTree
                           || (rights & (RegistryRights.SetValue | RegistryRights.CreateSubKey)) != 0;
            var key = Open(name, writable);
            if (key != null)
            {
                key._checkMode = permissionCheck;
            }
            return key;
        }

        public RegistryKey CreateSubKey(string subkey) => CreateSubKey(subkey, _checkMode);

        public RegistryKey CreateSubKey(string subkey, bool writable)
            => CreateSubKey(subkey, writable ? RegistryKeyPermissionCheck.ReadWriteSubTree : RegistryKeyPermissionCheck.ReadSubTree);

        public RegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck) => CreateSubKey(subkey, permissionCheck, null);

        public RegistryKey CreateSubKey(string subkey, RegistryKeyPermissionCheck permissionCheck, RegistrySecurity registrySecurity)
        {
            if (subkey == null)
            {
                throw new ArgumentNullException(nameof(subkey));
            }
            EnsureWritable();
            var path = Combine(subkey);
            Write(root =>
            {
                var exists = RegistryStore.Find(root, Stored(path)) != null;
                var node = RegistryStore.FindOrCreate(root, Stored(path));
                if (!exists && registrySecurity != null)
                {
                    node.Acl = registrySecurity.ToStoredRules();
                }
                return node;
            }, false);
            return new RegistryKey(_hive, View, path, permissionCheck != RegistryKeyPermissionCheck.ReadSubTree, false, permissionCheck);
        }

        public void SetAccessControl(RegistrySecurity registrySecurity)
        {
            if (registrySecurity == null)
            {
                throw new ArgumentNullException(nameof(registrySecurity));
            }
            EnsureNotClosed();
            Write(node => node.Acl = registrySecurity.ToStoredRules(), true);
        }

        public void DeleteSubKey(string subkey) => DeleteSubKey(subkey, true);

        public void DeleteSubKey(string subkey, bool throwOnMissingSubKey)
        {
            EnsureWritable();
            var path = Combine(subkey);
            Write(root =>
            {
                var parent = RegistryStore.Find(root, Stored(path).Take(Stored(path).Length - 1));
                var leaf = Stored(path).LastOrDefault();
                if (leaf == null || parent == null || !parent.Keys.TryGetValue(leaf, out var node))
                {
                    if (throwOnMissingSubKey)
                    {
                        throw new ArgumentException("Cannot delete a subkey tree because the subkey does not exist.");
                    }
                    return false;
                }
                if (node.Keys.Count > 0)
                {
                    throw new InvalidOperationException("Registry key has subkeys and recursive removes are not supported by this method.");
                }
                return parent.Keys.Remove(leaf);
            }, false);
        }

        public void DeleteSubKeyTree(string subkey) => DeleteSubKeyTree(subkey, true);

        public void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey)
        {
            EnsureWritable();
            var path = Combine(subkey);
            if (path.Length == _path.Length)
            {
                throw new ArgumentException("Cannot delete a registry hive's subtree.");
            }
            Write(root =>
            {
                var parent = RegistryStore.Find(root, Stored(path).Take(Stored(path).Length - 1));
                if (parent == null || !parent.Keys.Remove(Stored(path).Last()))
                {
                    if (throwOnMissingSubKey)
                    {
                        throw new ArgumentException("Cannot delete a subkey tree because the subkey does not exist.");
                    }
                }
                return true;
            }, false);
        }

        public void DeleteValue(string name) => DeleteValue(name, true);

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            EnsureWritable();
            Write(node =>
            {
                if (!node.Values.Remove(name ?? string.Empty) && throwOnMissingValue)
                {
                    throw new ArgumentException("No value exists with that name.");
                }
                return true;
            }, true);
        }

        public object GetValue(string name) => GetValue(name, null, RegistryValueOptions.None);

        public object GetValue(string name, object defaultValue) => GetValue(name, defaultValue, RegistryValueOptions.None);

        public object GetValue(string name, object defaultValue, RegistryValueOptions options)
        {
            var stored = Read(node => node.Values.TryGetValue(name ?? string.Empty, out var value) ? value : null);
            if (stored == null)
            {
                return defaultValue;
            }
            switch (stored.Kind)
            {
                case RegistryValueKind.String:
                    return stored.Text;
                case RegistryValueKind.ExpandString:
                    return (options & RegistryValueOptions.DoNotExpandEnvironmentNames) != 0
                        ? stored.Text
                        : Environment.ExpandEnvironmentVariables(stored.Text ?? string.Empty);
                case RegistryValueKind.MultiString:
                    return (string[])stored.Lines?.Clone() ?? Array.Empty<string>();
                case RegistryValueKind.DWord:
                    return (int)(stored.Number ?? 0);
                case RegistryValueKind.QWord:
                    return stored.Number ?? 0L;
                default:
                    return (byte[])stored.Bytes?.Clone() ?? Array.Empty<byte>();
            }
        }

        public RegistryValueKind GetValueKind(string name)
        {
            var stored = Read(node => node.Values.TryGetValue(name ?? string.Empty, out var value) ? value : null);
            if (stored == null)
            {
                throw new IOException("The system cannot find the file specified.");
            }
            return stored.Kind;
        }

        public void SetValue(string name, object value) => SetValue(name, value, RegistryValueKind.Unknown);

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            if (valueKind == RegistryValueKind.Unknown)
            {
                valueKind = value is int ? RegistryValueKind.DWord
                    : value is byte[] ? RegistryValueKind.Binary
                    : value is string[] ? RegistryValueKind.MultiString
                    : value is Array ? throw new ArgumentException("RegistryKey.SetValue does not support arrays of type '" + value.GetType().Name + "'. Only Byte[] and String[] are supported.")
                    : RegistryValueKind.String;
            }
            var stored = new RegistryStoredValue { Kind = valueKind };
            try
            {
                switch (valueKind)
                {
                    case RegistryValueKind.String:
                    case RegistryValueKind.ExpandString:
                        stored.Text = value.ToString();
                        break;
                    case RegistryValueKind.MultiString:
                        stored.Lines = (string[])((string[])value).Clone();
                        if (stored.Lines.Any(line => line == null))
                        {
                            throw new ArgumentException("RegistryKey.SetValue does not allow a String[] that contains a null String reference.");
                        }
                        break;
                    case RegistryValueKind.DWord:
                        stored.Number = value is uint unsigned ? unchecked((int)unsigned) : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                        break;
                    case RegistryValueKind.QWord:
                        stored.Number = value is ulong unsignedLong ? unchecked((long)unsignedLong) : Convert.ToInt64(value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        stored.Bytes = (byte[])((byte[])value).Clone();
                        break;
                }
            }
            catch (Exception ex) when (ex is OverflowException || ex is InvalidOperationException || ex is FormatException || ex is InvalidCastException)
            {
                throw new ArgumentException("The type of the value object did not match the specified RegistryValueKind or the object could not be properly converted.", ex);
            }
            EnsureWritable();
            Write(node => node.Values[name ?? string.Empty] = stored, true);
        }

        public string[] GetSubKeyNames() => Read(node => node.Keys.Keys.ToArray());

        public string[] GetValueNames() => Read(node => node.Values.Keys.ToArray());

        /// <summary>Every change is saved when it is made, so there is nothing left to write.</summary>
        public void Flush()
        {
            EnsureNotClosed();
        }

        public void Close() => Dispose();

        /// <summary>The hive roots stay usable after Dispose, like the predefined registry handles.</summary>
        public void Dispose()
        {
            if (!_systemKey)
            {
                _closed = true;
            }
        }

        public override string ToString() => Name;

        private RegistryKey Open(string name, bool writable)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            EnsureNotClosed();
            var path = Combine(name);
            var exists = RegistryStore.Use(HiveName(_hive), false, root => RegistryStore.Find(root, Stored(path)) != null);
            return exists ? new RegistryKey(_hive, View, path, writable, false, RegistryKeyPermissionCheck.Default) : null;
        }

        /// <summary>
        /// Segment lengths are not checked here, unlike the Microsoft.Win32 class, which throws
        /// ArgumentException for a key name segment longer than 255 characters.
        /// </summary>
        private string[] Combine(string name) => _path.Concat(RegistryStore.Split(name)).ToArray();

        /// <summary>
        /// The 32-bit view of HKLM\SOFTWARE is its WOW6432Node subkey, as a 64-bit Windows shows it to 32-bit programs.
        /// </summary>
        private string[] Stored(string[] path)
        {
            if (View == RegistryView.Registry32 && _hive == RegistryHive.LocalMachine && path.Length > 0
                && path[0].Equals("SOFTWARE", StringComparison.OrdinalIgnoreCase)
                && !(path.Length > 1 && path[1].Equals("WOW6432Node", StringComparison.OrdinalIgnoreCase)))
            {
                return new[] { path[0], "WOW6432Node" }.Concat(path.Skip(1)).ToArray();
            }
            return path;
        }

        private T Read<T>(Func<RegistryNode, T> action)
        {
            EnsureNotClosed();
            return RegistryStore.Use(HiveName(_hive), false, root =>
            {
                var node = RegistryStore.Find(root, Stored(_path));
                if (node == null)
                {
                    throw new IOException("Illegal operation attempted on a registry key that has been marked for deletion.");
                }
                return action(node);
            });
        }

        /// <summary>Runs a change on this key's node (<paramref name="onThisKey"/>) or on the hive root.</summary>
        private T Write<T>(Func<RegistryNode, T> action, bool onThisKey)
        {
            EnsureNotClosed();
            return RegistryStore.Use(HiveName(_hive), true, root =>
            {
                if (!onThisKey)
                {
                    return action(root);
                }
                var node = RegistryStore.Find(root, Stored(_path));
                if (node == null)
                {
                    throw new IOException("Illegal operation attempted on a registry key that has been marked for deletion.");
                }
                return action(node);
            });
        }

        private void EnsureNotClosed()
        {
            if (_closed)
            {
                throw new ObjectDisposedException(Name, "Cannot access a closed registry key.");
            }
        }

        private void EnsureWritable()
        {
            EnsureNotClosed();
            if (!_writable)
            {
                throw new UnauthorizedAccessException("Cannot write to the registry key.");
            }
        }

        private static string HiveName(RegistryHive hive)
        {
            switch (hive)
            {
                case RegistryHive.ClassesRoot: return "HKEY_CLASSES_ROOT";
                case RegistryHive.CurrentUser: return "HKEY_CURRENT_USER";
                case RegistryHive.LocalMachine: return "HKEY_LOCAL_MACHINE";
                case RegistryHive.Users: return "HKEY_USERS";
                case RegistryHive.PerformanceData: return "HKEY_PERFORMANCE_DATA";
                case RegistryHive.CurrentConfig: return "HKEY_CURRENT_CONFIG";
                default: throw new ArgumentException("Registry HKEY was out of the legal range.", nameof(hive));
            }
        }
    }
}
