/*
 * Converts PowerShell input into the service's account, file type and alternate profile objects
 * and back, and turns a PSCredential into a user name plus encoded password bytes. Input strings
 * take three shapes: text written like a deserialized object, "@{Key=value; ...}", whose values
 * are pulled out by key; a slash-separated account name; or a plain name. The reverse converters
 * map each object back to one string. Each array method returns null for null input rather than an
 * empty array.
 */
using System;
using Obrotro.XenApp.Commands;
using Obrotro.XenApp.Service;
using System.Linq;
using System.Management.Automation;
using System.Runtime.InteropServices;
using System.Security;

namespace Obrotro.XenApp.Core
{
    public static class DataConverter
    {
        #region converting XAaccount

        private const string NTDomTypeDescriptor = "NT";
        private const string NdsTypeDescriptor = "NDS";
        /// <summary>
        /// Exact, case-sensitive match: NT gives NTDomain, NDS gives NovellDirectoryServices,
        /// anything else NotSpecified.
        /// </summary>
        private static AccountAuthorityType ToAccountAuthorityType(string aa)
        {
            if (aa == DataConverter.NTDomTypeDescriptor)
                return AccountAuthorityType.NTDomain;
            else if (aa == DataConverter.NdsTypeDescriptor)
                return AccountAuthorityType.NovellDirectoryServices;
            else
                return AccountAuthorityType.NotSpecified;
        }

        private const char DNDelimiter = '/';

        /// <summary>
        /// The whole string is kept as AccountId. When it holds a slash, the text before the first
        /// slash picks the authority type and the text after it, up to any second slash, becomes
        /// PrimaryName: NT/DOMAIN1/user1 gives NTDomain with PrimaryName DOMAIN1.
        /// </summary>
        internal static XAAccount GetXAAccountByDn(string dn)
        {
            var ret = new XAAccount();
            ret.AccountId = dn;
            if (IsAccountDn(dn))
            {
                var splits = dn.Split(DNDelimiter);
                ret.AccountAuthority = new XAAccountAuthority
                {
                    PrimaryName = splits[1],
                    AliasName = "",
                    AccountAuthorityType = DataConverter.ToAccountAuthorityType(splits[0])
                };
            }
            return ret;
        }

        internal static XAAccount GetXAAccountByFullName(string fullName)
        {
            return new XAAccount(fullName);
        }

        /// <summary>
        /// A string counts as a DN when splitting on slash yields at least two parts, so a lone
        /// leading or trailing slash also qualifies; null never does.
        /// </summary>
        internal static bool IsAccountDn(string test)
        {
            if (test == null)
            {
                return false;
            }
            var splits = test.Split(DNDelimiter);
            return (splits.Length >= 2);
        }

        /// <summary>
        /// The @{...} form is tested first because such text can also contain a slash and would
        /// otherwise be taken as a DN.
        /// </summary>
        internal static XAAccount GetXAAccountByInputString(string account)
        {
            return 
                IsDeserializedType(account) ? GetXAAccountByDeserializedType(account) :
                IsAccountDn(account) ? GetXAAccountByDn(account) :
                GetXAAccountByFullName(account);
        }

        /// <summary>
        /// Prefers AccountId, parsed as a DN, over DisplayName, taken as a full name; returns null
        /// when neither key has a value followed by a semicolon.
        /// </summary>
        private static XAAccount GetXAAccountByDeserializedType(string account)
        {
            var val = GetDeserializedTypeByKey(account, "AccountId=");
            if (!string.IsNullOrEmpty(val))
            {
                return GetXAAccountByDn(val);
            }
            val = GetDeserializedTypeByKey(account, "DisplayName=");
            if (!string.IsNullOrEmpty(val))
            {
                return GetXAAccountByFullName(val);
            }
            return null;
        }

        /// <summary>
        /// Finds the key anywhere in the text, ignoring case, and returns what follows it up to the
        /// next semicolon, or null if the key is missing or no semicolon follows. For
        /// "@{AccountId=NT/D/u; DisplayName=u}" and AccountId= the result is NT/D/u.
        /// </summary>
        private static string GetDeserializedTypeByKey(string account, string key)
        {
            const string terminator = ";";
            string ret = null;
            var beginIdx = account.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (beginIdx != -1)
            {
                var substr = account.Substring(beginIdx + key.Length);
                var endIdx = substr.IndexOf(terminator, StringComparison.OrdinalIgnoreCase);
                if (endIdx != -1)
                {
                    ret = substr.Substring(0, endIdx);
                }
            }
            return ret;
        }

