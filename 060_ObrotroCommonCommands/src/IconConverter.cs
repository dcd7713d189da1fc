namespace Obrotro.Common.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    using Obrotro.IconConverter;

    internal class IconConverter : IIconConverter
    {
        #region implemented IIconConverter members
        public byte[] ToIco(byte[] iconData)
        {
            return ConvertIcon.ToIco(iconData);
        }

        public byte[] ToPNIconV1(byte[] icon)
        {
            return ConvertIcon.ToPNIconV1(icon);
        }

        public byte[] ToPNIconV2(byte[] icon)
        {
            return ConvertIcon.ToPNIconV2(icon);
        }

        public IList<byte[]> ExtractIconsFromFile(string fileName)
        {
            return ExtractIcon.FromFile(fileName);
        }

        public IList<byte[]> ExtractIconsFromFileType(string extension)
        {
            return ExtractIcon.FromFileType(extension);
        }

        public IList<byte[]> ExtractIconsFromUri(Uri uri)
        {
            return ExtractIcon.FromUri(uri);
        }

        public IEnumerable<string> GetFormats(byte[] ico)
        {
            // Each entry is the ToString() form of one format found in the ICO data.
            return FormatIco.GetIconFormatInfo(ico).Select(format => format.ToString());
        }

        public IDictionary<string, string> GetServerShares(string serverName)
        {
            // Prepend server name with UNC path prefix.
            var serverNameSb = new StringBuilder(@"\\");
            serverNameSb.Append(serverName);

            // Enumerate all shares on the server using level 2 initially.
            var outBufferPointer = (IntPtr)0;
            // Level 2 returns share paths but needs more rights; level 1 returns names only, so
            // the fallback can list only drive shares.
            var levelToUse = 2;
            var numberOfShareStructures = 0;
            var units = 0;
            var resumeHandle = 0;
            var shareNameToPath = new Dictionary<string, string>();

            // NetShareEnum call can take upto a minute in the worst case.
            var retVal = NativeMethods.NetShareEnum(serverNameSb, levelToUse, ref outBufferPointer, unchecked((uint)-1), ref numberOfShareStructures, ref units, ref resumeHandle);

            // If retVal is ACCESS_DENIED and level 2 was used, retry with level 1.
            if (retVal == NativeMethods.ERROR_ACCESS_DENIED)
            {
                levelToUse = 1;
                retVal = NativeMethods.NetShareEnum(serverNameSb, levelToUse, ref outBufferPointer, unchecked((uint)-1), ref numberOfShareStructures, ref units, ref resumeHandle);
            }

            // In case of invalid access, return empty collection.
            if (retVal != NativeMethods.ERROR_SUCCESS || numberOfShareStructures == 0)
            {
                // A failed call, an empty result or access denied at both levels all give an empty
                // dictionary.
                if (outBufferPointer != IntPtr.Zero)
                {
                    NativeMethods.NetApiBufferFree(outBufferPointer);
                }

                return shareNameToPath;
            }

            var shareType = (levelToUse == 2) ? typeof(NativeMethods.SHARE_INFO_2) : typeof(NativeMethods.SHARE_INFO_1);
            var shareInfoSize = Marshal.SizeOf(shareType);

            for (var shareInfoIdx = 0; shareInfoIdx < numberOfShareStructures; ++shareInfoIdx)
            {
                // Entries lie back to back in the returned buffer, each the size of the structure
                // for the level used.
                var shareInfoPointer = new IntPtr(outBufferPointer.ToInt64() + shareInfoIdx * shareInfoSize);

                if (levelToUse == 2)
                {
                    var shareInfo = (NativeMethods.SHARE_INFO_2)Marshal.PtrToStructure(shareInfoPointer, shareType);

                    // Masks out the special bit so administrative disk shares such as C$ count as
                    // disk trees too.
                    if ((shareInfo.shi2_type & unchecked(~(uint)NativeMethods.SHARE_TYPE.STYPE_SPECIAL)) == (uint)NativeMethods.SHARE_TYPE.STYPE_DISKTREE)
                    {
                        var normalShareName = string.Format(CultureInfo.InvariantCulture, @"\\{0}\{1}", serverName, shareInfo.shi2_netname);
                        // Keyed by local path; when two shares expose the same path, the later one
                        // replaces the earlier.
                        shareNameToPath[shareInfo.shi2_path] = normalShareName;
                    }
                }
                else
                {
                    var shareInfo = (NativeMethods.SHARE_INFO_1)Marshal.PtrToStructure(shareInfoPointer, shareType);

                    // Need only non-special types (i.e. C$)
                    if (((shareInfo.shi1_type & unchecked(~(uint)NativeMethods.SHARE_TYPE.STYPE_SPECIAL)) == (uint)NativeMethods.SHARE_TYPE.STYPE_DISKTREE) && (shareInfo.shi1_netname.Length == 2) && (shareInfo.shi1_netname[1] == '$'))
                    {
                        var driveShareName = string.Format(CultureInfo.InvariantCulture, @"\\{0}\{1}", serverName, shareInfo.shi1_netname);
                        shareNameToPath[shareInfo.shi1_netname[0] + @":\"] = driveShareName;
                    }
                }
            }

            NativeMethods.NetApiBufferFree(outBufferPointer);

            return shareNameToPath;
        }

        public byte[] RemoveUnsupportedFormats(byte[] iconData)
        {
            byte[] reducedIconData = null;

            foreach (var iconFormat in FormatIco.SplitIcoByFormat(iconData))
            {
                // If this format has dimensions larger than 48, exclude it from this IconData.
                if (FormatIco.GetIconFormatInfo(iconFormat).Any(x => x.ImageSize.Height > 48))
                {
                    continue;
                }

                reducedIconData = reducedIconData == null ? iconFormat : FormatIco.CombineIcos(reducedIconData, iconFormat);
            }

            return reducedIconData;
        }

        public string ExpandEnvironmentVariables(string file, string server)
        {
            // A new expansion object is created per call, so remote registry keys are opened and
            // closed every time.
            using (var env = new EnvironmentVariableExpansion(server))
            {
                return env.ExpandEnvironmentVariables(file);
            }
        }
        #endregion

        #region Nested types
        /// <summary>
        /// Struct field order and marshalling must match the native SHARE_INFO layouts read with
        /// PtrToStructure.
        /// </summary>
        private static class NativeMethods
        {
            public const int ERROR_SUCCESS = 0;

            public const int ERROR_ACCESS_DENIED = 5;

            /// <summary>
            /// The SHARE_INFO_1 structure contains information about a shared resource, including the name of the shared resource and the path of the local device associated with the shared resource. 
            /// </summary>
            public struct SHARE_INFO_1
            {
                /// <summary>
                ///  Pointer to a Unicode string containing the name of the share.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi1_netname;

                /// <summary>
                ///  Specifies the type of resource being shared. This member can have the following values.
                /// </summary>
                public uint shi1_type;

                /// <summary>
                ///  Pointer to a Unicode string that contains a comment about the shared resource.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi1_remark;
            }

            /// <summary>
            /// The SHARE_INFO_2 structure contains information about a shared resource, including the network name of the share, the path of the local device associated with the share, and the share's password.
            /// </summary>
            public struct SHARE_INFO_2
            {
                /// <summary>
                ///  Pointer to a NULL-terminated Unicode string containing the network name, or share name, of a server's resource.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi2_netname;

                /// <summary>
                /// Specifies the type of resource being shared. This member can have one of the values listed in the following table. 
                /// </summary>
                public uint shi2_type;

                /// <summary>
                /// Pointer to a NULL-terminated Unicode string containing a remark associated with the share. If no remark is associated with the share, this member is NULL.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi2_remark;

                /// <summary>
                /// Specifies a share's access permissions--read, write, create, delete, admin, and so forth.
                /// </summary>
                public int shi2_permissions;

                /// <summary>
                /// Specifies the maximum number of concurrent connections that the shared resource can accommodate.
                /// </summary>
                public int max_uses;

                /// <summary>
                /// Specifies the number of current connections to the resource.
                /// </summary>
                public int current_uses;
                
                /// <summary>
                /// Pointer to a Unicode string that contains a local path of the shared resource.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi2_path;
                
                /// <summary>
                /// Pointer to a Null-terminated Unicode string that contains the share's password, or NULL if share-level security is disabled on the system.  Since Windows 7 and Windows Server 2008 R2 use Kerberos authentication instead of share-level security
                /// to control access to resources and because the system does not check the password for local connections, even if the server is configured in share-level security mode, the operating system does not save or return a share's password set by the NetShareSetInfo function.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi2_passwd;
            }

            /// <summary>
            /// The SHARE_TYPE enumeration specifies the type of resource being shared.
            /// </summary>
            public enum SHARE_TYPE : uint
            {
                STYPE_DISKTREE = 0,
                STYPE_PRINTQ = 1,
                STYPE_DEVICE = 2,
                STYPE_IPC = 3,
                /// <summary>
                /// High bit flag combined with a base type; it is masked off before the base type
                /// is compared.
                /// </summary>
                STYPE_SPECIAL = 0x80000000
            }

            /// <summary>
            /// The NetShareEnum function retrieves information about each shared resource on a server.
            /// </summary>
            [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
            public static extern int NetShareEnum(
                StringBuilder ServerName,
                int level,
                ref IntPtr bufPtr,
                uint prefmaxlen,
                ref int entriesread,
                ref int totalentries,
                ref int resume_handle);

            /// <summary>
            /// The NetApiBufferFree function frees the memory that the NetApiBufferAllocate function allocates.
            /// </summary>
            [DllImport("Netapi32.dll")]
            public static extern int NetApiBufferFree(IntPtr Buffer);
        }
        #endregion
    }
}
