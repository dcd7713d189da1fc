// Stand-in for System.Management.Automation.PSSnapIn of Windows PowerShell (2.0 to 5.1), the base of a
// snap-in's registration class, which installutil ran to register the snap-in's assembly. PowerShell 7
// has no snap-ins (and System.Configuration.Install is gone): it loads the same assembly as a binary
// module with Import-Module, which finds the cmdlets by their [Cmdlet] attributes. The stand-in keeps
// only what a registration class overrides, so it still compiles and states its name, vendor and
// description.
namespace System.Management.Automation
{
    public abstract class PSSnapIn
    {
        protected PSSnapIn()
        {
        }

        /// <summary>The name under which the snap-in is registered.</summary>
        public abstract string Name { get; }

        public abstract string Vendor { get; }

        public abstract string Description { get; }
    }
}
