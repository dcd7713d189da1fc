// Stand-in for the account authorities of the account subsystem (IUser) of the XenApp farm behind
// the native remote access client (see FarmAccounts.cs): the NT domains whose accounts the farm's
// servers trust (the OBROTRO domain, which every server belongs to, and the domain of the account
// this process runs as, whose accounts are local to this machine's own server), the servers that
// trust each, the ones that a set of servers all trust, the accounts of a domain page by page, and
// an account by its DN. Declared as 041's IUser declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmUsers
    {
        [EventHandler(0x0007, Routing = EventRouting.Best)]
        IMAResult EnumerateAAInst(string aaType, out ImaAAInfo[] imaAAInfos);

        [EventHandler(0x0027, Routing = EventRouting.Best)]
        IMAResult ComputeTrustIntersection(bool computeHierarchy, string[] serverNames, out ImaAABasicInfo primaryAA, out ImaAAInfo[] aas);

        [EventHandler(68, Routing = EventRouting.Best)]
        [CustomEventMarshaller(typeof(ImaCustomMarshaller))]
        IMAResult EnumerateTreeObjects2(ImaAABasicInfo aaInfo, uint acctType, string treePath, uint maxCount, string lastValue,
            string credUserName, byte[] credPwd, string credAAName, out ImaAccountResolveInfo[] users);

        [EventHandler(11, Routing = EventRouting.Best)]
        IMAResult GetTrustDataByAA(ImaAAInfo aaInfo, out IList<ImaServerName> servers);

        [EventHandler(55, Routing = EventRouting.Best)]
        IMAResult ResolveDNToAccountName(string aaType, string aaName, string dn, out ImaAccountPrimaryInfo acct);
    }

    internal sealed partial class UserService
    {
        /// <summary>The domain of the farm's servers and of its users.</summary>
        private const string FarmDomain = "OBROTRO";

        /// <summary>The NT domains of the farm (no other authority type has any).</summary>
        public IMAResult EnumerateAAInst(string aaType, out ImaAAInfo[] imaAAInfos)
        {
            imaAAInfos = aaType == NTAuthority ? Authorities().ToArray() : new ImaAAInfo[0];
            return IMAResult.Success;
        }

        /// <summary>
        /// The domains that every server named trusts, and the one they belong to (the farm's
        /// domains have no child domains, so the hierarchy is flat).
        /// </summary>
        public IMAResult ComputeTrustIntersection(bool computeHierarchy, string[] serverNames, out ImaAABasicInfo primaryAA, out ImaAAInfo[] aas)
        {
            primaryAA = new ImaAABasicInfo { TypeDesc = NTAuthority, PrimaryName = FarmDomain };
            FarmHost[] hosts = serverNames.Select(this.farm.HostForName).ToArray();
            aas = hosts.Length == 0 || hosts.Contains(null) ? new ImaAAInfo[0]
                : Authorities().Where(aa => hosts.All(host => TrustedBy(aa).Contains(host))).ToArray();
            return hosts.Length == 0 || hosts.Contains(null) ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>
        /// The accounts of a domain of the account type asked for (a type mask), by name, from the
        /// one after lastValue, at most maxCount of them: MoreItems when more follow.
        /// </summary>
        public IMAResult EnumerateTreeObjects2(ImaAABasicInfo aaInfo, uint acctType, string treePath, uint maxCount, string lastValue,
            string credUserName, byte[] credPwd, string credAAName, out ImaAccountResolveInfo[] users)
        {
            users = new ImaAccountResolveInfo[0];
            ImaAAInfo authority = Authority(aaInfo.TypeDesc, aaInfo.PrimaryName);
            if (authority == null)
                return IMAResult.EntryNotFound;
            FarmAccount[] found = this.accounts
                .Where(a => String.Equals(a.Domain, authority.PrimaryName, StringComparison.OrdinalIgnoreCase) && (acctType == 0 || (acctType & a.Type) != 0))
                .Where(a => String.IsNullOrEmpty(lastValue) || String.Compare(a.Name, lastValue, StringComparison.OrdinalIgnoreCase) > 0)
                .OrderBy(a => a.Name, StringComparer.OrdinalIgnoreCase).ToArray();
            users = found.Take((int)Math.Min(maxCount, (uint)found.Length)).Select(a => new ImaAccountResolveInfo
            {
                UserName = a.Name,
                AccountType = a.Type,
                LdapDN = String.Empty,
                OtherName1 = String.Empty,
                OtherName2 = a.Domain + "\\" + a.Name,
            }).ToArray();
            return users.Length < found.Length ? ImaUtil.ImaResultMoreItems : IMAResult.Success;
        }

        /// <summary>The servers that trust a domain.</summary>
        public IMAResult GetTrustDataByAA(ImaAAInfo aaInfo, out IList<ImaServerName> servers)
        {
            ImaAAInfo authority = Authority(aaInfo.TypeDesc, aaInfo.PrimaryName);
            servers = authority == null ? new List<ImaServerName>()
                : TrustedBy(authority).Select(h => new ImaServerName { Name = h.Name }).ToList();
            return authority == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>The account of a DN, in the domain named (by either of its names).</summary>
        public IMAResult ResolveDNToAccountName(string aaType, string aaName, string dn, out ImaAccountPrimaryInfo acct)
        {
            ImaAAInfo authority = Authority(aaType, aaName);
            FarmAccount found = authority == null ? null : this.accounts.FirstOrDefault(a =>
                String.Equals(a.Domain, authority.PrimaryName, StringComparison.OrdinalIgnoreCase) && String.Equals(AccountDN(a.Domain, a.Name), dn, StringComparison.OrdinalIgnoreCase));
            acct = found == null ? new ImaAccountPrimaryInfo { PrimaryName = String.Empty, UserName = String.Empty }
                : new ImaAccountPrimaryInfo { PrimaryName = found.Domain, UserName = found.Name, AccountType = found.Type };
            return found == null ? IMAResult.EntryNotFound : IMAResult.Success;
        }

        /// <summary>
        /// The farm's domain, known by its DNS name too, and the domain of the account this
        /// process runs as, whose accounts only this machine's own server knows.
        /// </summary>
        private IEnumerable<ImaAAInfo> Authorities()
        {
            yield return new ImaAAInfo { TypeDesc = NTAuthority, PrimaryName = FarmDomain, AliasName = this.farm.Hosts.First().DnsDomain };
            if (!String.Equals(ProcessDomain, FarmDomain, StringComparison.OrdinalIgnoreCase))
                yield return new ImaAAInfo { TypeDesc = NTAuthority, PrimaryName = ProcessDomain, AliasName = ProcessDomain, LocalScope = true };
        }

        private ImaAAInfo Authority(string type, string name)
        {
            return Authorities().FirstOrDefault(aa => aa.TypeDesc == type
                && (String.Equals(aa.PrimaryName, name, StringComparison.OrdinalIgnoreCase) || String.Equals(aa.AliasName, name, StringComparison.OrdinalIgnoreCase)));
        }

        private IEnumerable<FarmHost> TrustedBy(ImaAAInfo authority)
        {
            return authority.LocalScope ? this.farm.Hosts.Where(h => h == this.farm.LocalHost) : this.farm.Hosts;
        }
    }
}
