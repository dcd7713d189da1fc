namespace Obrotro.XenApp.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    using IMA;
    using IMA.Interop;
    using XenApp.Commands;

    /// <summary>
    /// Wraps XAAccount object for interaction with cmdlets.
    /// </summary>
    internal class AccountModel : TraceModel<XAAccount>
    {
        /// <summary>
        /// Initializes a new instance of the AccountModel class.
        /// </summary>
        /// <param name="msg">Message to write to tracing log.</param>
        public AccountModel(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Gets the account results to pass to Get-XAAccount output.
        /// </summary>
        public GetAccountResults GetAccountResults
        {
            get
            {
                return new GetAccountResults()
                {
                    Accounts = this.Items,
                    ErrorItems = this.Handler.Errors
                };
            }
        }

        /// <summary>
        /// Resolves accounts for Get-XAAccount.
        /// </summary>
        /// <param name="accountAuthorities">A string array of account authority names.</param>
        /// <param name="acctType">An account type filter.</param>
        /// <param name="searchPath">A string indicating where to start search.</param>
        /// <param name="startAt">A string indicating where to continue to enumerate accounts from.</param>
        /// <param name="maximumResults">The maximum number of results to return .</param>
        /// <param name="credential">Credential for resolving accounts.</param>
        internal void GetAccountsByAccountAuthority(string[] accountAuthorities, AccountTypes? acctType, string searchPath, string startAt, int? maximumResults, ObrotroCredential credential)
        {
            if (accountAuthorities == null)
            {
                throw new ArgumentNullException("accountAuthorities");
            }

            // Use user as default in case this parameter is null.
            if (!acctType.HasValue)
            {
                // Defaulting here means the conversion below always gets a value.
                acctType = AccountTypes.User;
            }

            // Errors from the lookup are shared through this.Handler, so an authority that can't
            // be found shows up in this model's errors too.
            AccountAuthorityModel modelAA = new AccountAuthorityModel("GetAccountsByAccountAuthority", this.Handler);
            modelAA.GetAccountAuthoritiesByName(accountAuthorities);

            // Pass account types to pass to IMA command
            uint flags = AccountConverter.ToImaAccountTypes(acctType.Value);
            // Write accounts for each account authority.
            foreach (var aa in modelAA.GetAccountAuthorityResults.AccountAuthorities)
            {
                // Each authority is enumerated on its own, and a failure in one does not stop the
                // rest; the boolean result is ignored here.
                this.WriteAccountsByAccountAuthority(aa, flags, searchPath, startAt, maximumResults, credential);
            }
        }

        /// <summary>
        /// Resolves accounts for Get-XAAccount.
        /// </summary>
        /// <param name="names">A string array of account names.</param>
        /// <param name="credential">Credential for resolving accounts.</param>
        internal void GetAccountsByName(string[] names, ObrotroCredential credential)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            ImaCredential imaCred = MiscConverter.ToImaCredential(credential);
            XAAccount[] accts = AccountConverter.GetXAAccountsFromInputStrings(names);
            // Resolution fills AccountId in place on accts, and failures are recorded in the
            // handler rather than thrown.
            AccountConverter.ResolveAccountDN(accts, imaCred, this.Handler);

            // Only add accounts that we were able to resolve, otherwise they're going to get wrapped in an 
            // empty XAAccount object with just AccountDisplayName populated, which is weird and confusing.
            this.AddRange(accts.Where( acct => !String.IsNullOrEmpty(acct.AccountId) ));
        }

        /// <summary>
        /// This will fetch all of the accounts of an application
        /// </summary>
        /// <param name="names">Application names</param>
        internal void GetAccountsByApp(string[] names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }

            // Used to track duplicates and return only unique accounts
            HashSet<string> addedAccts = new HashSet<string>();

            foreach (string name in names)
            {
                // An application that is not found is reported by the lookup and skipped.
                ImaCommonAppDetailsV1 retApp = AppConverter.GetCommonApp(name, this.Handler);
                if (retApp == null)
                {
                    continue;
                }

                // An empty credential is passed, so accounts are resolved under the current
                // identity.
                XAAccount[] accts = AccountConverter.ToXAAccountArray(retApp.App.Users, new ImaCredential(), this.Handler);

                if (accts == null)
                {
                    continue;
                }

                foreach (XAAccount acct in accts)
                {
                    // Duplicates are judged by display name only, so the first application listing
                    // an account decides which instance is kept.
                    if (!addedAccts.Contains(acct.AccountDisplayName))
                    {
                        this.Add(acct);
                        addedAccts.Add(acct.AccountDisplayName);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves accounts for Get-XAAccount and returns whether account resolution succeeded.
        /// </summary>
        /// <param name="accountAuthority">Account authority to resolve accounts for.</param>
        /// <param name="flags">Account type filter.</param>
        /// <param name="searchPath">A string indicating where to start search.</param>
        /// <param name="startAt">A string indicating where to continue to enumerate accounts from.</param>
        /// <param name="maximumResults">The maximum number of results to return .</param>
        /// <param name="credential">Credential for resolving accounts.</param>
        /// <returns>Whether account resolution succeeded.</returns>
        private bool WriteAccountsByAccountAuthority(XAAccountAuthority accountAuthority, uint flags, string searchPath, string startAt, int? maximumResults, ObrotroCredential credential)
        {
            if (searchPath == null)
            {
                searchPath = string.Empty;
            }
            ImaCredential imaCredential = MiscConverter.ToImaCredential(credential);

            //// If not specified, start enumeration from the beginning.
            startAt = startAt ?? string.Empty;

            // IMA seems to treat -1 as unlimited.
            uint retMaxResults = maximumResults.HasValue ? (uint)maximumResults.Value : uint.MaxValue;
            string username = imaCredential.UserName ?? string.Empty;
            // Missing credential parts become empty values, so the native call never gets null
            // arguments.
            byte[] retPasswordBytes = imaCredential.PasswordBytes ?? new byte[0];
            string domain = imaCredential.AAName ?? string.Empty;

            ImaAABasicInfo aa = AccountAuthorityConverter.ToImaAABasicInfo(accountAuthority);
            ImaAccountResolveInfo[] accts;
            IMAResult result = ImaInterop.User.EnumerateTreeObjects2(aa, flags, searchPath, retMaxResults, startAt, username, retPasswordBytes, domain, out accts);
            
            // MoreItems only means the results were cut off at the limit, so it is treated as
            // success and the partial page is kept.
            if (result == ImaUtil.ImaResultMoreItems)
            {
                result = IMAResult.Success;
            }
            
            if (this.Handler.CheckImaError(result, LocalizedStrings.ErrorEnumeratingAccountsForAccountAuthority(accountAuthority.PrimaryName), "EnumerateTreeObjects", accountAuthority))
            {
                this.AddRange(AccountConverter.ToXAAccountArray(accts, accountAuthority));
            }

            // This reflects the status after MoreItems has been turned into success.
            return result.IsError == false;
        }
    }
}
