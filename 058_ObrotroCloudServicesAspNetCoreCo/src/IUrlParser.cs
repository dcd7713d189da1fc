/*
 * Abstracts getting a customer id and a service name from URLs.
 */
namespace Obrotro.CloudServices.AspNetCore.Common
{
    public interface IUrlParser
    {
        string GetCustomerId(string url);
        string GetServiceName(string url);
    }
}
