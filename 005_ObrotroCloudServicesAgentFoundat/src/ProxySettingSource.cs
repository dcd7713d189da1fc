/*
 * Lists the sources a proxy setting can come from: WinHTTP, WinINet, or none.
 */
namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon
{
    public enum ProxySettingSource
    {
        WinHttp,
        WinInet,
        None
    }
}
