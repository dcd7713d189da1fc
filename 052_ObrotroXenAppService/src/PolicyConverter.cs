#region Namespaces

using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

#endregion

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Converts load balancing policies between their IMA records (the policy with its filters,
    /// and the policy body with its configuration) and the XenAppPowerShell objects. Lookups that
    /// fail are recorded on the handler and give null or 0.
    /// </summary>
    internal static class PolicyConverter
    {
        /// <summary>
        /// The policy type that CreatePolicyObject is given for a load balancing policy.
        /// </summary>
        private const int LoadBalancingPolicyType = 1;

        #region Lookups

        /// <summary>
        /// Resolves a policy name to its uid; 0 when the name does not resolve. A value in ID form
        /// (as the cmdlets pass the policies they list) is converted directly.
        /// </summary>
        internal static ulong ResolvePolicyUid(string name, ErrorHandler handler)
        {
            if (CommandsService.IsId(name))
            {
                return ImaUtil.UidStringToUInt64(name);
            }
            ulong uid;
            if (!handler.CheckImaError(ImaInterop.Policy.GetPolicyUidByName(LoadBalancingPolicyType, name, out uid),
                LocalizedStrings.CannotFindPolicyName(name), "GetPolicyUidByName", name))
            {
                return 0;
            }
            return uid;
        }

        /// <summary>
        /// Reads the named policy and, when a template is given, applies its set values (name,
        /// description, enabled, priority) to the record, ready for SetPolicyBaseDetails.
        /// </summary>
        internal static ImaPolicy ToImaPolicy(string name, XAPolicy template, ErrorHandler handler)
        {
            ulong uid = ResolvePolicyUid(name, handler);
            if (uid == 0)
            {
                return null;
            }
            ImaPolicy policy;
            if (!handler.CheckImaError(ImaInterop.Policy.GetPolicyBaseDetails(uid, out policy),
                LocalizedStrings.ErrorReadingPolicy(name), "GetPolicyBaseDetails", name))
            {
                return null;
            }
            if (template != null)
            {
                if (template.PolicyName != null)
                {
                    policy.Name = template.PolicyName;
                }
                if (template.Description != null)
                {
                    policy.Description = template.Description;
                }
                if (template.Enabled != null)
                {
                    policy.Enabled = template.Enabled.Value;
                }
                if (template.Priority != null)
                {
                    policy.Priority = template.Priority.Value;
                }
            }
            return policy;
        }

        /// <summary>
        /// Reads the body (the configuration) of the named policy.
        /// </summary>
        internal static ImaPolicyBody ToImaPolicyBody(string name, ErrorHandler handler)
        {
            ulong uid = ResolvePolicyUid(name, handler);
            return uid == 0 ? null : ToImaPolicyBody(uid, name, handler);
        }

        /// <summary>
        /// Reads the body (the configuration) of a policy by uid; name is for the error text.
        /// </summary>
        internal static ImaPolicyBody ToImaPolicyBody(ulong uid, string name, ErrorHandler handler)
        {
            ImaPolicyBody body;
            if (!handler.CheckImaError(ImaInterop.Policy.GetPolicyObjectDetails(uid, out body),
                LocalizedStrings.ErrorReadingPolicy(name), "GetPolicyObjectDetails", name))
            {
                return null;
            }
            return body;
        }

        #endregion

        #region To XenAppPowerShell objects

        internal static XAPolicy ToXAPolicy(ImaPolicy policy)
        {
            return new XAPolicy
            {
                PolicyName = policy.Name,
                PolicyId = ImaUtil.ToUidString(policy.Uid),
                Description = policy.Description,
                Enabled = policy.Enabled,
                Priority = policy.Priority
            };
        }

        internal static XAPolicySearchItem ToXAPolicySearchItem(ImaPolicy policy)
        {
            return new XAPolicySearchItem
            {
                PolicyName = policy.Name,
                Description = policy.Description,
                Priority = policy.Priority,
                IsPartialMatch = policy.PartialMatch
            };
        }

        /// <summary>
        /// The access condition byte is read as for applications: 8 allows all, bits 4 and 2 are
        /// connections through Access Gateway (with and without session conditions), bit 1 other
        /// connections. The account lists hold account DNs.
        /// </summary>
        internal static XAPolicyFilter ToXAPolicyFilter(ImaPolicy policy, ErrorHandler handler)
        {
            byte flags = policy.AccessConditionOption;
            return new XAPolicyFilter
            {
                PolicyName = policy.Name,
                AccessControlEnabled = policy.FilterByAccessCondition,
                AllowConnectionsThroughAccessGateway = flags != 8 && (flags & 6) != 0,
                AllowOtherConnections = flags != 8 && (flags & 1) != 0,
                AccessSessionConditions = policy.AccessSessionConditions,
                ClientIPAddressEnabled = policy.FilterByClientIP,
                ApplyToAllClientIPAddresses = policy.AllowAllClientIPs,
                AllowedIPAddresses = policy.AllowedIPList,
                DeniedIPAddresses = policy.DeniedIPList,
                ClientNameEnabled = policy.FilterByClientName,
                ApplyToAllClientNames = policy.AllowAllClientNames,
                AllowedClientNames = policy.AllowedClientNameList,
                DeniedClientNames = policy.DeniedClientNameList,
                AccountEnabled = policy.FilterByUser,
                ApplyToAllExplicitAccounts = policy.AllowAuthenticatedUsers,
                ApplyToAnonymousAccounts = policy.AllowAnonymousUsers,
                AllowedAccounts = policy.AllowedList == null ? null : AccountConverter.ToXAAccountArray(policy.AllowedList, handler),
                DeniedAccounts = policy.DeniedList == null ? null : AccountConverter.ToXAAccountArray(policy.DeniedList, handler)
            };
        }

        /// <summary>
        /// A configuration state or delivery option is stored one lower than its enum value, as the
        /// service stores the other option enums (0 is not configured).
        /// </summary>
        internal static XAPolicyConfiguration ToXAPolicyConfiguration(string name, ImaPolicyBody body, ErrorHandler handler)
        {
            return new XAPolicyConfiguration
            {
                PolicyName = name,
                WorkerGroupPreferenceAndFailoverState = (PolicyConfigurationState)(body.WorkerGroupPreferenceAndFailover + 1),
                WorkerGroupPreferences = WorkerGroupConverter.ResolveWorkerGroupPreferences(body.WorkerGroupPreferenceAndFailoverWorkerGroupUidList, handler),
                StreamingDeliveryProtocolState = (PolicyConfigurationState)(body.StreamedAppDelivery + 1),
                StreamingDeliveryOption = (StreamingDeliveryOption)(body.StreamedAppDeliveryDeliveryOption + 1)
            };
        }

        #endregion

        #region Templates

        /// <summary>
        /// Applies the set values of a filter template to the policy record. Returns false when an
        /// account of the template does not resolve; the error is on the handler.
        /// </summary>
        internal static bool ApplyPolicyFilterTemplate(ImaPolicy policy, XAPolicyFilter template, ErrorHandler handler)
        {
            if (template == null)
            {
                return true;
            }
            if (template.AccessControlEnabled != null)
            {
                policy.FilterByAccessCondition = template.AccessControlEnabled.Value;
            }
            if (template.AllowConnectionsThroughAccessGateway != null || template.AllowOtherConnections != null)
            {
                byte flags = policy.AccessConditionOption;
                bool gateway = template.AllowConnectionsThroughAccessGateway ?? (flags != 8 && (flags & 6) != 0);
                bool other = template.AllowOtherConnections ?? (flags != 8 && (flags & 1) != 0);
                string[] conditions = template.AccessSessionConditions ?? policy.AccessSessionConditions;
                if (!gateway && !other)
                {
                    flags = 8;
                }
                else
                {
                    flags = 0;
                    if (gateway)
                    {
                        flags |= (byte)(conditions != null && conditions.Length > 0 ? 4 : 2);
                    }
                    if (other)
                    {
                        flags |= 1;
                    }
                }
                policy.AccessConditionOption = flags;
            }
            if (template.AccessSessionConditions != null)
            {
                policy.AccessSessionConditions = template.AccessSessionConditions;
            }
            if (template.ClientIPAddressEnabled != null)
            {
                policy.FilterByClientIP = template.ClientIPAddressEnabled.Value;
            }
            if (template.ApplyToAllClientIPAddresses != null)
            {
                policy.AllowAllClientIPs = template.ApplyToAllClientIPAddresses.Value;
            }
            if (template.AllowedIPAddresses != null)
            {
                policy.AllowedIPList = template.AllowedIPAddresses;
            }
            if (template.DeniedIPAddresses != null)
            {
                policy.DeniedIPList = template.DeniedIPAddresses;
            }
            if (template.ClientNameEnabled != null)
            {
                policy.FilterByClientName = template.ClientNameEnabled.Value;
            }
            if (template.ApplyToAllClientNames != null)
            {
                policy.AllowAllClientNames = template.ApplyToAllClientNames.Value;
            }
            if (template.AllowedClientNames != null)
            {
                policy.AllowedClientNameList = template.AllowedClientNames;
            }
            if (template.DeniedClientNames != null)
            {
                policy.DeniedClientNameList = template.DeniedClientNames;
            }
            if (template.AccountEnabled != null)
            {
                policy.FilterByUser = template.AccountEnabled.Value;
            }
            if (template.ApplyToAllExplicitAccounts != null)
            {
                policy.AllowAuthenticatedUsers = template.ApplyToAllExplicitAccounts.Value;
            }
            if (template.ApplyToAnonymousAccounts != null)
            {
                policy.AllowAnonymousUsers = template.ApplyToAnonymousAccounts.Value;
            }
            if (template.AllowedAccounts != null)
            {
                string[] dns = AccountConverter.ToAccountDNArray(template.AllowedAccounts, handler);
                if (dns.Length != template.AllowedAccounts.Length)
                {
                    return false;
                }
                policy.AllowedList = dns;
            }
            if (template.DeniedAccounts != null)
            {
                string[] dns = AccountConverter.ToAccountDNArray(template.DeniedAccounts, handler);
                if (dns.Length != template.DeniedAccounts.Length)
                {
                    return false;
                }
                policy.DeniedList = dns;
            }
            return true;
        }

        /// <summary>
        /// Applies the set values of a configuration template to the policy body. Returns false
        /// when a worker group of the preferences does not resolve; the error is on the handler.
        /// </summary>
        internal static bool ApplyPolicyBodyTemplate(ImaPolicyBody body, XAPolicyConfiguration template, ErrorHandler handler)
        {
            if (template == null)
            {
                return true;
            }
            if (template.WorkerGroupPreferenceAndFailoverState != null)
            {
                body.WorkerGroupPreferenceAndFailover = (int)template.WorkerGroupPreferenceAndFailoverState.Value - 1;
            }
            if (template.WorkerGroupPreferences != null)
            {
                string[] uids = WorkerGroupConverter.ResolveWorkerGroupPreferenceUids(template.WorkerGroupPreferences, handler);
                if (uids.Length != template.WorkerGroupPreferences.Length)
                {
                    return false;
                }
                body.WorkerGroupPreferenceAndFailoverWorkerGroupUidList = uids;
            }
            if (template.StreamingDeliveryProtocolState != null)
            {
                body.StreamedAppDelivery = (int)template.StreamingDeliveryProtocolState.Value - 1;
            }
            if (template.StreamingDeliveryOption != null)
            {
                body.StreamedAppDeliveryDeliveryOption = (int)template.StreamingDeliveryOption.Value - 1;
            }
            return true;
        }

        #endregion
    }
}
