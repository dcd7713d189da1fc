using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Class to hold operation result resource of File System
    /// </summary>
    [KnownType(typeof(FileSystemPermission))]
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

    /// <summary>
    /// An access rule of a path, as ListPermissions puts it into FileSystemApiResult.Message.
    /// </summary>
    public sealed class FileSystemPermission
    {
        public string PermissionType { get; set; }

        public string User { get; set; }

        public string AccessType { get; set; }

        public bool Inherited { get; set; }
    }
}
