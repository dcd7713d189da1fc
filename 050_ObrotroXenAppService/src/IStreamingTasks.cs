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
    }
    #endregion
}
