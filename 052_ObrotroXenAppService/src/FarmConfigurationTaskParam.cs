/*
 * Two property bags: settings for a configuration logging database, and a TaskParams subclass
 * holding a farm template, credentials and server names.
 */
using Obrotro.XenApp.Commands;
using System.Security;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Does not derive from TaskParams.
    /// </summary>
    public class ConfigurationLogParams
    {
        /// <summary>
        /// DatabaseType and AuthenticationMode are nullable, so an unset value can be told apart
        /// from a default one.
        /// </summary>
        public DatabaseType? DatabaseType { get; set; }
        public AuthenticationMode? AuthenticationMode { get; set; }
        public string ConnectionString { get; set; }
        public string UserName { get; set; }
        public SecureString UserPassword { get; set; }
    }

    public class FarmConfigurationTaskParams : TaskParams
    {
        public XAFarmConfiguration FarmTemplate { get; set; }
        public ObrotroCredential MemoryOptimizationCredential { get; set; }
        public string ConfigLogUser { get; set; }
        public SecureString ConfigLogPassword { get; set; }
        public string[] LoopbackServerNames { get;  set; }
    }
}
