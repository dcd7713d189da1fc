namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Predefined registry locations used by Obrotro products; <see cref="SystemRegistry"/> maps each to a hive, view and key.
    /// </summary>
    public enum RegistryLocation
    {
        Debug,
        Install,
        AgentFoundation,
        Demo,
        LocalMachine
    }
}
