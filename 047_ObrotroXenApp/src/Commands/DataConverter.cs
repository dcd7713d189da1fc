/*
 * Converts between the strings that PowerShell cmdlets receive or return and the service's
 * account, file type, alternate profile and credential objects. Each input string is first tested
 * for the "@{Key=value;...}" form that deserialized objects take, and values are pulled from it by
 * key with GetDeserializedTypeByKey. Otherwise, account strings containing '/' are read as
 * "authority type/name/..." paths, and any other string is used whole. The public array methods
 * return null for a null array and convert each element with Array.ConvertAll, so the output keeps
 * the input's length and order. The reverse methods turn objects back into their plain string
 * form.
 */
using System;
using Obrotro.XenApp.Commands;
using System.IO;

namespace Obrotro.XenApp.Commands
{
    public static class DataConverter
    {
        private const string NTDomTypeDescriptor  = "NT";
        private const string NdsTypeDescriptor = "NDS";
        private const char DNDelimiter = '/';

        /// <summary>
        /// The markers are matched exactly and case-sensitively against the first part of an
        /// account path, so "nt" or "Nds " gives Unknown.
        /// </summary>
        private static AccountAuthorityType ToAccountAuthorityType(string aa)
        {
            if (aa == NTDomTypeDescriptor)
            {
                return AccountAuthorityType.NTDomain;
            }

            if (aa == NdsTypeDescriptor)
            {
                return AccountAuthorityType.Nds;
            }

            return AccountAuthorityType.Unknown;
        }

        /// <summary>
        /// AccountId is always set to the whole input, so the original string survives; the
        /// authority is filled in only for path input. Example: "NT/domain1/group1" gives type
        /// NTDomain and PrimaryName "domain1", and the third part appears only in AccountId. A null
        /// or slash-free string yields an account with just AccountId set.
        /// </summary>
        internal static XAAccount GetXAAccountByDn(string dn )
        {
            XAAccount account = new XAAccount();
            account.AccountId = dn    ;
            if (IsAccountDn(dn))
            {
                String[] dnParts = dn.Split(DNDelimiter);
                account.AccountAuthority = new XAAccountAuthority()
                {
                    PrimaryName = dnParts[1],
                    AliasName = "",
                    AccountAuthorityType = ToAccountAuthorityType(dnParts[0])
                };
            }
            return account;
        }

        internal static XAAccount GetXAAccountByFullName(string fullName)
        {
            return new XAAccount(fullName);
        }

        /// <summary>
        /// Any string with at least one '/' counts, even "/" itself. It splits into two empty parts
        /// and so gives an authority of type Unknown with an empty name.
        /// </summary>
        internal static Boolean IsAccountDn(string test)
        {
            if (test == null) return false;
            string[] parsed = test.Split(DNDelimiter);
            // AA1/domain1/group1
            return parsed.Length >= 2;
        }

        /// <summary>
        /// The "@{...}" test must come first. A deserialized account such as "@{AccountId=NT/d/g}"
        /// also contains '/', and as a path it would be read with "@{AccountId=NT" as its authority
        /// type. The input must not be null, because IsDeserializedType calls StartsWith on it
        /// before any null check.
        /// </summary>
        internal static XAAccount GetXAAccountByInputString(string account)
        {
            if (IsDeserializedType(account))
                return GetXAAccountByDeserializedType(account);

            if (IsAccountDn(account))
                return DataConverter.GetXAAccountByDn(account);
            else
                return DataConverter.GetXAAccountByFullName(account);
        }

        /// <summary>
        /// Handles conversion of a deserialized type created for remoting.
        /// </summary>
        /// <param name="account">string representation of the type.</param>
        /// <returns>XAAccountType from the representation.</returns>
        private static XAAccount GetXAAccountByDeserializedType(string account)
        {
            // AccountId wins when both keys are present. Its value goes through the path parser,
            // so a value without '/' becomes an account holding only AccountId. An empty value
            // such as "AccountId=;" counts as missing.
            string accountId = GetDeserializedTypeByKey(account, "AccountId=");
            if (!string.IsNullOrEmpty(accountId))
            {
                return DataConverter.GetXAAccountByDn(accountId);
            }
            else
            {
                string displayName = GetDeserializedTypeByKey(account, "DisplayName=");
                // With neither key present the method returns null, so
                // GetXAAccountsFromInputStrings can return arrays that contain null entries.
                if (!string.IsNullOrEmpty(displayName))
                {
                    return DataConverter.GetXAAccountByFullName(displayName);
                }
                else { return null; }
            }
        }

