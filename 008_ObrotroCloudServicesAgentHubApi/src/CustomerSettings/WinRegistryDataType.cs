namespace Obrotro.CloudServices.AgentHub.Api.CustomerSettings
{
    /// <summary>
    /// All registry default value types.
    /// </summary>
    public enum WinRegistryDataType
    {
        /// <summary>
        /// Explicit values, stable across reordering.
        /// </summary>
        Dword = 0,
        Qword = 1,
        String = 2,
        ExpandedString = 3,
        MultiString = 4,
        Binary = 5
    }
}