        /// <summary>
        /// Only the outer @{ and } are checked; the content between them is not examined.
        /// </summary>
        private static bool IsDeserializedType(string account)
        {
            return (account.StartsWith("@{", StringComparison.OrdinalIgnoreCase) &&
                    account.EndsWith("}", StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region converting XAFileType
        public static XAFileType[] GetFileTypesFromInputStrings(string[] names)
        {
            if (names == null)
            {
                return null;
            }
            return names.Select(name => GetFileTypeFromInputString(name)).ToArray();
        }

        private static XAFileType GetFileTypeFromInputString(string fileType)
        {
            return IsDeserializedType(fileType) ?
                new XAFileType { FileTypeName = GetDeserializedTypeByKey(fileType, "Name=") } :
                new XAFileType { FileTypeName = fileType };
        }

        public static string[] GetInputStringsFromFileTypes(XAFileType[] fileTypes)
        {
            if (fileTypes == null)
            {
                return null;
            }
            return fileTypes.Select(ft => ft.FileTypeName).ToArray();
        }

        #endregion

        #region converting XAAlertnateProfile

        private static AlternateProfile GetAlternateProfileFromInputString(string str)
        {
            return IsDeserializedType(str) ? 
                new AlternateProfile { IPRange = GetDeserializedTypeByKey(str.Substring(0, str.Length - 1) + ";", "IPRange="), ProfileLocation = GetDeserializedTypeByKey(str.Substring(0, str.Length - 1) + ";", "ProfileLocation=") } :
                new AlternateProfile(str);
        }

        public static string[] GetInputStringsFromAlternateProfiles(AlternateProfile[] profiles)
        {
            if (profiles == null)
            {
                return null;
            }
            return profiles.Select(prof => prof.ToString()).ToArray();
        }

        public static AlternateProfile[] GetAlternateProfilesFromInputStrings(string[] profiles)
        {
            if (profiles == null)
            {
                return null;
            }
            return profiles.Select(prof => GetAlternateProfileFromInputString(prof)).ToArray();
        }

        #endregion

        #region converting XAAccount

        public static XAAccount[] GetXAAccountsFromInputStrings(string[] accounts)
        {
            if (accounts == null)
            {
                return null;
            }
            return Array.ConvertAll(accounts, new Converter<string, XAAccount>(GetXAAccountByInputString));
        }

        /// <summary>
        /// A non-null AccountId comes back unchanged, so a DN account yields the same DN text that
        /// GetXAAccountByInputString accepts.
        /// </summary>
        internal static string GetInputStringFromXAAccount(XAAccount account)
        {
            return account.AccountId == null ? account.AccountDisplayName : account.AccountId;
        }

        public static string[] GetInputStringsFromXAAccounts(XAAccount[] accounts)
        {
            if (accounts == null)
            {
                return null;
            }
            return Array.ConvertAll(accounts, new Converter<XAAccount, string>(GetInputStringFromXAAccount));
        }

        #endregion

        #region converting ObrotroCredential

        /// <summary>
        /// A null credential gives null; otherwise the user name is copied and the password is
        /// encoded by SecureStringToImaPassword.
        /// </summary>
        public static ObrotroCredential ToObrotroCredential(PSCredential cred)
        {
            return cred == null ? null : new ObrotroCredential { UserName = cred.UserName, Password = DataConverter.SecureStringToImaPassword(cred.Password) };
        }

        private const byte PasswordEncryptionSeed = 0x53; //83
        /// <summary>
        /// The first byte is XORed with the seed, and each later byte with the previous output byte
        /// XORed with the seed. This runs over the UTF-16 text plus its two-byte terminator: for
        /// "A" the bytes 41 00 00 00 become 12 41 12 41.
        /// </summary>
        public static byte[] SecureStringToImaPassword(SecureString password)
        {
            var bstr = Marshal.SecureStringToGlobalAllocUnicode(password);
            // The finally block zeroes and frees the unmanaged copy even when encoding throws.
            try
            {
                // find out how many characters are in the unmanaged string
                // plus add two to also copy the 2 byte null terminator

                int count = 0;
                // Steps two bytes at a time until it reaches a zero UTF-16 unit, giving the byte
                // length of the text.
                while ((Marshal.ReadInt16(bstr, count)) != 0)
                {
                    count += 2;
                }

                count += 2;

                byte[] passwordBytes = new byte[count];

                passwordBytes[0] = (byte)(Marshal.ReadByte(bstr, 0) ^ PasswordEncryptionSeed);

                for (int i = 1; i < count; i++)
                {
                    passwordBytes[i] = (byte)(Marshal.ReadByte(bstr, i) ^ (passwordBytes[i - 1] ^ PasswordEncryptionSeed));
                }

                return passwordBytes;
            }
            finally
            {
                // release the unmanaged string
                Marshal.ZeroFreeGlobalAllocUnicode(bstr);
            }
        }

        #endregion
    }
}
