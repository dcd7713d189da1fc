// Stand-in for the account subsystem (IUser) of the XenApp farm behind the native remote access
// client: the NT domain accounts the farm knows (users and groups of the OBROTRO domain, and the
// account this process runs as, in its own domain), resolved from name to DN and back. An
// account's DN is "name/NT/DOMAIN": the authority type and name follow the first separator, as
// the commands read a DN. Only the calls that the account, administrator and application jobs make
// are served. Each is declared below as the product's interface declares it (subsystem, event
// code, routing, parameters), so requests and replies go through the product's own marshalling
// (SubSystem.HandleMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    /// <summary>The calls of IUser (Obrotro.IMA.SubSystems) that the farm serves.</summary>
    [SubSystemInterface(SubSystemId.AAMS)]
    internal partial interface IFarmUsers
    {
        [EventHandler(0x0019, Routing = EventRouting.Best)]
        IMAResult ResolveAccountNameToDN(string aaType, string aaName, ImaAccountBasicInfo acct, out string dn);

        [EventHandler(57, Routing = EventRouting.Best)]
        IMAResult BatchResolveAccountNameToDN(string aaType, string aaName, ImaAccountBasicInfo[] accts, out ImaAccountDN[] dns);

        [EventHandler(0x004c, Routing = EventRouting.Best)]
        IMAResult BatchResolveDNToAccountNameExt2(string aaType, string aaName, ImaCredential cred, ImaAccountDN[] dns,
            out string primaryName, out ImaAccountResolveInfo[] accts);
    }

    internal sealed partial class UserService : SubSystem, IFarmUsers
    {
        private const string NTAuthority = "NT";
        private const uint UserAccount = 1;
        private const uint GroupAccount = 2;

        private readonly List<FarmAccount> accounts = new List<FarmAccount>();
        private readonly ImaFarm farm;

        public UserService(ImaFarm farm)
        {
            this.farm = farm;
            foreach (string user in new[] { "FarmAdmin", "operator", "helpdesk", "viewer", "alice", "bob", "carol" })
                this.accounts.Add(new FarmAccount { Domain = "OBROTRO", Name = user, Type = UserAccount });
            foreach (string group in new[] { "Domain Users", "Farm Operators" })
                this.accounts.Add(new FarmAccount { Domain = "OBROTRO", Name = group, Type = GroupAccount });
            this.accounts.Add(new FarmAccount { Domain = ProcessDomain, Name = Environment.UserName, Type = UserAccount });
        }

        /// <summary>The domain of the account this process runs as.</summary>
        internal static string ProcessDomain
        {
            get { return Environment.UserDomainName.ToUpperInvariant(); }
        }

        /// <summary>The DN of the account this process runs as.</summary>
        internal static string ProcessAccountDN
        {
            get { return AccountDN(ProcessDomain, Environment.UserName); }
        }

        internal static string AccountDN(string domain, string name)
        {
            return name + "/" + NTAuthority + "/" + domain;
        }

        public IMAResult ResolveAccountNameToDN(string aaType, string aaName, ImaAccountBasicInfo acct, out string dn)
        {
            FarmAccount found = aaType == NTAuthority ? Find(aaName, acct) : null;
            dn = found == null ? String.Empty : AccountDN(found.Domain, found.Name);
            return found == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>A DN for each account, in order; an empty one for an account the domain does not hold.</summary>
        public IMAResult BatchResolveAccountNameToDN(string aaType, string aaName, ImaAccountBasicInfo[] accts, out ImaAccountDN[] dns)
        {
            dns = new ImaAccountDN[0];
            if (aaType != NTAuthority)
                return IMAResult.EntryNotFound;
            dns = accts.Select(acct =>
            {
                FarmAccount found = Find(aaName, acct);
                return new ImaAccountDN { AcctDN = found == null ? String.Empty : AccountDN(found.Domain, found.Name) };
            }).ToArray();
            return IMAResult.Success;
        }

        /// <summary>The account of each DN, in order; an empty record for a DN that names none.</summary>
        public IMAResult BatchResolveDNToAccountNameExt2(string aaType, string aaName, ImaCredential cred, ImaAccountDN[] dns,
            out string primaryName, out ImaAccountResolveInfo[] accts)
        {
            primaryName = (aaName ?? String.Empty).ToUpperInvariant();
            accts = dns.Select(dn =>
            {
                FarmAccount found = this.accounts.FirstOrDefault(a => String.Equals(AccountDN(a.Domain, a.Name), dn.AcctDN, StringComparison.OrdinalIgnoreCase));
                if (found == null)
                    return new ImaAccountResolveInfo { UserName = String.Empty, LdapDN = String.Empty, OtherName1 = String.Empty, OtherName2 = String.Empty };
                return new ImaAccountResolveInfo
                {
                    UserName = found.Name,
                    AccountType = found.Type,
                    LdapDN = String.Empty,
                    OtherName1 = String.Empty,
                    OtherName2 = found.Domain + "\\" + found.Name,
                };
            }).ToArray();
            return IMAResult.Success;
        }

        /// <summary>
        /// An account by name in the domain named (any domain when none is), of the type asked for
        /// (an account type mask; 0 for any).
        /// </summary>
        private FarmAccount Find(string domain, ImaAccountBasicInfo acct)
        {
            return this.accounts.FirstOrDefault(a =>
                (String.IsNullOrEmpty(domain) || String.Equals(a.Domain, domain, StringComparison.OrdinalIgnoreCase))
                && String.Equals(a.Name, acct.UserName, StringComparison.OrdinalIgnoreCase)
                && (acct.AccountType == 0 || (acct.AccountType & a.Type) != 0));
        }

        private sealed class FarmAccount
        {
            public string Domain;
            public string Name;
            public uint Type;
        }
    }
}
