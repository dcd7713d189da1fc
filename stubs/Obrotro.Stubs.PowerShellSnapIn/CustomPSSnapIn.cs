// Stand-in for System.Management.Automation.CustomPSSnapIn of Windows PowerShell (2.0 to 5.1): a snap-in's
// registration class that lists its cmdlets, providers, format files and type files itself instead of having
// them found by reflection. PowerShell 7 has no snap-ins; it loads the same assembly with Import-Module. The
// stand-in keeps what a registration class overrides.
using System.Collections.ObjectModel;
using System.Management.Automation.Runspaces;

namespace System.Management.Automation
{
    public abstract class CustomPSSnapIn
    {
        protected CustomPSSnapIn()
        {
        }

        /// <summary>The name under which the snap-in is registered.</summary>
        public abstract string Name { get; }

        public abstract string Vendor { get; }

        public abstract string Description { get; }

        public virtual Collection<CmdletConfigurationEntry> Cmdlets
        {
            get { return new Collection<CmdletConfigurationEntry>(); }
        }

        public virtual Collection<ProviderConfigurationEntry> Providers
        {
            get { return new Collection<ProviderConfigurationEntry>(); }
        }

        public virtual Collection<FormatConfigurationEntry> Formats
        {
            get { return new Collection<FormatConfigurationEntry>(); }
        }

        public virtual Collection<TypeConfigurationEntry> Types
        {
            get { return new Collection<TypeConfigurationEntry>(); }
        }
    }
}
