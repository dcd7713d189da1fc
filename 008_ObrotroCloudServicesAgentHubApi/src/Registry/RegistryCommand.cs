namespace Obrotro.CloudServices.AgentHub.Api.Registry
{
    /// <summary>
    /// Internal command built from one of the request models. Value is used only for set
    /// operations, and MaxDepth only for reads.
    /// </summary>
    public sealed class RegistryCommand
    {
        // Operation
        public RegistryOperation Operation { get; set; }

        // Registry hive
        public string RegistryHive { get; set; }

        // Registry key
        public string Key { get; set; }

        // Registry value name
        public string Name { get; set; }

        // Registry data kind
        // https://docs.microsoft.com/en-us/dotnet/api/microsoft.win32.registryvaluekind?view=netcore-3.1
        public string ValueKind { get; set; }

        // Value to set if the command is for setting
        public dynamic Value { get; set; }

        // Sub keys/values maximum getting depth
        public int MaxDepth { get; set; } = 1;
    }
}
