/*
 * Lists kinds of identity provider; Local is value 0, so it is the default.
 */
namespace Obrotro.IdentityManagement.Client.Models.Tokens
{
    public enum IdentityProviderType
    {
        Local,
        Idsrv,
        AzureAd,
        Ad,
        Google,
        Okta,
        Sharefile
    }
}
