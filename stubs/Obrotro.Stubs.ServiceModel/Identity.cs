// Stand-in for System.IdentityModel.Claims and System.IdentityModel.Policy (WCF's claim-based authorization model).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.IdentityModel.Claims
{
    public static class Rights
    {
        public static string Identity => "http://schemas.xmlsoap.org/ws/2005/05/identity/right/identity";
        public static string PossessProperty => "http://schemas.xmlsoap.org/ws/2005/05/identity/right/possessproperty";
    }

    public static class ClaimTypes
    {
        public static string Name => "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";
        public static string Sid => "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/sid";
        public static string System => "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/system";
    }

    public class Claim
    {
        public Claim(string claimType, object resource, string right)
        {
            ClaimType = claimType ?? throw new ArgumentNullException(nameof(claimType));
            Resource = resource;
            Right = right ?? throw new ArgumentNullException(nameof(right));
        }

        public string ClaimType { get; }
        public object Resource { get; }
        public string Right { get; }

        public override string ToString() => $"{Right}: {ClaimType}";
    }

    public abstract class ClaimSet : IEnumerable<Claim>
    {
        private static ClaimSet _system;
        private static ClaimSet _windows;

        /// <summary>The claim set of the service itself; it is its own issuer.</summary>
        public static ClaimSet System => _system ??= new DefaultClaimSet(new Claim(ClaimTypes.System, "System", Rights.Identity));

        /// <summary>The issuer of the claim sets that describe a caller's account.</summary>
        public static ClaimSet Windows => _windows ??= new DefaultClaimSet(new Claim(ClaimTypes.System, "Windows", Rights.Identity));

        public abstract int Count { get; }
        public abstract ClaimSet Issuer { get; }
        public abstract Claim this[int index] { get; }

        public virtual IEnumerable<Claim> FindClaims(string claimType, string right)
            => this.Where(c => (claimType == null || c.ClaimType == claimType) && (right == null || c.Right == right));

        public abstract IEnumerator<Claim> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefaultClaimSet : ClaimSet
    {
        private readonly IList<Claim> _claims;
        private readonly ClaimSet _issuer;

        public DefaultClaimSet(params Claim[] claims) : this(null, (IList<Claim>)claims) { }

        public DefaultClaimSet(ClaimSet issuer, params Claim[] claims) : this(issuer, (IList<Claim>)claims) { }

        /// <summary>A null issuer makes the set its own issuer.</summary>
        public DefaultClaimSet(ClaimSet issuer, IList<Claim> claims)
        {
            // A null issuer is accepted here and Issuer then returns the set itself, whereas the
            // WCF DefaultClaimSet throws ArgumentNullException for a null issuer.
            _issuer = issuer;
            _claims = new List<Claim>(claims ?? throw new ArgumentNullException(nameof(claims)));
        }

        public override int Count => _claims.Count;
        public override ClaimSet Issuer => _issuer ?? this;
        public override Claim this[int index] => _claims[index];
        public override IEnumerator<Claim> GetEnumerator() => _claims.GetEnumerator();
    }
}

namespace System.IdentityModel.Policy
{
    using System.IdentityModel.Claims;

    public interface IAuthorizationComponent
    {
        string Id { get; }
    }

    public interface IAuthorizationPolicy : IAuthorizationComponent
    {
        ClaimSet Issuer { get; }
        bool Evaluate(EvaluationContext evaluationContext, ref object state);
    }

    public abstract class EvaluationContext
    {
        public abstract ReadOnlyCollection<ClaimSet> ClaimSets { get; }
        public abstract int Generation { get; }
        public abstract void AddClaimSet(IAuthorizationPolicy policy, ClaimSet claimSet);
    }

    public abstract class AuthorizationContext : IAuthorizationComponent
    {
        public abstract string Id { get; }
        public abstract ReadOnlyCollection<ClaimSet> ClaimSets { get; }
    }

    /// <summary>Runs the policies over a caller's claim sets and keeps what they add.</summary>
    internal sealed class PolicyEvaluation : EvaluationContext
    {
        private readonly List<ClaimSet> _claimSets;
        private int _generation;

        private PolicyEvaluation(IEnumerable<ClaimSet> initial)
        {
            _claimSets = new List<ClaimSet>(initial);
        }

        public override ReadOnlyCollection<ClaimSet> ClaimSets => _claimSets.AsReadOnly();
        public override int Generation => _generation;

        public override void AddClaimSet(IAuthorizationPolicy policy, ClaimSet claimSet)
        {
            _claimSets.Add(claimSet ?? throw new ArgumentNullException(nameof(claimSet)));
            _generation++;
        }

        /// <summary>
        /// Each policy is evaluated until it reports it is done, and the pass repeats while a pass added claims and a
        /// policy is still pending.
        /// </summary>
        internal static AuthorizationContext Evaluate(IEnumerable<ClaimSet> callerClaims, IEnumerable<IAuthorizationPolicy> policies)
        {
            var context = new PolicyEvaluation(callerClaims);
            var pending = (policies ?? Enumerable.Empty<IAuthorizationPolicy>()).Select(p => (Policy: p, State: (object)null)).ToList();
            while (pending.Count > 0)
            {
                var generation = context._generation;
                var stillPending = new List<(IAuthorizationPolicy Policy, object State)>();
                foreach (var (policy, state) in pending)
                {
                    var current = state;
                    if (!policy.Evaluate(context, ref current))
                    {
                        stillPending.Add((policy, current));
                    }
                }
                if (context._generation == generation)
                {
                    break;
                }
                pending = stillPending;
            }
            return new EvaluatedAuthorizationContext(context._claimSets);
        }

        private sealed class EvaluatedAuthorizationContext : AuthorizationContext
        {
            private readonly ReadOnlyCollection<ClaimSet> _claimSets;

            public EvaluatedAuthorizationContext(List<ClaimSet> claimSets)
            {
                _claimSets = claimSets.AsReadOnly();
            }

            public override string Id { get; } = Guid.NewGuid().ToString();
            public override ReadOnlyCollection<ClaimSet> ClaimSets => _claimSets;
        }
    }
}
