/*
 * Reads and writes policy configurations and computes the resultant policy. GetPolicyConfiguration
 * converts each named policy's body, while SetPolicyConfiguration resolves the uid, reads the
 * body, applies the template through PolicyConverter, writes it back and passes the name through
 * on success. GetResultantPolicy combines the policies that could be read into a single body and
 * adds it under the name "Resultant". A failure for one name is recorded on Handler, and
 * processing moves on to the next name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class PolicyConfigurationModel : TraceModel<XAPolicyConfiguration>
    {
        public PolicyConfigurationModel(string msg)
            : base(msg)
        { }

        public GetPolicyConfigurationResults GetPolicyConfigurationResults
        { get { return new GetPolicyConfigurationResults { Policies = Items, ErrorItems = Handler.Errors }; } }

        internal void GetPolicyConfiguration(string[] names)
        {
            if (names == null) throw new ArgumentNullException("names");
            foreach (string name in names)
            {
                ImaPolicyBody body = PolicyConverter.ToImaPolicyBody(name, Handler);
                // A null body means the policy could not be read, so the name contributes nothing.
                if (body != null) Add(PolicyConverter.ToXAPolicyConfiguration(name, body, Handler));
            }
        }

        internal void SetPolicyConfiguration(string[] names, XAPolicyConfiguration template)
        {
            if (names == null) throw new ArgumentNullException("names");
            foreach (string name in names)
            {
                ulong uid = PolicyConverter.ResolvePolicyUid(name, Handler);
                if (uid == 0) continue;

                ImaPolicyBody body = PolicyConverter.ToImaPolicyBody(uid, name, Handler);
                if (body == null) continue;

                // The && chain writes only if the template was applied, and passes the name
                // through only after the write succeeded.
                if (PolicyConverter.ApplyPolicyBodyTemplate(body, template, Handler) &&
                    Handler.CheckImaError(Interop.ImaInterop.Policy.SetPolicyObjectDetails(uid, body),
                    LocalizedStrings.ErrorWritingPolicy(name), "SetPolicyObjectDetails", name))
                    Handler.AddPassThruItem(name);
            }
        }

        internal void GetResultantPolicy(string[] names)
        {
            var policies = new List<ImaPolicy>();
            foreach (var name in names)
            {
                var policy = PolicyConverter.ToImaPolicy(name, null, Handler);
                if (policy != null) policies.Add(policy);
            }
            // Names that could not be resolved are left out. CalculateResultant is called even
            // when the array ends up empty.
            var arr = policies.ToArray();
            ImaPolicyBody body;
            if (Handler.CheckImaError(Interop.ImaInterop.Policy.CalculateResultant(false, arr, out body),
                LocalizedStrings.ErrorCalculatingResultantPolicy, "CalculateResultant", null))
                Add(PolicyConverter.ToXAPolicyConfiguration("Resultant", body, Handler));
        }
    }
}
