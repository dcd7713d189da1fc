/*
 * Keeps a table that maps account SID strings to the endpoint strings those accounts may call.
 * CustomAuthorizationPolicy reads this table to turn a caller's SID claims into allowed-operation
 * claims. Add maps a claim type to one fixed SID and appends the endpoint to that SID's list. Get
 * returns the list for a SID string, or an empty list if there is none. The class is abstract and
 * is used through derived classes.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    public abstract class ContractClaimsBase : IContractClaims
    {
        private const string AgentWatchDogServiceSid = "S-1-5-80-2044117452-4132597275-3030307368-461714285-3285622416";
        private const string AgentSystemServiceSid = "S-1-5-80-1207927877-2580650097-1713308310-3365987555-1422322344";
        private const string AgentLoggerServiceSid = "S-1-5-80-2946324802-3190196498-1673594603-1408276548-778625213";
        private const string StaMessagingPluginServiceSid = "S-1-5-80-3063711225-2183122312-2847155748-3923367105-3608353448";
        /// <summary>
        /// Keys are SID strings exactly as the switch in Add produces them. The default string
        /// comparer is ordinal and case-sensitive, so Get finds an entry only when given the same
        /// canonical form, such as "S-1-5-18".
        /// </summary>
        private readonly Dictionary<string, IList<string>> _allowedClaims = new Dictionary<string, IList<string>>();

        public void Add(ContractClaimType type, string endpoint)
        {
            string accountValue;

            switch (type)
            {
                case ContractClaimType.Everyone:
                    // The well-known SID strings are the same on every Windows language; they are
                    // written out because SecurityIdentifier throws off Windows.
                    accountValue = "S-1-1-0";
                    break;
                case ContractClaimType.LocalSystem:
                    accountValue = "S-1-5-18";
                    break;
                case ContractClaimType.BuiltInAdministrators:
                    accountValue = "S-1-5-32-544";
                    break;
                case ContractClaimType.NetworkService:
                    accountValue = "S-1-5-20";
                    break;
                case ContractClaimType.AgentLogger:
                    // Fixed service SIDs (S-1-5-80-...) name the agent's own Windows services.
                    // The canonical SID string is used as the key.
                    accountValue = AgentLoggerServiceSid;
                    break;
                case ContractClaimType.AgentWatchDog:
                    accountValue = AgentWatchDogServiceSid;
                    break;
                case ContractClaimType.AgentSystem:
                    accountValue = AgentSystemServiceSid;
                    break;
                case ContractClaimType.StaMessagingPlugin:
                    accountValue = StaMessagingPluginServiceSid;
                    break;
                default:
                    // Any value not listed, including an integer cast to the enum, throws here
                    // before the table is changed.
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            // Calling Add twice with the same type and endpoint stores that endpoint twice.
            // Different claim types never share a list, because each one maps to its own SID.
            if (_allowedClaims.ContainsKey(accountValue))
            {
                var endpoints = _allowedClaims[accountValue];
                endpoints.Add(endpoint);
                _allowedClaims[accountValue] = endpoints;
            }
            else
            {
                _allowedClaims.Add(accountValue, new List<string> { endpoint });
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changing it changes the table. An unknown SID gets a
        /// new empty list, and a null accountValue makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public IList<string> Get(string accountValue)
        {
            IList<string> endpoints;
            if (_allowedClaims.TryGetValue(accountValue, out endpoints))
            {
                return endpoints;
            }

            return new List<string>();
        }
    }
}
