// Stand-in for the policy subsystem's resultant and search calls (IPolicy, see FarmPolicies.cs)
// that the resultant and applied load-balancing policy jobs make: the settings that a set of
// policies gives together (each setting from the first enabled policy, by priority, that configures
// it), and the enabled policies whose filters let a connection through (user accounts, client
// address and name, access conditions), partly when the connection leaves out a value a filter
// tests, with the settings that the full matches give. Declared as 041's IPolicy declares them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Obrotro.IMA;
using Obrotro.IMA.Framework;

namespace Obrotro.Stubs.ImaRaClient
{
    internal partial interface IFarmPolicies
    {
        [EventHandler(0x0016, Routing = EventRouting.Best)]
        IMAResult SearchPolicies(bool readFromLhc, string[] userDns, string serverName, string clientIP, string clientName, byte accessOption,
            string[] accessConditions, out ImaPolicy[] policies, out ImaPolicyBody resultant);

        [EventHandler(0x0017, Routing = EventRouting.Best)]
        IMAResult CalculateResultant(bool readFromLhc, ImaPolicy[] policies, out ImaPolicyBody resultant);
    }

    internal sealed partial class PolicyService
    {
        // Access condition options of a policy: other connections, gateway connections (any or
        // with the conditions listed), none.
        private const byte AllowOther = 1, AllowGateway = 2, AllowGatewayConditions = 4, AllowNone = 8;

        public IMAResult SearchPolicies(bool readFromLhc, string[] userDns, string serverName, string clientIP, string clientName, byte accessOption,
            string[] accessConditions, out ImaPolicy[] policies, out ImaPolicyBody resultant)
        {
            lock (this.policies)
            {
                List<FarmPolicy> full = new List<FarmPolicy>();
                List<ImaPolicy> found = new List<ImaPolicy>();
                foreach (FarmPolicy policy in OfType(LoadBalancingPolicy).Where(p => p.Policy.Enabled))
                {
                    bool?[] tests =
                    {
                        AccountsPass(policy.Policy, userDns),
                        AddressPasses(policy.Policy, clientIP),
                        NamePasses(policy.Policy, clientName),
                        ConnectionPasses(policy.Policy, accessOption, accessConditions),
                    };
                    if (tests.Contains(false))
                        continue;
                    ImaPolicy match = new ImaPolicy();
                    foreach (PropertyInfo property in typeof(ImaPolicy).GetProperties().Where(p => p.CanWrite))
                        property.SetValue(match, property.GetValue(policy.Policy));
                    match.PartialMatch = tests.Contains(null);
                    found.Add(match);
                    if (!match.PartialMatch)
                        full.Add(policy);
                }
                policies = found.ToArray();
                resultant = Resultant(full);
            }
            return IMAResult.Success;
        }

        public IMAResult CalculateResultant(bool readFromLhc, ImaPolicy[] policies, out ImaPolicyBody resultant)
        {
            lock (this.policies)
            {
                FarmPolicy[] named = policies.Select(p => ByUid(p.Uid)).ToArray();
                resultant = Resultant(named.Where(p => p != null && p.Policy.Enabled).OrderBy(p => p.Policy.Priority));
                return named.Contains(null) ? IMAResult.EntryNotFound : IMAResult.Success;
            }
        }

