using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Session Tasks Contracts

    /// <summary>
    /// Service contract for session tasks.
    /// </summary>
    [ServiceContract]
    public interface ISessionTasks
    {
        /// <summary>
        /// Wrapper for Get-XASession; gets XenApp session information from servers or server folders.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetSessionResults GetSession(GetSessionParams input);

        /// <summary>
        /// Wrapper for Connect-XASession; reconnects a user session or shadows another user session.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults ConnectSession(ConnectSessionParams input);

        /// <summary>
        /// Wrapper for Disconnect-XASession; disconnects established server sessions.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults DisconnectSession(SessionTaskParams input);

        /// <summary>
        /// Wrapper for Stop-XASession; stops established server sessions.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults StopSession(SessionTaskParams input);

        /// <summary>
        /// Wrapper for Send-XASessionMessage; send an alert message to a XenApp server local or remote session.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SendSessionMessage(SendSessionMessageParams input);

        /// <summary>
        /// Wrapper for Get-XASessionClientModule; gets the name of the XenApp server where sessions
        /// with client names are launched from and returns the name of the client and servers.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetClientModuleResults GetClientModule(GetClientModuleParams input);

        /// <summary>
        /// Wrapper for Get-XASessionProcess; gets the names of processes running in the session by session IDs.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetSessionProcessResults GetSessionProcess(GetSessionProcessParams input);

        /// <summary>
        /// Wrapper for Stop-XASessionProcess; terminates processes running in a session based on process IDs.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults StopSessionProcess(StopSessionProcessParams input);

        /// <summary>
        /// Wrapper for Get-XASessionProfile; gets the IFProfilePath/Id configuration values for a particular session.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetSessionProfileResults GetSessionProfile(GetSessionProfileParams input);

        /// <summary>
        /// Wrapper for Get-XASessionPrinter; gets the IFSessionPrinter configuration values for a session.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetSessionPrinterResults GetSessionPrinter(GetSessionPrinterParams input);

        /// <summary>
        /// Wrapper for Get-XASessionCounter.
        /// </summary>
        [OperationContract]
        GetSessionCounterResults GetSessionCounter(GetSessionCounterParams input);

        /// <summary>
        /// Wrapper for Set-XASessionCounter.
        /// </summary>
        [OperationContract]
        TaskResults SetSessionCounter(SetSessionCounterParams input);
    }
    #endregion
}
