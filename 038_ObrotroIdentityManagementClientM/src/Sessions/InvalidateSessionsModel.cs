/*
 * Names an auth domain and a product whose sessions are to be invalidated.
 */
namespace Obrotro.IdentityManagement.Client.Models.Sessions
{
    public sealed class InvalidateSessionsModel
    {
        public string AuthDomainName { get; set; }
        
        public string Product { get; set; }
    }
}