        /// <summary>
        /// Returns the text between the key, matched case-insensitively, and the next ';'. A value
        /// that ends at the closing "}" without a ';' after it runs up to that brace.
        /// Example: "@{Name=.jpg;Description=type}" with key "Name=" gives ".jpg".
        /// </summary>
        private static string GetDeserializedTypeByKey(string account, string key)
        {
            string result = null;
            // The first occurrence of the key is used, and a key that is missing entirely leaves
            // the result null.
            int loc = account.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (loc != -1)
            {
                string aaStr = account.Substring(loc + key.Length);
                loc = aaStr.IndexOf(";", StringComparison.OrdinalIgnoreCase);
                if (loc != -1)
                {
                    result = aaStr.Substring(0, loc);
                }
                else if (aaStr.EndsWith("}", StringComparison.Ordinal))
                {
                    result = aaStr.Substring(0, aaStr.Length - 1);
                }
            }
            return result != null ? result : null;   
        }

        /// <summary>
        /// Only the first two and the last character decide. "@{}" qualifies, while "@{Name=.jpg} "
        /// with a trailing space does not and is treated as a plain string.
        /// </summary>
        private static bool IsDeserializedType(string account)
        {
            return account.StartsWith("@{", StringComparison.OrdinalIgnoreCase) &&
                account.EndsWith("}", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Converts PowerShell file types to XAFileType
        /// We support two kinds of input types..
        /// 1) Deserialized names of types from PowerShell. ex.: "@{Name=.jpg;Description=type}"
        /// 2) File extension names. ex.: ".jpg"
        /// </summary>
        /// <param name="names">input file type names</param>
        /// <returns>converted XAFileType values.</returns>
        public static XAFileType[] GetFileTypesFromInputStrings(string[] names)
        {
            if (names == null) return null;
            return Array.ConvertAll(names, name => GetFileTypeFromInputString(name));
        }

        /// <summary>
        /// A deserialized string without "Name=" gives a file type whose FileTypeName is null; a
        /// plain string such as ".jpg" is used unchanged.
        /// </summary>
        private static XAFileType GetFileTypeFromInputString(string fileType)
        {
            if (IsDeserializedType(fileType))
            {
                return new XAFileType()
                {
                    FileTypeName = GetDeserializedTypeByKey(fileType, "Name=")
                };
            }
            else
            {
                return new XAFileType()
                {
                    FileTypeName = fileType
                };
            }
        }

        /// <summary>
        /// Only names are returned, so "@{Name=.jpg;Description=type}" read in and written back
        /// comes out as ".jpg". A null element throws.
        /// </summary>
        public static string[] GetInputStringsFromFileTypes(XAFileType[] fileTypes)
        {
            if (fileTypes == null) return null;
            return Array.ConvertAll(fileTypes, ft => ft.FileTypeName);
        }

        /// <summary>
        /// In the "@{...}" form each missing key leaves that property null; any other string goes
        /// whole to the AlternateProfile constructor.
        /// </summary>
        private static AlternateProfile GetAlternateProfileFromInputString(string str)
        {
            if (IsDeserializedType(str))
            {
                return new AlternateProfile()
                {
                    IPRange = GetDeserializedTypeByKey(str, "IPRange="),
                    ProfileLocation = GetDeserializedTypeByKey(str, "ProfileLocation=")
                };
            }
            return new AlternateProfile(str);
        }

        public static string[] GetInputStringsFromAlternateProfiles(AlternateProfile[] profiles)
        {
            if (profiles == null) return null;
            return Array.ConvertAll(profiles, prof => prof.ToString());
        }

        public static AlternateProfile[] GetAlternateProfilesFromInputStrings(string[] profiles)
        {
            if (profiles == null) return null;
            return Array.ConvertAll(profiles, prof => GetAlternateProfileFromInputString(prof));
        }

        public static XAAccount[] GetXAAccountsFromInputStrings(string[] accounts)
        {
            if (accounts == null) return null;
            return Array.ConvertAll<string, XAAccount>(accounts, new Converter<string, XAAccount>(GetXAAccountByInputString));
        }

        /// <summary>
        /// AccountId is preferred because GetXAAccountByDn keeps the full input there; accounts
        /// without an AccountId fall back to AccountDisplayName. A null account throws.
        /// </summary>
        internal static string GetInputStringFromXAAccount(XAAccount account)
        {
            if (account.AccountId != null)
            {
                return account.AccountId;
            }
            return account.AccountDisplayName;
        }

        public static string[] GetInputStringsFromXAAccounts(XAAccount[] accounts)
        {
            if (accounts == null) return null;
            return Array.ConvertAll<XAAccount, string>(accounts, new Converter<XAAccount, string>(GetInputStringFromXAAccount));
        }

        // $null is legal, and should not cause an exception
        public static Obrotro.XenApp.Service.ObrotroCredential ToObrotroCredential(System.Management.Automation.PSCredential cred)
        {
            if (cred == null)
                return null;
            // UserName from PSCredential will not strip out the lead "\".  However the CerificateValidate methods for Hmac
            // does not like the lead "\".  So perform the following.
            return new Obrotro.XenApp.Service.ObrotroCredential()
            {
                UserName = cred.UserName.StartsWith("\\", StringComparison.OrdinalIgnoreCase) ? cred.UserName.Substring(1) : cred.UserName,
                Password = cred.Password
            };
        }
    }
}
