/*
 * Converts between the names and identifiers of Windows groups and Active Directory containers.
 * Groups go between NT account names and SID strings through SecurityIdentifier and NTAccount
 * translation. Organizational units go between LDAP paths and GUIDs by binding DirectoryEntry
 * objects. ServerGroupToSid and OUToGuid return input that already parses as a SID or GUID without
 * touching the directory, using IsSid, IsGuid and ToGuid. When user is null the directory is bound
 * with the caller's own security context instead of the given user and password.
 */
using System;
using System.DirectoryServices;
using System.Globalization;
using System.Security.Principal;

namespace Obrotro.IMA.Interop
{
    internal class DirectoryServices : IDirectoryServices
    {
        public string SidToServerGroup(string sid)
        {
            var si = new SecurityIdentifier(sid);
            // Translation resolves the SID against the account store and gives a "DOMAIN\name"
            // style value.
            var ntaccount = (NTAccount)si.Translate(typeof(NTAccount));
            return ntaccount.Value;
        }

        public string ServerGroupToSid(string group)
        {
            if (IsSid(group))
            {
                return group;
            }

            var ntaccount = new NTAccount(group);
            var si = (SecurityIdentifier)ntaccount.Translate(typeof(SecurityIdentifier));
            return si.Value;
        }

        public string GuidToOU(string guid, string user, string password)
        {
            DirectoryEntry root = null;
            // The "<GUID=...>" binding path addresses the object by its GUID rather than by its
            // name.
            var dirEntryPath = string.Format(CultureInfo.InvariantCulture, "{0}<GUID={1}>", ldap, guid);
            if (user != null)
            {
                root = new DirectoryEntry(dirEntryPath, user, password);
            }
            else
            {
                root = new DirectoryEntry(dirEntryPath);
            }

            var searcher = new DirectorySearcher(root);
            var result = searcher.FindOne();
            return (result.Path.Substring(ldap.Length));
        }

        private static readonly string ldap = "LDAP://";
        private static byte[] FromHex(string s)
        {
            var result = new byte[s.Length / 2];
            var a = 0;
            var b = 0;
            while (a < s.Length)
            {
                result[b] = byte.Parse(s.Substring(a, 2),
                                          NumberStyles.HexNumber,
                                          CultureInfo.InvariantCulture);
                a += 2;
                b++;
            }

            return result;
        }

        private static Guid ToGuid(string s)
        {
            // A string without dashes is read as raw bytes through FromHex, and Guid(byte[]) takes
            // its first three fields little-endian, so "00112233445566778899aabbccddeeff" gives
            // "33221100-5544-7766-8899-aabbccddeeff"; a string with dashes is parsed as text.
            return s.IndexOf('-') == -1 ? new Guid(FromHex(s)) : new Guid(s);
        }

        public string OUToGuid(string ou, string user, string password)
        {
            DirectoryEntry root;
            if (IsGuid(ou))
            {
                var guid = ToGuid(ou);
                return guid.ToString();
            }

            root = null;
            if (user != null)
            {
                root = new DirectoryEntry(ldap + ou, user, password);
            }
            else
            {
                root = new DirectoryEntry(ldap + ou);
            }

            // Reading SchemaClassName forces the bind to the directory; only entries whose class
            // name contains organizationalUnit or domain are accepted.
            if (!root.SchemaClassName.Contains("organizationalUnit") && !root.SchemaClassName.Contains("domain"))
            {
                throw new ArgumentException(LocalizedStrings.ErrorNotOrganizationalUnit(ou));
            }

            return root.Guid.ToString();
        }

        private static bool IsSid(string group)
        {
            try
            {
                var si = new SecurityIdentifier(group);
                // The SecurityIdentifier constructor throws ArgumentException for text that is not
                // in SID form, and that case is reported as false.
                return (si.Value != null);
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private static bool IsGuid(string ou)
        {
            try
            {
                var guid = new Guid(ou);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
