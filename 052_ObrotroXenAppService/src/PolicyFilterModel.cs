/*
 * Reads and updates the filter settings of named policies, collecting converted filters in the
 * inherited item list and failures in Handler. Each name is first resolved to an IMA policy
 * through PolicyConverter, and a name that does not resolve adds nothing. Reading converts each
 * resolved policy to an XAPolicyFilter. Writing applies the template to each resolved policy and
 * saves its base details.
 */
#region Namespaces

using System;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

#endregion

namespace Obrotro.XenApp.Service
{
    class PolicyFilterModel : TraceModel<XAPolicyFilter>
    {
		#region Constructors

        public PolicyFilterModel(string msg) : base(msg)
        {
        }

        #endregion
		
		#region Properties

        public GetPolicyFilterResults GetPolicyFilterResults 
        {
            get {
                // A new result object is built on each read, pairing the filters collected so far
                // with the errors gathered so far, so read it after GetPolicyFilters has run.
                return new GetPolicyFilterResults(){Filters=Items, ErrorItems=Handler.Errors};
            }
        }

        #endregion

        #region Public Methods

        internal void GetPolicyFilters(string[] names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            foreach (string name in names)
            {
                ImaPolicy imaPol = PolicyConverter.ToImaPolicy(name, 
                    null, Handler);
                if (imaPol != null)
                {
                    Add(PolicyConverter.ToXAPolicyFilter(imaPol, Handler));
                }
            }
        }


        internal void SetPolicyFilters(string[] names, XAPolicyFilter template)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            foreach (string name in names)
            {
                ImaPolicy imaPol = PolicyConverter.ToImaPolicy(name,
                    null, Handler);
                if (imaPol != null)
                {
                    // If the template cannot be applied to one policy, the loop stops there and
                    // the remaining names are not attempted.
                    if (!PolicyConverter.ApplyPolicyFilterTemplate(imaPol, 
                        template, Handler))
                    {
                        break;
                    }
                    if (Handler.CheckImaError(ImaInterop.Policy.SetPolicyBaseDetails(imaPol),
                        LocalizedStrings.ErrorWritingPolicy(name), 
                        "SetPolicyBaseDetails", name))
                    {
                        // Only names whose base-detail write is accepted by CheckImaError are
                        // passed through to the output.
                        Handler.AddPassThruItem(name);
                    }
                }
            }
        }

        #endregion
    }
}
