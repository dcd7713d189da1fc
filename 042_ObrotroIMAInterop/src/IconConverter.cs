/*
 * Wraps the Obrotro.IconConverter library for icon format conversion, icon extraction from files,
 * file types and URIs, and format listing, and adds two functions of its own. GetServerShares
 * calls the Netapi32 NetShareEnum function to map the local paths of a server's disk shares to
 * their UNC names. RemoveUnsupportedFormats filters an icon down to the images that are no taller
 * than 48 pixels. The private NativeMethods class holds the P/Invoke declarations and the share
 * structures that GetServerShares reads out of the unmanaged buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obrotro.IconConverter;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using System.Security;
using System.Globalization;

namespace Obrotro.IMA.Interop
{
    internal class IconConverter : IIconConverter
    {
        public byte[] ToIco(byte[] iconData)
        {
            return Obrotro.IconConverter.ConvertIcon.ToIco(iconData);
        }
        public byte[] ToPNIconV1(byte[] icon)
        {
            return Obrotro.IconConverter.ConvertIcon.ToPNIconV1(icon);
        }
        public byte[] ToPNIconV2(byte[] icon)
        {
            return Obrotro.IconConverter.ConvertIcon.ToPNIconV2(icon);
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
            return FormatIco.GetIconFormatInfo(ico).Select(format => format.ToString());
        }
        /// <summary>Retrieves share information for the specified server.</summary>
        public IDictionary<string, string> GetServerShares(string serverName)
        {
            // NetShareEnum takes the server in "\\name" form, so "srv1" becomes "\\srv1".
            StringBuilder serverNamePath = new StringBuilder(@"\\");
            serverNamePath.Append(serverName);

            var shareBuffer = IntPtr.Zero;
            int iEntriesRead = 0;
            int iTotalEntries = 0;
            int iResumeHandle = 0;

            // Level 2 returns path which require admin privileges. If we don't have admin privileges then fallback to using Level 1.
            int iLevel = 2;
            Dictionary<string, string> results = new Dictionary<string, string>();
            // Passing uint.MaxValue as the preferred maximum length asks for all entries in one
            // buffer, so the resume handle is never used for a follow-up call.
            var wApiRetval = NativeMethods.NetShareEnum(
                                                serverNamePath,
                                                iLevel,
                                                ref shareBuffer,
                                                uint.MaxValue,
                                                ref iEntriesRead,
                                                ref iTotalEntries,
                                                ref iResumeHandle);

            // Only an access-denied result retries at level 1; any other error goes on to the
            // failure check below.
            if (wApiRetval == NativeMethods.ERROR_ACCESS_DENIED)
            {
                iLevel = 1;
                wApiRetval = NativeMethods.NetShareEnum(
                                                serverNamePath,
                                                iLevel,
                                                ref shareBuffer,
                                                uint.MaxValue,
                                                ref iEntriesRead,
                                                ref iTotalEntries,
                                                ref iResumeHandle);
            }
            
            // On failure or an empty list the method returns an empty dictionary, and it frees any
            // buffer the call allocated.
            if (wApiRetval != NativeMethods.ERROR_SUCCESS || iEntriesRead == 0)
            {
                if (shareBuffer != IntPtr.Zero)
                {
                    NativeMethods.NetApiBufferFree(shareBuffer);
                }

                return results;
            }

            // The entries lie back to back in the buffer, so each one starts at the buffer address
            // plus its index times the size of the structure for the level in use.
            Type t = iLevel == 2 ? typeof(NativeMethods.SHARE_INFO_2) : typeof(NativeMethods.SHARE_INFO_1);
            int iIncrement = Marshal.SizeOf(t);
            for (int i = 0; i < iEntriesRead; i++)
            {
                // Enumerate entries.
                IntPtr itr = new IntPtr(shareBuffer.ToInt64() + (i * iIncrement));
                if (iLevel == 2)
                {
                    
                    var shi2 = (NativeMethods.SHARE_INFO_2)Marshal.PtrToStructure(itr, t);
                    // Clearing the STYPE_SPECIAL bit lets administrative disk shares such as "C$"
                    // count as disk shares too.
                    var shi2_type = shi2.shi2_type & ~(uint)NativeMethods.SHARE_TYPE.STYPE_SPECIAL;
                    
                    if (shi2_type == (uint)NativeMethods.SHARE_TYPE.STYPE_DISKTREE)
                    {
                        // Keys are local paths and values are UNC paths, so a share "Data" at
                        // "D:\Data" on "srv1" gives results["D:\Data"] = "\\srv1\Data"; a later
                        // share on the same path overwrites the earlier one.
                        results[shi2.shi2_path] = string.Format(CultureInfo.InvariantCulture, @"\\{0}\{1}", serverName, shi2.shi2_netname);
                    }
                }
                else
                {
                    var shi1 = (NativeMethods.SHARE_INFO_1)Marshal.PtrToStructure(itr, t);
                    var shi1_type = shi1.shi1_type & ~(uint)NativeMethods.SHARE_TYPE.STYPE_SPECIAL;

                    // When iLevel = 1 (which we use when we're not running as administrator) no local path
                    // is returned, only a share name such as "c$", so we derive the drive path from the share name.
                    // Only drive admin shares (a letter followed by "$") are included in our results.
                    if (shi1_type == (uint)NativeMethods.SHARE_TYPE.STYPE_DISKTREE 
                        && shi1.shi1_netname.Length == 2 // "c$"
                        && shi1.shi1_netname[1] == '$') // Only get diskdrives (admin shares)
                    {
                        // The drive letter keeps the case of the share name, so "c$" on "srv1"
                        // gives results["c:\"] = "\\srv1\c$".
                        results[shi1.shi1_netname[0] + ":\\"] = string.Format(CultureInfo.InvariantCulture, @"\\{0}\{1}", serverName, shi1.shi1_netname);
                    }
                }
            }

            // NetShareEnum allocated this buffer, so it is released with NetApiBufferFree once
            // every entry has been copied into managed strings.
            NativeMethods.NetApiBufferFree(shareBuffer);

            return results;
        }

        /// <summary>
        /// Splits the icon into one icon per format and keeps a piece only when none of its images
        /// is taller than 48 pixels. The kept pieces are merged in order with CombineIcos. For
        /// pieces at 16, 32, 48 and 256 pixels, the result holds the first three. When every piece
        /// is dropped, or none is produced, the method returns null.
        /// </summary>
        public byte[] RemoveUnsupportedFormats(byte[] iconData)
        {
            byte[] combinedIcos = null;
            var iconFormats = Obrotro.IconConverter.FormatIco.SplitIcoByFormat(iconData);
            foreach (var iconFormat in iconFormats)
            {
                var allFormats = Obrotro.IconConverter.FormatIco.GetIconFormatInfo(iconFormat);

                // Up to 48px is healthy for generic icons for any version of the Receiver
                var hasUnsupportedFormats = allFormats
                    .Any(x => x.ImageSize.Height > 48);

                if (!hasUnsupportedFormats)
                {
                    if (combinedIcos == null)
                    {
                        combinedIcos = iconFormat;
                    }
                    else
                    {
                        combinedIcos = Obrotro.IconConverter.FormatIco.CombineIcos(combinedIcos, iconFormat);
                    }
                }
            }

            return combinedIcos;
        }

        private static class NativeMethods
        {
            public const int ERROR_SUCCESS = 0;
            public const int ERROR_ACCESS_DENIED = 5;

            /// <summary>
            /// With CharSet.Unicode the server name and the strings in the returned structures are
            /// wide-character strings, matching the LPWStr fields below.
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

            /// <summary>Frees the buffer that NetShareEnum allocates.</summary>
            [DllImport("Netapi32.dll")]
            public static extern int NetApiBufferFree(IntPtr Buffer);

            /// <summary>SHARE_INFO_1 share information structure.</summary>
            public struct SHARE_INFO_1
            {
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi1_netname;
                public uint shi1_type;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi1_remark;
            }

            /// <summary>SHARE_INFO_2 share information structure.</summary>
            public struct SHARE_INFO_2
            {
                /// <summary>
                /// The fields follow the native SHARE_INFO_2 order because PtrToStructure fills
                /// them sequentially from the buffer; shi2_path is the local path that
                /// GetServerShares uses as the dictionary key.
                /// </summary>
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi2_netname;
                public uint shi2_type;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi2_remark;
                public int shi2_permissions;
                public int max_uses;
                public int current_uses;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi2_path;
                [MarshalAs(UnmanagedType.LPWStr)]
                public string shi2_passwd;
            }

            public enum SHARE_TYPE : uint
            {
                STYPE_DISKTREE = 0x0,
                STYPE_PRINTQ = 0x1,
                STYPE_DEVICE = 0x2,
                STYPE_IPC = 0x3,
                /// <summary>
                /// STYPE_SPECIAL is a flag bit combined with one of the base types above rather
                /// than a type of its own, which is why GetServerShares masks it out before
                /// comparing.
                /// </summary>
                STYPE_SPECIAL = 0x80000000,
            }
        }
    }
}
