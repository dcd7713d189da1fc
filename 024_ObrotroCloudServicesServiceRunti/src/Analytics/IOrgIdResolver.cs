/*
 * Maps a reseller and customer pair to an organisation id, logging through Log.
 */
using Obrotro.CloudServices.Logging;

namespace Obrotro.CloudServices.ServiceRuntime.Analytics
{
    public interface IOrgIdResolver
    {
        ILogger Log { get; set; }

        string Resolve(string reseller, string customer);
    }
}
