namespace Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates
{
    /// <summary>
    /// The outcome of an operation.
    /// </summary>
    public enum OperationResultCode
    {
        /// <summary>
        /// The operation has not started.
        /// </summary>
        NotStarted = 0,

        /// <summary>
        /// The operation is in progress.
        /// </summary>
        InProgress = 1,

        /// <summary>
        /// The operation succeeded.
        /// </summary>
        Succeeded = 2,

        /// <summary>
        /// The operation succeeded, but some errors occurred and might be required a reboot.
        /// </summary>
        SucceededWithErrors = 3,

        /// <summary>
        /// The operation failed and might be required a reboot.
        /// </summary>
        Failed = 4,

        /// <summary>
        /// The operation aborted and might be required a reboot.
        /// </summary>
        Aborted = 5
    }
}
