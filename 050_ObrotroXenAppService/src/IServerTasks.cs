using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Server Server Contracts

    /// <summary>
    /// Service contract for server tasks.
    /// </summary>
    [ServiceContract]
    public interface IServerTasks
    {
        /// <summary>
        /// Wrapper for Get-XAServer; gets XenApp server data.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetServerResults GetServer(GetServerParams input);

        /// <summary>
        /// Wrapper for Set-XAServer; sets settings for Obrotro XenApp Servers.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetServer(ServerTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAServer; removes servers from a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveServer(ServerTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAServerLoad; gets the load of the XenApp server; returns -1 if the server is in drain
        /// mode or is quiesced.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetServerLoadResults GetServerLoad(ServerTaskParams input);


        /// <summary>
        /// Wrapper for Get-XAMemoryOptimization; gets the IMA auto-restart information about memory
        /// optimizations applied to servers in a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetMemoryOptimizationResults GetMemoryOptimization(ServerTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAServerHotfix.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetServerHotfixResults GetServerHotfix(ServerTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAServerConfiguration.
        /// </summary>
        [OperationContract]
        GetServerConfigurationResults GetServerConfiguration(ServerConfigurationTaskParams input);

        /// <summary>
        /// Wrapper for Set-XAServerConfiguration.
        /// </summary>
        [OperationContract]
        TaskResults SetServerConfiguration(ServerConfigurationTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAServerCounter.
        /// </summary>
        [OperationContract]
        GetServerCounterResults GetServerCounter(ServerTaskParams input);
    }
    #endregion
}
