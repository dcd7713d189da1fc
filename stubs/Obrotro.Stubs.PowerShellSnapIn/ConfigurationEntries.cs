// Stand-in for the runspace configuration entries of Windows PowerShell (System.Management.Automation.Runspaces,
// 1.0 to 5.1), which a CustomPSSnapIn returns: one entry per cmdlet, provider, format file and type file.
// PowerShell 7 has no runspace configuration; these only hold what the snap-in states.
namespace System.Management.Automation.Runspaces
{
    public abstract class RunspaceConfigurationEntry
    {
        protected RunspaceConfigurationEntry(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>A cmdlet: its Verb-Noun name, the class that implements it and its help file.</summary>
    public sealed class CmdletConfigurationEntry : RunspaceConfigurationEntry
    {
        public CmdletConfigurationEntry(string name, Type implementingType, string helpFileName)
            : base(name)
        {
            ImplementingType = implementingType;
            HelpFileName = helpFileName;
        }

        public Type ImplementingType { get; private set; }

        public string HelpFileName { get; private set; }
    }

    /// <summary>A provider: its name, the class that implements it and its help file.</summary>
    public sealed class ProviderConfigurationEntry : RunspaceConfigurationEntry
    {
        public ProviderConfigurationEntry(string name, Type implementingType, string helpFileName)
            : base(name)
        {
            ImplementingType = implementingType;
            HelpFileName = helpFileName;
        }

        public Type ImplementingType { get; private set; }

        public string HelpFileName { get; private set; }
    }

    /// <summary>A format file (.ps1xml); the snap-ins here declare none.</summary>
    public sealed class FormatConfigurationEntry : RunspaceConfigurationEntry
    {
        public FormatConfigurationEntry(string name)
            : base(name)
        {
        }
    }

    /// <summary>A type file (.ps1xml); the snap-ins here declare none.</summary>
    public sealed class TypeConfigurationEntry : RunspaceConfigurationEntry
    {
        public TypeConfigurationEntry(string name)
            : base(name)
        {
        }
    }
}
