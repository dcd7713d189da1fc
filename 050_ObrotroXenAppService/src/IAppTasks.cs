using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Application Tasks Contracts

    /// <summary>
    /// Service contract for application tasks.
    /// </summary>
    [ServiceContract]
    public interface IAppTasks
    {
        /// <summary>
        /// Wrapper for Get-XAApplication; gets XenApp application data.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetAppResults GetApp(GetAppParams input);

        /// <summary>
        /// Wrapper for Get-XAApplication; gets the application icon. 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetAppIconResults GetAppIcon(GetAppParams input);

        /// <summary>
        /// Wrapper for Get-XAApplication; get application monitor report.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetAppReportResults GetAppReport(GetAppParams input);

        /// <summary>
        /// Wrapper for Remove-XAApplication; removes an application from a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveApp(AppTaskParams input);

        /// <summary>
        /// Wrapper for Set-XAApplication; set application data. 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetApp(AppTaskParams input);

        /// <summary>
        /// Wrapper for New-XAApplication; creates a new application in a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults NewApp(AppTaskParams input);

        /// <summary>
        /// Wrapper for Add-XAApplicationAccount; adds accounts to the list of accounts permitted
        /// to use an application and returns the Application object.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults AddAppAccount(AppTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAApplicationAccount; Removes accounts, groups, or folders from the 
        /// list of accounts permitted to use an application and returns the Application object.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveAppAccount(AppTaskParams input);

        /// <summary>
        /// Wrapper for Add-XAApplicationFileType; adds a new file type from a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults AddAppFileType(AppTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAApplicationFileType; remove a new file type from a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveAppFileType(AppTaskParams input);

        /// <summary>
        /// Wrapper for Add-XAApplicationServer; adds a new server from a XenApp farm to load balace runtime servers.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults AddAppServer(AppTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAApplicationServer; remove a new server from a XenApp farm to load balace runtime servers.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveAppServer(AppTaskParams input);

        /// <summary>
        /// Wrapper for Copy-XAApplication; copy application settings to a new application. 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults DuplicateApp(AppTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAApplication; gets launch data of an application.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetIcaFileResults GetIcaFile(GetIcaFileParams input);

        /// <summary>
        /// Wrapper for Add-XAApplicationWorkerGroup; adds a new worker group from a XenApp farm to load balace runtime servers.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults AddAppWorkerGroup(AppTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAApplicationWorkerGroup; removes a worker group from a XenApp farm to load balance runtime servers.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveAppWorkerGroup(AppTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAApplicationServerBinding; gets the per-server command lines of applications.
        /// </summary>
        [OperationContract]
        GetAppServerBindingResults GetAppServerBinding(GetAppParams input);

        /// <summary>
        /// Wrapper for Set-XAApplicationServerBinding.
        /// </summary>
        [OperationContract]
        TaskResults SetAppServerBinding(SetAppServerBindingParams input);

        /// <summary>
        /// Wrapper for Get-XAIconStream; reads icons from a file, content location, profile, type default or icon data.
        /// </summary>
        [OperationContract]
        GetIconStreamResults GetIconStream(GetIconStreamParams input);
    }
    #endregion
}
