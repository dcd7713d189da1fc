using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Configuration Logging Tasks Contracts

    /// <summary>
    /// Service contract for configuration logging tasks.
    /// </summary>
    [ServiceContract]
    public interface IConfigLogTasks
    {
        /// <summary>
        /// Wrapper for Get-XAConfigurationLog; creates a local database of configuration log data, including
        /// when changes were made and by whom.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetConfigurationLogResults GetConfigurationLog(GetConfigurationLogParams input);

        /// <summary>
        /// Wrapper for SetConfigurationLog; sets Configuration Logging preferences and performs a maximum
        /// size check on the database if the LogSize parameter is specified.
        /// </summary>
        /// <param name="input"></param>
        [OperationContract]
        TaskResults SetConfigurationLog(SetConfigurationLogParams input);

        /// <summary>
        /// Wrapper for TestConfigurationLog; tests to ensure proper operation after changes are made to the settings
        /// determined by IMAConfigurationLog() or SetConfigurationLog(); this routine creates two config entries
        /// with pre-determined fields (ID values) of -1. The first entry is an administrator change. The second
        /// is a policy change.
        /// </summary>
        /// <param name="input"></param>
        [OperationContract]
        TaskResults TestConfigurationLog(ConfigurationLogTaskParams input);

        /// <summary>
        /// Wrapper for ClearConfigurationLog; clears the Configuration Logging database of all entries.
        /// </summary>
        /// <param name="input"></param>
        [OperationContract]
        TaskResults ClearConfigurationLog(ConfigurationLogTaskParams input);
    }
    #endregion
}
