namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Serves as a ceneter for default values related to the secure properties infrastructure.
    /// </summary>
    public class SharedPropertyDefaults
    {
        /// <summary>
        /// Gets the default file size used when initializing a secure properties manager.
        /// </summary>
        public const long DefaultFileSize = 64 * 1024;

        /// <summary>
        /// Gets the mutex name to use for the given application.
        /// </summary>
        public static string MutexId(string applicationId)
        {
            // Both the mutex and the file name come from this one string, so processes must use
            // the same applicationId to meet.
            return "ObrotroCloudServicesSetupTools-SharedProperties-" + applicationId;
        }

        /// <summary>
        /// Gets the file name to use for the given application.
        /// </summary>
        public static string FileName(string applicationId)
        {
            // Used as the name of the memory-mapped file, so it has to match the name the host
            // used when creating it.
            return MutexId(applicationId) + ".dat";
        }
    }
}
