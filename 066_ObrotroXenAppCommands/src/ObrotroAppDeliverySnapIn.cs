using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Provider;
using System.Management.Automation.Runspaces;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Represent the information needed to register a Windows PowerShell snap-in with basic custom PSSnapIn key-values containing a Formats and Types sections.
    /// The PSSnapIn represents a unit of registration information that Windows PowerShell can use to configure a runspace.
    /// </summary>
    [RunInstaller(true)]
    public class ObrotroAppDeliverySnapIn : CustomPSSnapIn
    {
        #region Private Fields

        private Collection<FormatConfigurationEntry> _formats;
        private Collection<TypeConfigurationEntry> _types;
        private Collection<CmdletConfigurationEntry> _cmdlets;
        private Collection<ProviderConfigurationEntry> _providers;

        #endregion Private Fields

        #region Overriden Members

        /// <summary>
        /// Get the name of the Windows PowerShell snap-in.
        /// </summary>
        public override string Name
        {
            get { return "Obrotro.XenApp.Commands"; }
        }

        /// <summary>
        /// Get the vendor of the Windows PowerShell snap-in.
        /// </summary>
        public override string Vendor
        {
            get { return "Obrotro Systems, Inc."; }
        }

        /// <summary>
        /// Get the description of the Windows PowerShell snap-in.
        /// </summary>
        public override string Description
        {
            get { return "Obrotro XenApp Commands"; }
        }

        /// <summary>
        /// Get a list of format files associated with the Windows PowerShell snap-in.
        /// </summary>
        public override Collection<FormatConfigurationEntry> Formats
        {
            get
            {
                // Created empty on first access and cached, so callers always get the same
                // non-null collection; no format files are declared.
                if (_formats == null)
                {
                    _formats = new Collection<FormatConfigurationEntry>();
                }
                return _formats;
            }
        }

        /// <summary>
        /// Get a list of type files associated with the Windows PowerShell snap-in.
        /// </summary>
        public override Collection<TypeConfigurationEntry> Types
        {
            get
            {
                // Likewise never null and left empty, since no type files are declared.
                if (_types == null)
                {
                    _types = new Collection<TypeConfigurationEntry>();
                }
                return _types;
            }
        }

        /// <summary>
        /// Get a list of cmdlet information associated with the Windows PowerShell snap-in.
        /// </summary>
        public override Collection<CmdletConfigurationEntry> Cmdlets
        {
            get
            {
                if (_cmdlets == null)
                {
                    // The command library is found through one known cmdlet type, so every cmdlet
                    // must live in the same assembly as GetFarmCmdlet to be registered.
                    var assembly = typeof(GetFarmCmdlet).Assembly;
                    // Location is empty when the assembly was loaded from a byte array rather than
                    // a file, so no help file name can be derived; entries then get an empty help
                    // file. Otherwise it is the assembly's file name with "-help.xml" appended,
                    // e.g. "Obrotro.XenApp.Commands.dll" gives
                    // "Obrotro.XenApp.Commands.dll-help.xml".
                    string helpFileName = (assembly.Location.Length == 0) ? string.Empty : Path.GetFileName(assembly.Location) + "-help.xml";
                    // One entry is made per CmdletAttribute on each exported class, named
                    // Verb-Noun; a class with no attribute adds nothing. The list is built once
                    // and cached, so cmdlets added to the assembly later are not picked up.
                    _cmdlets = new Collection<CmdletConfigurationEntry>(
                        assembly.GetExportedTypes()
                                .Where(type => type.IsClass)
                                .SelectMany(type => type.GetCustomAttributes(typeof(CmdletAttribute), true).Cast<CmdletAttribute>(),
                                     (type, attribute) => new CmdletConfigurationEntry(attribute.VerbName + "-" + attribute.NounName, type, helpFileName)).ToArray());
                }
                return _cmdlets;
            }
        }

        /// <summary>
        /// Get a list of provider information associated with the Windows PowerShell snap-in.
        /// </summary>
        public override Collection<ProviderConfigurationEntry> Providers
        {
            get
            {
                if (_providers == null)
                {
                    var assembly = typeof(GetFarmCmdlet).Assembly;
                    string helpFileName = (assembly.Location.Length == 0) ? string.Empty : Path.GetFileName(assembly.Location) + "-help.xml";
                    // Same scan as Cmdlets, keyed on CmdletProviderAttribute and using the
                    // provider name as the entry name.
                    _providers = new Collection<ProviderConfigurationEntry>(
                        assembly.GetExportedTypes()
                                .Where(type => type.IsClass)
                                .SelectMany(type => type.GetCustomAttributes(typeof(CmdletProviderAttribute), true).Cast<CmdletProviderAttribute>(),
                                     (type, attribute) => new ProviderConfigurationEntry(attribute.ProviderName, type, helpFileName)).ToArray());
                }
                return _providers;
            }
        }

        #endregion Overriden Members
    }
}
