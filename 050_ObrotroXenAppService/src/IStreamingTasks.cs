using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Streaming Tasks Contracts

    /// <summary>
    /// The Streaming WCF contract for getting session info.
    /// </summary>   
    [ServiceContract]
    public interface IStreamingTasks
    {
        /// <summary>
        /// Gets XenApp streaming session information from servers.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetStreamingSessionResults GetStreamingSession(GetStreamingSessionParams input);

        /// <summary>
        /// Wrapper for Get-XAOfflineLicense.
        /// </summary>
        [OperationContract]
        GetOfflineLicenseResults GetOfflineLicense(GetOfflineLicenseParams input);

        /// <summary>
        /// Wrapper for Get-XAProfileApplication.
        /// </summary>
        [OperationContract]
        GetProfileAppResults GetProfileApp(GetProfileAppParams input);
    }
    #endregion
}
