namespace Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData
{
    /// <summary>
    /// Class to hold operation result resource of Health Data
    /// </summary>
    public sealed class HealthDataOperationResult<T>
    {
        /// <summary>
        /// Gets or sets a value indicating whether operation is success/failure
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Gets or sets ErrorMessage - Detail message of the operation to make troubleshooting easier.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets ResultObject
        /// </summary>
        public T ResultObject { get; set; }
    }
}
