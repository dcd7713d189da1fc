namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold command request resource of registry
    /// </summary>
    public class RegistryCommand
    {
        /// <summary>
        /// Type of operation to perform, allowed values GetValue, SetValue, DeleteValue, DeleteKey, GetSubKeys
        /// </summary>
        public RegistryOperation Operation { get; set; }

        /// <summary>
        /// Registry hives - HKEY_USER, HKEY_LOCAL_MACHINE etc.
        /// </summary>
        public string RegistryHive { get; set; }

        /// <summary>
        /// Optional - Registry Key Name
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Optional - Name of respective Value
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Optional value - RegistryValueKind enumeration
        /// </summary>
        public string ValueKind { get; set; }

        /// <summary>
        /// Gets or Sets Value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Optional - Specifies how far to dig into registry key.  Defaults to 1 sub level.
        /// </summary>
        public int MaxDepth { get; set; } = 1;
    }
}
