/*
 * Converts accounts between IMA structures and XAAccount objects, parses user input strings into
 * accounts, and resolves names to DNs and DNs to account details through ImaInterop.User. DN lists
 * are first bucketed by authority with GroupDnsByAuthority. Each bucket is then resolved one DN
 * per call, or in one batch per authority when a credential is given. Name-to-DN resolution groups
 * accounts lacking an AccountId by authority and passes each group to
 * AccountAuthorityConverter.ResolveAccountDNForSameAA. IMA failures are reported to the
 * ErrorHandler, and the array-returning methods leave failed entries out of what they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Converter between Ima and Obrotro account/account authority info.
    /// </summary>
    static class AccountConverter
    {
        /// <summary>
        /// A null input yields an empty array, not null.
        /// </summary>
        public static XAAccount[] ToXAAccountArray(ImaAccountResolveInfo[] listImaAccount, XAAccountAuthority authority)
        {
            int userNum = listImaAccount == null ? 0 : listImaAccount.Length;
            XAAccount[] accts = new XAAccount[userNum];
            for (int i = 0; i < userNum; i++)
            {
                accts[i] = ToXAAccount(listImaAccount[i], authority);
            }
            return accts;
        }

        public static XAAccount ToXAAccount(ImaAccountResolveInfo imaAccount, XAAccountAuthority authority)
        {
            AccountTypes type = ToAccountType(imaAccount.AccountType);

            XAAccount acct = new XAAccount()
            {
                AccountName = imaAccount.UserName,
                AccountType = type,
                AccountAuthority = authority,
                OtherName = imaAccount.OtherName1,
                SearchPath = imaAccount.LdapDN
            };
            // Assigned after the initializer so that ToString runs on an account whose name, type
            // and authority are already set.
            acct.AccountDisplayName = acct.ToString();
            return acct;
        }

        /// <summary>
        /// Works like the overload above, but the primary info carries no other name or LDAP path,
        /// so those stay unset.
        /// </summary>
        public static XAAccount ToXAAccount(ImaAccountPrimaryInfo imaAccount, XAAccountAuthority authority)
        {
            AccountTypes type = ToAccountType(imaAccount.AccountType);

            XAAccount acct = new XAAccount()
            {
                AccountName = imaAccount.UserName,
                AccountType = type,
                AccountAuthority = authority
            };
            acct.AccountDisplayName = acct.ToString();
            return acct;
        }

        /// <summary>
        /// Checks run in priority order. The 512, 1, 2 and 4096 bits match wherever they appear,
        /// while 64, 128, 1024 and 2048 match only as the whole value; anything else is None. For
        /// example, 513 gives OrganizationalUnit because 512 is tested first, and 96 gives None.
        /// </summary>
        public static AccountTypes ToAccountType(UInt32 imaAccountTypes)
        {
            AccountTypes accountTypes = AccountTypes.None;

            if ((imaAccountTypes & 512u) != 0)
            {
                accountTypes = AccountTypes.OrganizationalUnit;
            }
            else if ((imaAccountTypes & 1u) != 0)
            {
                accountTypes = AccountTypes.User;
            }
            else if ((imaAccountTypes & 2u) != 0)
            {
                accountTypes = AccountTypes.Group;
            }
            else if ((imaAccountTypes & 4096u) != 0)
            {
                accountTypes = AccountTypes.Country;
            }
            else if (imaAccountTypes == 64u)
            {
                accountTypes = AccountTypes.Organization;
            }
            else if (imaAccountTypes == 128u)
            {
                accountTypes = AccountTypes.Alias;
            }
            else if (imaAccountTypes == 1024u)
            {
                accountTypes = AccountTypes.Locality;
            }
            else if (imaAccountTypes == 2048u)
            {
                accountTypes = AccountTypes.Folder;
            }

            return accountTypes;
        }

        /// <summary>
        /// Convert commands to IMA account type.
        /// </summary>
        public static UInt32 ToImaAccountTypes(AccountTypes accountType)
        {
            // These values round-trip through ToAccountType. 29 has the 1 bit set and maps back to
            // User; 30 lacks it but has the 2 bit and maps to Group; 7104 includes the 512 bit and
            // maps to OrganizationalUnit. Unlisted enum values fall to 0, like None.
            UInt32 imaAccountType;
            switch (accountType)
            {
                case AccountTypes.None:
                    imaAccountType = 0u;
                    break;
                case AccountTypes.User:
                    imaAccountType = 29u;
                    break;
                case AccountTypes.Group:
                    imaAccountType = 30u;
                    break;
                case AccountTypes.OrganizationalUnit:
                    imaAccountType = 7104u;
                    break;
                case AccountTypes.Country:
                    imaAccountType = 4096u;
                    break;
                case AccountTypes.Organization:
                    imaAccountType = 64u;
                    break;
                case AccountTypes.Alias:
                    imaAccountType = 128u;
                    break;
                case AccountTypes.Locality:
                    imaAccountType = 1024u;
                    break;
                case AccountTypes.Folder:
                    imaAccountType = 2048u;
                    break;
                default:
                    imaAccountType = 0u;
                    break;
            }
            return imaAccountType;
        }

        /// <summary>
        /// Buckets DNs by authority alias name plus type name, keeping input order within each
        /// bucket. The authority parsed from the first DN seen for a key is the one stored for that
        /// key. Each DN must be parseable by GetXAAccountAuthorityByDN.
        /// </summary>
        private static AccountsByAA GroupDnsByAuthority(string[] dns)
        {
            AccountsByAA aas = new AccountsByAA();
            foreach (string dn in dns)
            {
                XAAccountAuthority aa = AccountAuthorityConverter.GetXAAccountAuthorityByDN(dn);
                // Concatenating the enum uses its name, so keys look like "CORP/NTDomain".
                string index = aa.AliasName + "/" + aa.AccountAuthorityType;
                if (!aas.aaNames.ContainsKey(index))
                {
                    aas.aaNames[index] = aa;
                    aas.aas[index] = new List<string>();
                }
                aas.aas[index].Add(dn);
            }
            return aas;
        }

        /// <summary>
        /// Without a credential this defers to the per-DN overload. With one, each authority bucket
        /// is resolved in a single batch call, and if that call fails the whole bucket is left out.
        /// The output is ordered by bucket, with input order kept only within a bucket.
        /// </summary>
        public static XAAccount[] ToXAAccountArray(string[] dns, ImaCredential cred, ErrorHandler handler)
        {
            if (cred == null)
            {
                return ToXAAccountArray(dns, handler);
            }
            else
            {
                if (dns == null || dns.Length == 0)
                {
                    return new XAAccount[0];
                }
                List<XAAccount> accts = new List<XAAccount>();
                AccountsByAA aas = GroupDnsByAuthority(dns);
                foreach (KeyValuePair<string, List<string>> pair in aas.aas)
                {
                    XAAccountAuthority aa = aas.aaNames[pair.Key];
                    string[] queryDns = pair.Value.ToArray();
                    string domain;
                    ImaAccountResolveInfo[] infos;

                    IMAResult result = ImaInterop.User.BatchResolveDNToAccountNameExt2(AccountAuthorityConverter.ToImaAccountAuthorityType(aa.AccountAuthorityType), aa.AliasName, cred, ToImaAccountDNArray(queryDns), out domain, out infos);
                    if (handler.CheckImaError(result, LocalizedStrings.ErrorResolvingAccounts(aa.PrimaryName), "BatchResolveDNToAccountNameExt", aa.PrimaryName))
                    {
                        for (int i = 0; i < queryDns.Length; i++)
                        {
                            XAAccount acct = ToXAAccount(infos[i], aa);
                            // Each result is matched to its DN by index, and the DN that was
                            // queried becomes the AccountId.
                            acct.AccountId = queryDns[i];
                            accts.Add(acct);
                        }
                    }
                }
                return accts.ToArray();
            }
        }

        /// <summary>
        /// Makes one IMA call per DN, and a DN that fails is reported and skipped. Accounts built
        /// here get no AccountId, unlike the credential overload. Null input gives an empty array.
        /// </summary>
        public static XAAccount[] ToXAAccountArray(string[] dns, ErrorHandler handler)
        {
            if (dns == null)
            {
                return new XAAccount[0];
            }
            List<XAAccount> accts = new List<XAAccount>();
            AccountsByAA aas = GroupDnsByAuthority(dns);
            foreach (KeyValuePair<string, List<string>> pair in aas.aas)
            {
                XAAccountAuthority aa = aas.aaNames[pair.Key];
                List<string> items = pair.Value;
                foreach (string dnString in items)
                {
                    ImaAccountPrimaryInfo imaAcct;
                    IMAResult result = ImaInterop.User.ResolveDNToAccountName(AccountAuthorityConverter.ToImaAccountAuthorityType(aa.AccountAuthorityType), aa.AliasName, dnString, out imaAcct);
                    // The error context passed here is the whole bucket list, not the single DN
                    // that failed.
                    if (handler.CheckImaError(result, LocalizedStrings.ErrorResolvingAccount(dnString), "ResolveDNToAccountName", items))
                    {
                        accts.Add(ToXAAccount(imaAcct, aa));
                    }
                }
            }
            return accts.ToArray();
        }

        /// <summary>
        /// Wraps each DN string in an ImaAccountDN by position; null input gives an empty array.
        /// </summary>
        public static ImaAccountDN[] ToImaAccountDNArray(string[] dns)
        {
            if (dns == null)
            {
                return new ImaAccountDN[0];
            }
            ImaAccountDN[] imaAccountDNs = new ImaAccountDN[dns.Length];
            for (int i = 0; i < dns.Length; i++)
            {
                imaAccountDNs[i] = new ImaAccountDN();
                imaAccountDNs[i].AcctDN = dns[i];
            }
            return imaAccountDNs;
        }

        /// <summary>
        /// AccountId is always the input string. With a slash, segment 0 is read as the authority
        /// type and segment 1 as its name, so "NT/CORP/x" gives NTDomain CORP with an empty alias;
        /// this is one segment earlier than GetXAAccountAuthorityByDN. Without a slash,
        /// AccountAuthority is not assigned here.
        /// </summary>
        public static XAAccount GetXAAccountByDN(string dn)
        {
            XAAccount acct = new XAAccount();
            acct.AccountId = dn;
            if (IsAccountDN(dn))
            {
                string[] items = dn.Split('/');
                acct.AccountAuthority = new XAAccountAuthority()
                {
                    PrimaryName = items[1],
                    AliasName = "",
                    AccountAuthorityType = AccountAuthorityConverter.ToAccountAuthorityType(items[0])
                };
            }
            return acct;
        }

        /// <summary>
        /// Splits on backslash, so "corp\jdoe" gives account jdoe under NT domain CORP,
        /// upper-cased. Any other segment count, such as no backslash or "a\b\c", keeps the whole
        /// string as the name under an empty NT authority. The type is None, and the display name
        /// is built last.
        /// </summary>
        public static XAAccount GetXAAccountByFullName(string fullName)
        {
            if (fullName == null)
            {
                throw new ArgumentNullException("fullName");
            }

            string[] items = fullName.Split('\\');

            string accountName;
            XAAccountAuthority authority;

            if (items.Length == 2)
            {
                accountName = items[1];
                items[0] = items[0].ToUpperInvariant();
                authority = new XAAccountAuthority()
                {
                    PrimaryName = items[0],
                    AliasName = items[0],
                    AccountAuthorityType = AccountAuthorityType.NTDomain
                };
            }
            else
            {
                accountName = fullName;
                authority = new XAAccountAuthority()
                {
                    PrimaryName = String.Empty,
                    AliasName = String.Empty,
                    AccountAuthorityType = AccountAuthorityType.NTDomain
                };
            }

            var acct = new XAAccount()
            {
                AccountName = accountName,
                AccountType = AccountTypes.None,
                AccountAuthority = authority
            };
            acct.AccountDisplayName = acct.ToString();
            return acct;
        }

        /// <summary>
        /// Any string with at least one '/' counts as a DN; null does not.
        /// </summary>
        public static bool IsAccountDN(string test)
        {
            if (test == null)
            {
                return false;
            }
            string[] items = test.Split('/');
            return items.Length >= 2;
        }

        /// <summary>
        /// Checks run in order: id, then DN, then full name. So an input that is both an id and
        /// contains a slash is kept as an id only.
        /// </summary>
        public static XAAccount GetXAAccountByInputString(string account)
        {
            if (CommandsService.IsId(account))
            {
                return new XAAccount()
                {
                    AccountId = account
                };
            }
            else if (IsAccountDN(account))
            {
                return GetXAAccountByDN(account);
            }
            else
            {
                return GetXAAccountByFullName(account);
            }
        }

        /// <summary>
        /// Null input gives null rather than an empty array; each entry is parsed on its own.
        /// </summary>
        public static XAAccount[] GetXAAccountsFromInputStrings(string[] accounts)
        {
            if (accounts == null)
            {
                return null;
            }
            return Array.ConvertAll<string, XAAccount>(
                accounts,
                GetXAAccountByInputString
            );
        }

        /// <summary>
        /// Only accounts without an AccountId are resolved, grouped by the text of their authority
        /// so that each group needs one batch call. Returns true only if every group resolves
        /// fully, so an empty or already-resolved input gives true.
        /// </summary>
        public static bool ResolveAccountDN(XAAccount[] obrotroAccounts, ImaCredential cred, ErrorHandler handler)
        {
            Dictionary<string, List<XAAccount>> queryUsers = new Dictionary<string, List<XAAccount>>();
            foreach (XAAccount obrotroAccount in obrotroAccounts)
            {
                if (String.IsNullOrEmpty(obrotroAccount.AccountId))
                {
                    // An account that still needs resolving must have an AccountAuthority, since
                    // its ToString is called here.
                    string aaKey = obrotroAccount.AccountAuthority.ToString();
                    List<XAAccount> queryUsersBySameAA;
                    if (!queryUsers.TryGetValue(aaKey, out queryUsersBySameAA))
                    {
                        queryUsersBySameAA = new List<XAAccount>();
                        queryUsers.Add(aaKey, queryUsersBySameAA);
                    }
                    queryUsersBySameAA.Add(obrotroAccount);
                }
            }

            int unresolvedCount = 0;
            foreach (List<XAAccount> queryUsersBySameAA in queryUsers.Values)
            {
                if (!AccountAuthorityConverter.ResolveAccountDNForSameAA(queryUsersBySameAA.ToArray(), cred, handler)) unresolvedCount++;
            }
            return unresolvedCount == 0;
        }

        /// <summary>
        /// Resolves with a newly constructed ImaCredential and ignores the returned flag. Failures
        /// are already reported to the handler, and accounts still without an AccountId are
        /// filtered out of the result.
        /// </summary>
        public static string[] ToAccountDNArray(XAAccount[] accts, ErrorHandler handler)
        {
            if (accts == null)
            {
                return null;
            }
            ResolveAccountDN(accts, new ImaCredential(), handler);
            return accts.Where(a => !String.IsNullOrEmpty(a.AccountId)).Select(a => a.AccountId).ToArray();
        }

        /// <summary>
        /// Used by ResolveAccountDNForSameAA to build the batch query. The type goes through
        /// ToImaAccountTypes, so None sends 0.
        /// </summary>
        public static ImaAccountBasicInfo ToImaAccountBasicInfo(XAAccount acct)
        {
            return new ImaAccountBasicInfo()
            {
                UserName = acct.AccountName,
                AccountType = AccountConverter.ToImaAccountTypes(acct.AccountType)
            };
        }

        /// <summary>
        /// An account that already has an AccountId counts as resolved and makes no IMA call.
        /// Otherwise one name-to-DN call is made, and the DN is stored only when the handler
        /// accepts the result.
        /// </summary>
        public static bool ResolveAccountDN(XAAccount acct, ErrorHandler handler)
        {
            if (String.IsNullOrEmpty(acct.AccountId))
            {
                string accountDN;
                IMAResult result = ImaInterop.User.ResolveAccountNameToDN(AccountAuthorityConverter.ToImaAccountAuthorityType(acct.AccountAuthority.AccountAuthorityType), acct.AccountAuthority.AliasName, ToImaAccountBasicInfo(acct), out accountDN);
                if (handler.CheckImaError(result, LocalizedStrings.ErrorResolvingAccount(acct.AccountDisplayName), "ResolveAccountNameToDN", acct))
                {
                    acct.AccountId = accountDN;
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two dictionaries share the same keys: aas holds the DN list and aaNames the authority
        /// for each key. GroupDnsByAuthority adds both entries together, so a key in one is always
        /// in the other.
        /// </summary>
        private class AccountsByAA
        {
            public Dictionary<string, List<string>> aas = new Dictionary<string, List<string>>();
            public Dictionary<string, XAAccountAuthority> aaNames = new Dictionary<string, XAAccountAuthority>();
        }
    }
}
