/*
 * Turns the caller's SID claims into allowed-operation claims during WCF authorization. Evaluate
 * looks up each SID in the IContractClaims table and wraps every endpoint found in a claim. It
 * adds these claims once, as a claim set issued by ClaimSet.System, and CustomAuthorizationManager
 * later compares them with the called endpoint. The state object records that this has been done,
 * so evaluating again adds nothing.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Security.Principal;

namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    public class CustomAuthorizationPolicy : IAuthorizationPolicy
    {
        public CustomAuthorizationPolicy(IContractClaims allowedOperations)
        {
            // Each policy instance gets its own new Guid string as its Id.
            Id = Guid.NewGuid().ToString();
            _allowedOperations = allowedOperations;
        }

        public string Id { get; }

        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            CustomAuthState myState;
            // State is null on the first evaluation. Later calls get back the object stored here,
            // which carries the ClaimsAdded flag.
            if (state == null)
            {
                myState = new CustomAuthState();
                state = myState;
            }
            else
            {
                myState = (CustomAuthState)state;
            }

            if (!myState.ClaimsAdded)
            {
                IList<Claim> claims = new List<Claim>();
                foreach (ClaimSet claimset in evaluationContext.ClaimSets)
                {
                    foreach (Claim claim in claimset.FindClaims(ClaimTypes.Sid, Rights.PossessProperty))
                    {
                        // The SID's string form is the key; SecurityIdentifier throws off Windows.
                        var endpoints = _allowedOperations.Get(claim.Resource.ToString());
                        // A SID with no entry adds nothing. A caller whose SIDs match no entry
                        // still gets an empty claim set, and that set allows no operation.
                        foreach (var endpoint in endpoints)
                            claims.Add(new Claim("http://connector.cloud.com/claims/allowedoperation", endpoint, Rights.PossessProperty));
                    }
                }

                if (Issuer != null)
                {
                    evaluationContext.AddClaimSet(this,
                        new DefaultClaimSet(Issuer, claims));
                }
                
                myState.ClaimsAdded = true;
                return true;
            }

            // Once the claims have been added, a later call with the same state adds nothing and
            // returns false.
            return false;
        }

        public ClaimSet Issuer => ClaimSet.System;

        private sealed class CustomAuthState
        {
            public CustomAuthState()
            {
                ClaimsAdded = false;
            }

            public bool ClaimsAdded { get; set; }
        }

        private readonly IContractClaims _allowedOperations;
    }
}
