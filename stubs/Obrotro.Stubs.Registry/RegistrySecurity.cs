// Stand-in for System.Security.AccessControl.RegistrySecurity, RegistryAccessRule and RegistryRights
// (Microsoft.Win32.Registry.dll). The rules are kept with the key in the store as text; nothing on Linux enforces them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace System.Security.AccessControl
{
    [Flags]
    public enum RegistryRights
    {
        QueryValues = 1,
        SetValue = 2,
        CreateSubKey = 4,
        EnumerateSubKeys = 8,
        Notify = 16,
        CreateLink = 32,
        Delete = 65536,
        ReadPermissions = 131072,
        WriteKey = 131078,
        ExecuteKey = 131097,
        ReadKey = 131097,
        ChangePermissions = 262144,
        TakeOwnership = 524288,
        FullControl = 983103,
    }

    public sealed class RegistryAccessRule
    {
        public RegistryAccessRule(IdentityReference identity, RegistryRights registryRights, InheritanceFlags inheritanceFlags,
            PropagationFlags propagationFlags, AccessControlType type)
        {
            IdentityReference = identity ?? throw new ArgumentNullException(nameof(identity));
            RegistryRights = registryRights;
            InheritanceFlags = inheritanceFlags;
            PropagationFlags = propagationFlags;
            AccessControlType = type;
        }

        public IdentityReference IdentityReference { get; }
        public RegistryRights RegistryRights { get; }
        public InheritanceFlags InheritanceFlags { get; }
        public PropagationFlags PropagationFlags { get; }
        public AccessControlType AccessControlType { get; }
    }

    public sealed class RegistrySecurity
    {
        private readonly List<RegistryAccessRule> _rules = new List<RegistryAccessRule>();

        public bool AreAccessRulesProtected { get; private set; }

        /// <summary>
        /// This stub only records isProtected and ignores preserveInheritance. In .NET, protecting
        /// the rules with preserveInheritance true keeps the inherited rules as explicit ones, and
        /// with it false removes them. The argument is ignored there too when isProtected is false.
        /// </summary>
        public void SetAccessRuleProtection(bool isProtected, bool preserveInheritance)
        {
            AreAccessRulesProtected = isProtected;
        }

        /// <summary>Replaces the rules of the same identity and allow/deny type with this one.</summary>
        public void SetAccessRule(RegistryAccessRule rule)
        {
            if (rule == null)
            {
                throw new ArgumentNullException(nameof(rule));
            }
            _rules.RemoveAll(r => r.IdentityReference.Equals(rule.IdentityReference) && r.AccessControlType == rule.AccessControlType);
            _rules.Add(rule);
        }

        internal List<string> ToStoredRules()
        {
            return _rules.Select(r => $"{r.AccessControlType};{r.RegistryRights};{r.InheritanceFlags};{r.PropagationFlags};{r.IdentityReference.Value}")
                .Prepend(AreAccessRulesProtected ? "Protected" : "Inherited")
                .ToList();
        }
    }
}
