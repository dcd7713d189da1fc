namespace Obrotro.CloudServices.AgentHub.Api.CustomerSettings
{
    /// <summary>
    /// All registry hive types.
    /// </summary>
    public enum WinRegistryHive
    {
        /// <summary>
        /// Explicit hive numbers.
        /// </summary>
        HKCR = 0,
        HKCC = 1,
        HKCU = 2,
        HKLM = 3,
        HKU = 4
    }
}
