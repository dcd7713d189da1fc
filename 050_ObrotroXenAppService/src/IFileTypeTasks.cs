using System;
using Obrotro.XenApp.Commands;
using System.ServiceModel;
using CC = Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    #region File Type Tasks Data Contracts

    #region FileType Tasks Contracts
    /// <summary>
    /// The WCF wrapper contracts for managing file types.
    /// </summary>
    [ServiceContract]
    public interface IFileTypeTasks
    {
        /// <summary>
        /// Wrapper for Get-XAFileType; gets the IMA file types.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetFileTypeResults GetFileType(GetFileTypeParams input);

        /// <summary>
        /// Wrapper for Update-XAFileType; updates file type information.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults UpdateFileType(UpdateFileTypeParams input);
    }
    #endregion FileType Tasks Contracts

    #endregion File Type Tasks Data Contracts
}
