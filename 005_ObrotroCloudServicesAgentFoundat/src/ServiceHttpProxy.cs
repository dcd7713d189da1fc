/*
 * Sets DefaultProxy from a new HttpClientHandler's Proxy, which becomes null whenever that proxy
 * is not a WebProxy.
 */
using System.Net.Http;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public class ServiceHttpProxy : ServiceWebProxy
    {
        protected override void SetDefaultProxy()
        {
            DefaultProxy = new HttpClientHandler().Proxy as System.Net.WebProxy;
        }
    }
}
