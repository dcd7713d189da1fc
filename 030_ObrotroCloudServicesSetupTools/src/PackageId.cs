namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Identifies a setup package; each name is the package's key under Software\Obrotro\CloudServices\Install.
    /// </summary>
    public enum PackageId
    {
        AgentFoundation,
        AgentSystem,
        AgentWatchDog,
        AutoUpdater
    }
}
