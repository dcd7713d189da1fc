/*
 * Contract for a component that accepts an HttpRequestProperties instance via Update.
 */
namespace Obrotro.CloudServices.Logging.Properties
{
    public interface IRequestAware
    {
        void Update(HttpRequestProperties properties);
    }
}
