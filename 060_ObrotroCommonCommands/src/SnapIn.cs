namespace Obrotro.Common.Commands
{
    using System.ComponentModel;

    using System.Management.Automation;

    /// <summary>
    /// Only one tweak:
    /// 2. Add a prefix to nouns for those Cmdlets which does not support Remote PowerShell Endpoint.
    /// </summary>
    [RunInstaller(true)]
    public class SnapIn : PSSnapIn
    {
        /// <summary>
        /// Noun prefix for the Ctx nouns; it should agree with the Ctx prefix used in
        /// ObrotroNouns.
        /// </summary>
        internal const string Prefix = "Ctx";

        public SnapIn()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                // Name under which the snap-in is registered; changing it requires registering the
                // snap-in again.
                return "Obrotro.Common.Commands";
            }
        }

        public override string Vendor
        {
            get
            {
                return "Obrotro Systems, Inc.";
            }
        }

        public override string Description
        {
            get
            {
                return "Obrotro Common Commands";
            }
        }
    }
}
