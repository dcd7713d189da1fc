namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    /// <summary>
    /// Abstraction around reading/writing a DWORD value to/from the registry.
    /// </summary>
    public interface IDataAccess
    {
        /// <summary>
        /// Reads a DWORD value from the registry.  Returns the defaultValue if the DWORD does not exist.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="keyName">The registry key.</param>
        /// <param name="propertyName">The property name within the given key.</param>
        /// <param name="defaultValue">The value to return when the property does not exist.</param>
        /// <returns>The value of the DWORD in the registry.</returns>
        T GetRegistryValue<T>(string keyName, string propertyName, T defaultValue);

        /// <summary>
        /// Writes a DWORD to the registry.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="keyName">The registry key.</param>
        /// <param name="propertyName">The property name within the given key.</param>
        /// <param name="propertyValue">The DWORD value to write.</param>
        void SetRegistryValue<T>(string keyName, string propertyName, T propertyValue);
    }
}
