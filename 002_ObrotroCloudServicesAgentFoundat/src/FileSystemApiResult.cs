using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold operation result resource of File System
    /// </summary>
    public sealed class FileSystemApiResult
    {
        /// <summary>
        /// Contains detail message of File System operation, contains result in case of Success and contains error in case of Error.
        /// </summary>
        public IList<object> Message { get; set; }

        /// <summary>
        /// The result of operation, contains either Success or Error case.
        /// </summary>
        public FileSystemOperationResult OperationResult { get; set; }
    }
}
