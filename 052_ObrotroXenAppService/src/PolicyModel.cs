/*
 * Reads, creates, updates, removes and duplicates IMA policies by name. Read results go into the
 * inherited list as XAPolicy items, and failures are recorded through Handler; GetPolicyResults
 * returns both together. Reads take one of two paths: wildcard patterns enumerate every farm
 * policy and filter by name, while plain names are resolved one at a time through PolicyConverter.
 * Write operations report success by passing the policy name through Handler rather than by adding
 * items. Most loops keep going after a failed name, except where a method returns early.
 */
#region Namespaces

using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

#endregion

namespace Obrotro.XenApp.Service
{
    class PolicyModel : TraceModel<XAPolicy>
    {
		#region Constructors

        public PolicyModel(string msg) : base(msg)
        {
        }

        #endregion

		#region Properties

        /// <summary>
        /// Gets the CmdLet results.
        /// </summary>
        public GetPolicyResults GetPolicyResults {
            get {
                return new GetPolicyResults
                        {
                            Policies=Items,
                            ErrorItems=Handler.Errors
                        };
            }
        }

        #endregion

		#region Public Methods

        /// <summary>
        /// Wildcard input cannot be looked up directly, so it is matched against the full farm
        /// list; otherwise each name is resolved individually.
        /// </summary>
        internal void GetPolicies(string[] names)
        {
            if (CommandsService.IsWildcard(names))
            {
                GetPoliciesByFarm(names);
            }
            else
            {
                GetPoliciesByName(names);
            }
        }

        internal void GetPolicies(XAPolicy[] policies)
        {
            // Only the PolicyName of each input object is used, so the policies are read again
            // from IMA rather than taken from the input; a null array throws from Select.
            GetPoliciesByName(policies.Select(pol => pol.PolicyName).ToArray());
        }

        internal void RemovePolicies(string[] names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            foreach (string name in names)
            {
                // A uid of 0 means the name did not resolve, and the delete is skipped for that
                // name.
                UInt64 uid = PolicyConverter.ResolvePolicyUid(name, Handler);
                if (uid != 0 && Handler.CheckImaError(ImaInterop.Policy.DeletePolicyObjectByUid(uid),
                    LocalizedStrings.ErrorRemovingPolicy(name), 
                    "DeletePolicyObjectByUid", name))
                {
                    Handler.AddPassThruItem(name);
                }
            }
        }

        internal void SetPolicies(string[] names, XAPolicy template, bool isNew)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            foreach (string name in names)
            {
                ImaPolicy imaPol;
                // For a new policy, the object is created from the template's name and
                // description; for an existing one, the template is merged into the resolved
                // policy and its base details are written back.
                if (isNew) 
                {
                    if (Handler.CheckImaError(ImaInterop.Policy.CreatePolicyObject(1, template.PolicyName, 
						template.Description, out imaPol), 
                        LocalizedStrings.ErrorCreatingPolicy(name), "CreatePolicyObject", name))
                    {
                        Handler.AddPassThruItem(imaPol.Name);
                    }
                }
                else
                {
                    imaPol = PolicyConverter.ToImaPolicy(name, template, Handler);
                    if (imaPol != null)
                    {
                        // A failed write skips this name, and the names after it are still processed.
                        if (!Handler.CheckImaError(ImaInterop.Policy.SetPolicyBaseDetails(imaPol),
                            LocalizedStrings.ErrorWritingPolicy(name), 
                            "SetPolicyBaseDetails", name))
                        {
                            continue;
                        }
                        Handler.AddPassThruItem(imaPol.Name);
                    }
                }
            }
        }

