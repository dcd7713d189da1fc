using Obrotro.XenApp.Commands;
using System.ServiceModel;
using CC = Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    #region Folder Tasks Data Contracts

    /// <summary>
    /// Service contract for folder tasks.
    /// </summary>
    [ServiceContract]
    public interface IFolderTasks
    {
        /// <summary>
        /// Wrapper for Get-XAFolder; gets XenApp folder data.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetFolderResults GetFolder(GetFolderParams input);


        /// <summary>
        /// Wrapper for Remove-XAFolder; removes folders from a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RemoveFolder(FolderItemParams input);

        /// <summary>
        /// Wrapper for Move-XAFolder; moves folders in an XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults MoveFolder(MoveFolderParams input);


        /// <summary>
        /// Wrapper for New-XAFolder; creates new folders in a XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults NewFolder(NewFolderParams input);


        /// <summary>
        /// Wrapper for Copy-XAFolder; creates a new folder based on server settings from the specified template folder.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults CopyFolder(CopyFolderParams input);

        /// <summary>
        /// Wrapper for Move-XAFolder; change the location of the supplied XAFolderView (move its content to a different folder).
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults RenameFolder(RenameFolderParams input);

        /// <summary>
        /// Wrapper for Move-XAApplication; move application items to another folder.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults MoveApp(MoveFolderParams input);

        /// <summary>
        /// Wrapper for Move-XAServer; move server items to another folder.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults MoveServer(MoveFolderParams input);

        /// <summary>
        /// Wrapper for Move-XAWorkerGroup; move worker group items to another folder.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults MoveWorkerGroup(MoveFolderParams input);
    }

    #endregion Folder Tasks Data Contracts
}