        /// <summary>Each setting from the first policy (in the order given) that configures it.</summary>
        private static ImaPolicyBody Resultant(IEnumerable<FarmPolicy> ordered)
        {
            ImaPolicyBody body = new ImaPolicyBody { WorkerGroupPreferenceAndFailoverWorkerGroupUidList = new string[0] };
            FarmPolicy preference = ordered.FirstOrDefault(p => p.LoadBalancing.WorkerGroupPreferenceAndFailover != 0);
            if (preference != null)
            {
                body.WorkerGroupPreferenceAndFailover = preference.LoadBalancing.WorkerGroupPreferenceAndFailover;
                body.WorkerGroupPreferenceAndFailoverWorkerGroupUidList = preference.LoadBalancing.WorkerGroupPreferenceAndFailoverWorkerGroupUidList ?? new string[0];
                body.WorkerGroupPreferenceAndFailoverSearchReference = preference.Policy.Uid;
            }
            FarmPolicy streaming = ordered.FirstOrDefault(p => p.LoadBalancing.StreamedAppDelivery != 0);
            if (streaming != null)
            {
                body.StreamedAppDelivery = streaming.LoadBalancing.StreamedAppDelivery;
                body.StreamedAppDeliveryDeliveryOption = streaming.LoadBalancing.StreamedAppDeliveryDeliveryOption;
                body.StreamedAppDeliverySearchReference = streaming.Policy.Uid;
            }
            return body;
        }

        // Each filter test: true when the filter lets the connection through (or is off), false
        // when it keeps it out, null when the connection leaves out the value it tests.

        private static bool? AccountsPass(ImaPolicy policy, string[] userDns)
        {
            if (!policy.FilterByUser)
                return true;
            if (userDns == null || userDns.Length == 0)
                return null;
            if (userDns.Any(dn => Listed(policy.DeniedList, dn)))
                return false;
            return policy.AllowAuthenticatedUsers || userDns.Any(dn => Listed(policy.AllowedList, dn));
        }

        private static bool? AddressPasses(ImaPolicy policy, string clientIP)
        {
            IPAddress address;
            if (!policy.FilterByClientIP)
                return true;
            if (!IPAddress.TryParse(clientIP ?? String.Empty, out address))
                return null;
            if ((policy.DeniedIPList ?? new string[0]).Any(range => InRange(range, address)))
                return false;
            return policy.AllowAllClientIPs || (policy.AllowedIPList ?? new string[0]).Any(range => InRange(range, address));
        }

        private static bool? NamePasses(ImaPolicy policy, string clientName)
        {
            if (!policy.FilterByClientName)
                return true;
            if (String.IsNullOrEmpty(clientName))
                return null;
            if ((policy.DeniedClientNameList ?? new string[0]).Any(pattern => Like(clientName, pattern)))
                return false;
            return policy.AllowAllClientNames || (policy.AllowedClientNameList ?? new string[0]).Any(pattern => Like(clientName, pattern));
        }

        /// <summary>A connection with access conditions comes through the gateway; one without through other ways.</summary>
        private static bool? ConnectionPasses(ImaPolicy policy, byte accessOption, string[] accessConditions)
        {
            byte allowed = policy.AccessConditionOption;
            if (!policy.FilterByAccessCondition)
                return true;
            if (allowed == AllowNone)
                return false;
            if (accessConditions != null && accessConditions.Length > 0)
                return (allowed & AllowGateway) != 0
                    || ((allowed & AllowGatewayConditions) != 0 && accessConditions.Any(c => Listed(policy.AccessSessionConditions, c)));
            return accessOption == 0 ? (bool?)null : (allowed & AllowOther) != 0;
        }

        private static bool Listed(string[] list, string value)
        {
            return (list ?? new string[0]).Contains(value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>An address, or a range "first-last", of IPv4 addresses.</summary>
        private static bool InRange(string range, IPAddress address)
        {
            string[] ends = range.Split('-');
            IPAddress first, last;
            if (!IPAddress.TryParse(ends[0].Trim(), out first) || !IPAddress.TryParse(ends[ends.Length - 1].Trim(), out last))
                return false;
            return Number(first) <= Number(address) && Number(address) <= Number(last);
        }

        private static long Number(IPAddress address)
        {
            return address.GetAddressBytes().Aggregate(0L, (n, b) => n * 256 + b);
        }

        /// <summary>A client name against a name pattern with * and ? wildcards, without case.</summary>
        private static bool Like(string name, string pattern)
        {
            return Regex.IsMatch(name, "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        }
    }
}
