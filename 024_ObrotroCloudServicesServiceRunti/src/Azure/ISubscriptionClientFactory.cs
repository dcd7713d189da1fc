/*
 * Builds subscription wrappers from connection string, topic path and subscription name.
 */
namespace Obrotro.CloudServices.ServiceRuntime.Azure
{
    public interface ISubscriptionClientFactory
    {
        ISubscriptionClientWrapper CreateFromConnectionString(string connectionString, string topicPath, string subscriptionName);
    }
}
