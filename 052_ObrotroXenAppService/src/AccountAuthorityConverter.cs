/*
 * Translates account authorities between the command-side forms (XAAccountAuthority and the
 * AccountAuthorityType enum) and the IMA forms (type strings and IMA info structs). It also
 * resolves a batch of accounts that share one authority through ImaInterop.User. The two type
 * converters invert each other for NT and NDS only; any other value becomes Unknown or an empty
 * string. ResolveAccountDNForSameAA makes two IMA calls in a fixed order, name to DN and then DN
 * back to account details. It writes the results into the elements of the passed array and reports
 * failures to the ErrorHandler.
 */
using System;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    static class AccountAuthorityConverter
    {
        /// <summary>
        /// The match is exact and case-sensitive, so "nt" or a null string gives Unknown.
        /// </summary>
        public static AccountAuthorityType ToAccountAuthorityType(string aa)
        {
            if (aa == "NT")
                return AccountAuthorityType.NTDomain;

            if (aa == "NDS")
                return AccountAuthorityType.Nds;

            return AccountAuthorityType.Unknown;
        }

        public static string ToImaAccountAuthorityType(AccountAuthorityType type)
        {
            if (type == AccountAuthorityType.NTDomain)
                return "NT";

            if (type == AccountAuthorityType.Nds)
                return "NDS";

            return "";
        }

        /// <summary>
        /// A DN without '/' is taken as a bare NT domain name. Otherwise segment 1 is the type and
        /// segment 2 the name, so "x/NT/CORP/u" yields an NTDomain authority named CORP. Input
        /// containing a slash needs at least three segments, because index 2 is read.
        /// </summary>
        public static XAAccountAuthority GetXAAccountAuthorityByDN(string dn)
        {
            string[] items = dn.Split(new char[] { '/' });
            if (items.Length == 1)
            {
                return new XAAccountAuthority()
                {
                    PrimaryName = dn,
                    AliasName = dn,
                    AccountAuthorityType = AccountAuthorityType.NTDomain
                };
            }
            string name = items[2];
            AccountAuthorityType type = ToAccountAuthorityType(items[1]);
            return new XAAccountAuthority()
            {
                PrimaryName = name,
                AliasName = name,
                AccountAuthorityType = type
            };
        }

        /// <summary>
        /// Every account is resolved against the authority of accts[0], since only its type and
        /// alias name are sent to IMA. Returns false on empty input, on a failed IMA call, or when
        /// any account comes back without a DN.
        /// </summary>
        public static bool ResolveAccountDNForSameAA(XAAccount[] accts, ImaCredential cred, ErrorHandler handler)
        {
            if (accts == null || accts.Length == 0)
            {
                return false;
            }

            ImaAccountDN[] dns;

            ImaAccountBasicInfo[] imaUsers = Array.ConvertAll<XAAccount, ImaAccountBasicInfo>(
                accts,
                AccountConverter.ToImaAccountBasicInfo
            );

            string imaAaType = ToImaAccountAuthorityType(accts[0].AccountAuthority.AccountAuthorityType);
            string imaAaName = accts[0].AccountAuthority.AliasName;
            if (!handler.CheckImaError(ImaInterop.User.BatchResolveAccountNameToDN(imaAaType, imaAaName, imaUsers, out dns), LocalizedStrings.ErrorResolvingAccounts(accts[0].AccountAuthority.AliasName), "BatchResolveAccountNameToDN", null))
            {
                return false;
            }

            ImaAccountResolveInfo[] resolveInfo;
            string intDomain;

            // The DNs from the first call are resolved again with the credential to fetch user
            // name, other names, LDAP path and type. Both result arrays are read by the same index
            // as accts.
            if (!handler.CheckImaError(ImaInterop.User.BatchResolveDNToAccountNameExt2(imaAaType, imaAaName, cred, dns, out intDomain, out resolveInfo), LocalizedStrings.ErrorResolvingAccounts(accts[0].AccountAuthority.AliasName), "BatchResolveAccountNameToDN", null))
            {
                return false;
            }

            int unresolved = 0;
            for (int i = 0; i < accts.Length; i++)
            {
                // An unresolved account is reported but still processed, so its AccountId is set
                // to that null or empty DN.
                if (String.IsNullOrEmpty(dns[i].AcctDN))
                {
                    unresolved++;
                    handler.AddError(LocalizedStrings.ErrorResolvingAccount(accts[i].AccountDisplayName), "BatchResolveAccountNameToDN", ImaUtil.ImaResultEntryNotFound, accts[i].AccountDisplayName);
                }
                accts[i].AccountId = dns[i].AcctDN;
                accts[i].AccountName = resolveInfo[i].UserName;
                // The display name is replaced only when IMA returns a non-empty second other
                // name; otherwise the existing value stays.
                if (!String.IsNullOrEmpty(resolveInfo[i].OtherName2))
                {
                    accts[i].AccountDisplayName = resolveInfo[i].OtherName2;
                }
                accts[i].OtherName = resolveInfo[i].OtherName1;
                accts[i].SearchPath = resolveInfo[i].LdapDN;
                accts[i].AccountType = AccountConverter.ToAccountType(resolveInfo[i].AccountType);
            }

            return unresolved == 0;
        }

        /// <summary>
        /// PrimaryName is upper-cased, so a null name throws here.
        /// </summary>
        public static ImaAABasicInfo ToImaAABasicInfo(XAAccountAuthority aa)
        {
            return new ImaAABasicInfo()
            {
                PrimaryName = aa.PrimaryName.ToUpperInvariant(),
                TypeDesc = ToImaAccountAuthorityType(aa.AccountAuthorityType)
            };
        }

        /// <summary>
        /// Convert a account authority in string format to ImaAAInfo
        /// input aa string format: type/primaryname
        /// </summary>
        /// <param name="aa"></param>
        /// <returns></returns>
        public static ImaAAInfo ToImaAAInfo(string aa)
        {
            // Exactly two segments give type and name, so "NDS/Org" becomes NDS and ORG. Any other
            // count, including "a/b/c", becomes NT with the whole string upper-cased. The type
            // text is copied without checking it.
            ImaAAInfo imaInfo = new ImaAAInfo();
            string[] parts = aa.Split('/');
            if (parts.Length == 2)
            {
                imaInfo.TypeDesc = parts[0];
                imaInfo.PrimaryName = parts[1].ToUpperInvariant();
            }
            else
            {
                // default as NT
                imaInfo.TypeDesc = "NT";
                imaInfo.PrimaryName = aa.ToUpperInvariant();
            }

            return imaInfo;
        }

        /// <summary>
        /// The type text goes through ToAccountAuthorityType, so unrecognised text becomes Unknown;
        /// IndentLevel is cast to a nullable int.
        /// </summary>
        public static XAAccountAuthority ToXAAccountAuthority(ImaAAInfo aa, bool? isPrimary)
        {
            return new XAAccountAuthority()
            {
                PrimaryName = aa.PrimaryName,
                AliasName = aa.AliasName,
                AccountAuthorityType = ToAccountAuthorityType(aa.TypeDesc),
                IsPrimary = isPrimary,
                IsLocal = aa.LocalScope,
                IndentLevel = (int?)aa.IndentLevel
            };
        }
    }
}
