using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Administrator Contracts

    /// <summary>
    /// Input for calls that may manage admin data on a specific server.
    /// </summary>
    [ServiceContract]
    public interface IAdministratorTasks
    {
        /// <summary>
        /// Wrapper for Get-XAAdministrator; gets XenApp administrator data.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetAdministratorResults GetAdministrator(GetAdministratorParams input);

        /// <summary>
        /// Wrapper for Set-XAAdministrator; sets settings for Obrotro XenApp administrators.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetAdministrator(AdministratorTaskParams input);

        /// <summary>
        /// Wrapper for New-XAAdministrator; creates administrators.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults NewAdministrator(AdministratorTaskParams input);

        /// <summary>
        /// Wrapper for Remove-XAAdministrator; removes administrators from a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveAdministrator(AdministratorTaskParams input);

        /// <summary>
        /// Wrapper for Add-XAAdministratorPrivilege; adds an administrator privilege to a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults AddAdministratorPrivilege(AdministratorPrivilegeParams input);

        /// <summary>
        /// Wrapper for Remove-XAAdministratorPrivilege; removes an administrator privilege from a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveAdministratorPrivilege(AdministratorPrivilegeParams input);
    }
    #endregion
}
