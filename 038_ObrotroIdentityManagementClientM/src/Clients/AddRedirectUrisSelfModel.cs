/*
 * Carries the list of redirect URIs to add to a client.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Clients
{
    public class AddRedirectUrisSelfModel
    {
        public IList<string> RedirectUris { get; set; }
    }
}