        internal void DuplicatePolicy(string name, XAPolicy template)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            // The copy takes its name from the template, and nothing else from the template is
            // used.
            string newName = template.PolicyName;
            ImaPolicy imaPol = PolicyConverter.ToImaPolicy(name, null, Handler);
            if (imaPol == null)
            {
                return;
            }
            ImaPolicy newImaPol;
            // The copy starts with the source's description; if creation is not accepted, nothing
            // else is written.
            if (!Handler.CheckImaError(ImaInterop.Policy.CreatePolicyObject(1, newName, 
                imaPol.Description, out newImaPol), 
                LocalizedStrings.ErrorCreatingPolicy(newName), "CreatePolicyObject", newName))
            {
                return;
            }
            // The new name is passed through as soon as the object exists, so it is reported even
            // if the later writes fail.
            Handler.AddPassThruItem(newImaPol.Name);
            // The source's user, client name, client IP and access-condition filter settings are
            // copied onto the new object before its base details are written.
            newImaPol.AccessConditionOption = imaPol.AccessConditionOption;
            newImaPol.AccessSessionConditions = imaPol.AccessSessionConditions;
            newImaPol.AllowAllClientIPs = imaPol.AllowAllClientIPs;
            newImaPol.AllowAllClientNames = imaPol.AllowAllClientNames;
            newImaPol.AllowAnonymousUsers = imaPol.AllowAnonymousUsers;
            newImaPol.AllowAuthenticatedUsers = imaPol.AllowAuthenticatedUsers;
            newImaPol.AllowedClientNameList = imaPol.AllowedClientNameList;
            newImaPol.AllowedIPList = imaPol.AllowedIPList;
            newImaPol.AllowedList = imaPol.AllowedList;
            newImaPol.DeniedClientNameList = imaPol.DeniedClientNameList;
            newImaPol.DeniedIPList = imaPol.DeniedIPList;
            newImaPol.DeniedList = imaPol.DeniedList;
            newImaPol.FilterByAccessCondition = imaPol.FilterByAccessCondition;
            newImaPol.FilterByClientIP = imaPol.FilterByClientIP;
            newImaPol.FilterByClientName = imaPol.FilterByClientName;
            newImaPol.FilterByUser = imaPol.FilterByUser;
            
            Handler.CheckImaError(ImaInterop.Policy.SetPolicyBaseDetails(newImaPol),
                LocalizedStrings.ErrorWritingPolicy(newName), "SetPolicyBaseDetails", newName);
            // The body is read from the source by name and written to the new policy's uid; if it
            // cannot be read, the copy keeps only its base details.
            ImaPolicyBody policyBody = PolicyConverter.ToImaPolicyBody(name, Handler);
            if (policyBody != null)
            {
                Handler.CheckImaError(ImaInterop.Policy.SetPolicyObjectDetails(newImaPol.Uid, policyBody), 
                    LocalizedStrings.ErrorWritingPolicy(newName), "SetPolicyObjectDetails", newName);
            }
        }

		#endregion 

		#region Non-Public Methods

        internal void GetPoliciesByFarm(string[] names)
        {
            ImaPolicy[] policies;
            // If enumeration is not accepted, the error is recorded and no items are added.
            if (!Handler.CheckImaError(ImaInterop.Policy.EnumeratePolicies(false, out policies),
                LocalizedStrings.ErrorEnumeratingPolicies, 
                "EnumeratePolicies", null))
            {
                return;
            }
            foreach (ImaPolicy policy in policies)
            {
                // FilterStrings tests this one policy name against all the supplied patterns, and
                // matching policies are converted and added.
                if (CommandsService.FilterStrings(names, new string[]{policy.Name}))
                {
                    Add(PolicyConverter.ToXAPolicy(policy));
                }
            }
        }

        internal void GetPoliciesByName(string[] names)
        {
            // A null names array throws NullReferenceException here, because this path has no
            // argument check.
            foreach (string name in names)
            {
                // Names that do not resolve to a policy add nothing here.
                ImaPolicy imaPol = PolicyConverter.ToImaPolicy(name, null, Handler);
                if (imaPol != null)
                {
                    Add(PolicyConverter.ToXAPolicy(imaPol));
                }
            }
        }

		#endregion 
    }
}
