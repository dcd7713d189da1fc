namespace Obrotro.XenApp.Service
{
    using System;
    using System.Linq;
    
    using IMA;
    using IMA.Interop;
    using XenApp.Commands;

    /// <summary>
    /// Wraps XAAccountAuthority object for interaction with cmdlets.
    /// </summary>
    internal class AccountAuthorityModel : TraceModel<XAAccountAuthority>
    {
        /// <summary>
        /// Initializes a new instance of the AccountAuthorityModel class.
        /// </summary>
        /// <param name="msg">Message to write to tracing log.</param>
        public AccountAuthorityModel(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AccountAuthorityModel class.
        /// </summary>
        /// <param name="msg">Message to write to tracing log.</param>
        /// <param name="handler">Collection of warning and error messages.</param>
        public AccountAuthorityModel(string msg, ErrorHandler handler)
            : base(msg, handler)
        {
        }

        /// <summary>
        /// Gets the account authority results to pass to Get-XAAccountAuthority output.
        /// </summary>
        public GetAccountAuthorityResults GetAccountAuthorityResults
        {
            get
            {
                return new GetAccountAuthorityResults()
                {
                    AccountAuthorities = this.Items,
                    ErrorItems = this.Handler.Errors
                };
            }
        }

        /// <summary>
        /// Retrieves account authorities for Get-XAAccoutAuthority
        /// </summary>
        /// <param name="names">A string array of names.</param>
        internal void GetAccountAuthoritiesByName(string[] names)
        {
            ImaAAInfo[] basicAAinfo;

            IMAResult ret = ImaInterop.User.EnumerateAAInst("NT", out basicAAinfo);
            
            // NT and NDS are read independently, so a failure reading one type is recorded in the
            // handler and the other type is still collected.
            if (this.Handler.CheckImaError(ret, LocalizedStrings.ErrorReadingAccountAuthoritiesForFarm("NT"), "EnumerateAAInst", "NT"))
            {
                // No primary is passed here, so IsPrimary is left unset for authorities found by
                // name.
                this.WriteFilteredAccountAuthorities(names, basicAAinfo, null);
            }

            // The same out array is reused, so authorities from the NT read are already added
            // before it is overwritten.
            ret = ImaInterop.User.EnumerateAAInst("NDS", out basicAAinfo);

            if (this.Handler.CheckImaError(ret, LocalizedStrings.ErrorReadingAccountAuthoritiesForFarm("NDS"), "EnumerateAAInst", "NDS"))
            {
                this.WriteFilteredAccountAuthorities(names, basicAAinfo, null);
            }

            // Verify all requested account authorities are retrieved successfully.
            this.VerifyItemsFound(names);
        }
        /// <summary>
        /// Retrieve account authorities for Get-XAAccoutAuthority (-TrustedIntersectionServer)
        /// </summary>
        /// <param name="servers">A string array of servers.</param>
        /// <param name="computeHierarchy">Whether to compute the account authority hierarchy.</param>
        /// <param name="names">A string array of account authority names or wildcards.</param>
        internal void WriteAccountAuthoritiesByTrustedIntersection(string[] servers, bool computeHierarchy, string[] names)
        {
            if (servers == null)
            {
                throw new ArgumentNullException("servers");
            }

            // There seems to be a bug in computing trust intersection with both AA and server name in lowercase.
            // So we'll make all server name to do the comparison uppercase.
            for (int i = 0; i < servers.Length; i++)
            {
                // Upper-casing is done in place on the caller's array, so the caller sees the
                // changed names afterwards.
                servers[i] = servers[i].ToUpperInvariant();
            }

            ImaAABasicInfo primary;
            ImaAAInfo[] commonTrustedAABasicInfos;
            IMAResult ret = ImaInterop.User.ComputeTrustIntersection(computeHierarchy, servers, out primary, out commonTrustedAABasicInfos);

            // The error target is the whole server array, not a single name, so VerifyItemsFound
            // does not treat this error as covering any requested name.
            if (this.Handler.CheckImaError(ret, LocalizedStrings.ErrorComputingTrustIntersection(string.Join(",", servers)), "ComputeTrustIntersection", servers))
            {
                this.WriteFilteredAccountAuthorities(names, commonTrustedAABasicInfos, primary);
            }

            // Verify all requested account authorities are retrieved successfully.
            this.VerifyItemsFound(names);
        }

        /// <summary>
        /// Enumerate account authorities through ASP SDK and add them to AccountAuthority output data members.
        /// </summary>
        /// <param name="names">Names to filter on.</param>
        /// <param name="aas">Account Authorities provided by IMA</param>
        /// <param name="primary">Primary account authority provided by IMA</param>
        private void WriteFilteredAccountAuthorities(string[] names, ImaAAInfo[] aas, ImaAABasicInfo primary)
        {
            foreach (var imaAA in aas)
            {
                // A match on either the primary name or the alias name is enough for an authority
                // to be added.
                if (CommandsService.FilterStrings(names, imaAA.PrimaryName, imaAA.AliasName))
                {
                    if (primary == null)
                    {
                        this.Add(AccountAuthorityConverter.ToXAAccountAuthority(imaAA, null));
                    }
                    else
                    {
                        // With a primary known, each authority is marked by comparing primary
                        // names exactly, with case counting.
                        this.Add(AccountAuthorityConverter.ToXAAccountAuthority(imaAA, imaAA.PrimaryName == primary.PrimaryName));
                    }
                }
            }
        }

        /// <summary>
        /// Check that requested account authority names have corresponding output items.
        /// </summary>
        /// <param name="names">Account authority names to verify for existence of output.</param>
        private void VerifyItemsFound(string[] names)
        {
            // Wildcard requests may match nothing without that counting as an error, so only exact
            // names are checked.
            if (CommandsService.IsWildcard(names))
            {
                return;
            }

            foreach (string name in names)
            {
                // This search is case-insensitive under the current culture, unlike the exact
                // primary comparison used when writing.
                if (!this.Items.Any((a) => string.Compare(name, a.AliasName, StringComparison.CurrentCultureIgnoreCase) == 0 ||
                                          string.Compare(name, a.PrimaryName, StringComparison.CurrentCultureIgnoreCase) == 0))
                {
                    // A name that already has an error for the same target is skipped, so each
                    // missing name is reported only once.
                    if (!this.Handler.Errors.Any(e => e.Target == name))
                    {
                        this.Handler.AddError(LocalizedStrings.CannotFindAccountAuthority(name), "VerifyItemsFound", ImaUtil.ImaResultEntryNotFound, name);
                    }
                }
            }
        }
    }
}
