/*
 * Carries the machine and user policy streams for a modeling scope, plus flags for their format
 * and host.
 */
using System.Runtime.InteropServices.ComTypes;

namespace Obrotro.GroupPolicy.Gui
{
    using System.IO;

    public class ModelingScopeContext
    {
        public ModelingScopeContext()
        {
            // Binary format is the default.
            IsBinaryFormat = true;
        }

        public bool IsBinaryFormat { get; set; }

        public Stream MachinePolicyDocument { get; set; }

        public Stream UserPolicyDocument { get; set; }

        public bool IsRunningInGpmc { get; set; }
    }
}
