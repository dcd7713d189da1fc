using System;

namespace Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates
{
    /// <summary>
    /// Structure of a Windows Update History Entry. 
    /// </summary>
    public sealed class WindowsUpdateHistoryEntry : WindowsUpdateBase
    {
        /// <summary>
        /// Gets or sets operation i.e. Installation/Uninstallation.
        /// </summary>
        public UpdateOperation Operation { get; set; }

        /// <summary>
        /// Gets or sets result of update installation.
        /// </summary>
        public OperationResultCode Status { get; set; }

        /// <summary>
        /// Gets or sets date of the history record.
        /// </summary>
        public DateTime Date  { get; set; }        
    }
}
