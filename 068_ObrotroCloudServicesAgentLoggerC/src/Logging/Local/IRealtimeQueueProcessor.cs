namespace Obrotro.CloudServices.AgentLogger.Core.Logging.Local
{
    /// <summary>IRealtimeQueueProcessor is a log file priority queue.</summary>
    public interface IRealtimeQueueProcessor
    {
        /// <summary>Adds the given item to the processing list with the given priority. Thread safe.</summary>
        void Add(string fileName, ProcessingPriority processingPriority);

        /// <summary>
        ///     Finds the highest priority item in the queue and returns it to the caller.
        ///     Do not return a file that is already in process.
        ///     Thread safe.
        /// </summary>
        /// <returns>Null if no item exists</returns>
        string Get();

        /// <summary>
        ///     Sets the result of the an item that has been processed from Get.
        ///     Thread safe.
        /// </summary>
        void SetUploadResult(string fileName, FileUploadResult result);

        /// <summary>Returns the queue size for the specified priority. Thread safe.</summary>
        int QueueSize(ProcessingPriority processingPriority);

        /// <summary>Checks if the given file is already being processed. Thread safe.</summary>
        bool CheckIfFileIsInProcess(string fileName);

        /// <summary>
        /// Check item count in the queue and how frequent items are added to it, so if this load is high,
        /// clears low priority file list and file lists items which have 0 items. This helps to prevent out-of-memory errors
        /// </summary>
        void CheckQueuesLoad();
    }
}
