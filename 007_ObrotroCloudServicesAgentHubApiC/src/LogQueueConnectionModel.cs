/*
 * Holds a queue name and a connection string; unlike most models here, the class is not sealed.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public class LogQueueConnectionModel
    {
        public string QueueName { get; set; }
        public string ConnectionString { get; set; }
    }
}
