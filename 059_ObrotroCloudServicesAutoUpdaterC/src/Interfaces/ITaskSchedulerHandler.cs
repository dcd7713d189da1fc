/*
 * Declares scheduled-task operations: scheduling a log uploader for a queue and disabling updater
 * tasks.
 */
namespace Obrotro.CloudServices.AutoUpdater.Core.Interfaces
{
    public interface ITaskSchedulerHandler
    {
        bool ScheduleLogUploader(string logQueueConnectionString, string logQueueName, string transactionId);

        bool DisableAutoUpdater();

        bool DisableAutoUpdaterLogger();
    }
}
