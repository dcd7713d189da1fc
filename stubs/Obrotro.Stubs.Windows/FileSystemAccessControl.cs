// Stand-in for reading a path's access rules with System.IO.FileSystem.AccessControl (FileSystemAclExtensions
// GetAccessControl on a DirectoryInfo, DirectorySecurity.GetAccessRules, FileSystemAccessRule, FileSystemRights), which
// throws on Linux: the rules are the owner, the group and the others of the file's Unix mode, each allowed the rights
// of its read, write and execute bits, under its user name, group name and "Everyone". The types are internal and
// seen only by the agent foundation (see InternalsVisibleTo below), whose project leaves the framework's assembly out,
// so that the code that writes ACLs elsewhere keeps compiling against the framework's types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

[assembly: InternalsVisibleTo("Obrotro.CloudServices.AgentFoundation.Common")]

namespace System.IO
{
    internal static class FileSystemAclExtensions
    {
        /// <summary>A DirectoryInfo also reads the rules of a file path, as on Windows.</summary>
        public static DirectorySecurity GetAccessControl(this DirectoryInfo directoryInfo) => new DirectorySecurity(directoryInfo.FullName);
    }
}

namespace System.Security.AccessControl
{
    [Flags]
    internal enum FileSystemRights
    {
        ReadData = 1,
        WriteData = 2,
        AppendData = 4,
        ReadExtendedAttributes = 8,
        WriteExtendedAttributes = 16,
        ExecuteFile = 32,
        ReadAttributes = 128,
        WriteAttributes = 256,
        Write = 278,
        ReadPermissions = 131072,
        Read = 131209,
        ReadAndExecute = 131241
    }

    internal sealed class DirectorySecurity
    {
        private readonly string _path;

        public DirectorySecurity(string path)
        {
            _path = path;
        }

        /// <summary>The rules of the owner, group and others that have any right; none is inherited.</summary>
        public IReadOnlyList<FileSystemAccessRule> GetAccessRules(bool includeExplicit, bool includeInherited, Type targetType)
        {
            var mode = (int)File.GetUnixFileMode(_path);
            var status = new byte[256];
            if (statx(-100, _path, 0, 0x18, status) != 0)
            {
                throw new IOException("Could not read the owner of '" + _path + "' (" + Marshal.GetLastPInvokeError() + ").");
            }

            // struct statx: stx_uid at byte 20, stx_gid at byte 24.
            var owner = Name("/etc/passwd", BitConverter.ToUInt32(status, 20));
            var group = Name("/etc/group", BitConverter.ToUInt32(status, 24));
            var rules = new[] { Rule(owner, mode >> 6), Rule(group, mode >> 3), Rule("Everyone", mode) };
            return includeExplicit ? rules.Where(r => r.FileSystemRights != 0).ToList() : new List<FileSystemAccessRule>();
        }

        private static FileSystemAccessRule Rule(string identity, int bits) => new FileSystemAccessRule(identity,
            ((bits & 4) != 0 ? FileSystemRights.Read : 0) | ((bits & 2) != 0 ? FileSystemRights.Write : 0) | ((bits & 1) != 0 ? FileSystemRights.ExecuteFile : 0));

        /// <summary>The name of a user or group id from the passwd or group file, else the id.</summary>
        private static string Name(string file, uint id)
        {
            var entry = File.Exists(file) ? File.ReadLines(file).Select(l => l.Split(':')).FirstOrDefault(f => f.Length > 2 && f[2] == id.ToString()) : null;
            return entry?[0] ?? id.ToString();
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int statx(int directory, string path, int flags, uint mask, byte[] status);
    }

    internal sealed class FileSystemAccessRule
    {
        public FileSystemAccessRule(string identity, FileSystemRights rights)
        {
            IdentityReference = new Account(identity);
            FileSystemRights = rights;
        }

        public Account IdentityReference { get; }

        public FileSystemRights FileSystemRights { get; }

        public AccessControlType AccessControlType => AccessControlType.Allow;

        public bool IsInherited => false;

        internal sealed class Account
        {
            public Account(string value)
            {
                Value = value;
            }

            public string Value { get; }
        }
    }
}
