using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Worker Group Contracts

    /// <summary>
    /// Service contract for worker group tasks.
    /// </summary>
    [ServiceContract]
    public interface IWorkerGroupTasks
    {
        /// <summary>
        /// Wrapper for Get-XAWorkerGroup; gets XenApp worker group data.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetWorkerGroupResults GetWorkerGroup(GetWorkerGroupParams input);

        /// <summary>
        /// Wrapper for Set-XAWorkerGroup; sets settings for Obrotro XenApp worker groups.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetWorkerGroup(WorkerGroupTaskParams input);

        /// <summary>
        /// Wrapper for New-XAWorkerGroup; create a new worker group.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults NewWorkerGroup(WorkerGroupTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAWorkerGroup; removes worker group from a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveWorkerGroup(WorkerGroupTaskParams input);

        /// <summary>
        /// Wrapper for Copy-XAWorkerGroup; copy worker group(s) settings to a new worker group(s).
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults DuplicateWorkerGroup(WorkerGroupTaskParams input);

        /// <summary>
        /// Wrapper for Add-XAWorkerGroupServer; adds server to an IMA Worker Group.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults AddWorkerGroupServer(WorkerGroupTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAWorkerGroupServer; removes server from an IMA Worker Group.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveWorkerGroupServer(WorkerGroupTaskParams input);

        /// <summary>
        /// Wrapper for Get-XAWorkerGroupServer; gets XenApp worker group servers data.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetWorkerGroupServerResults GetWorkerGroupServer(WorkerGroupTaskParams input);
    }
    #endregion
}
