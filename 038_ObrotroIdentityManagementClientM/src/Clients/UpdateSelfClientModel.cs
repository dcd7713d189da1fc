/*
 * Body for a client that updates its own settings: theme, origins, redirect URIs, token revoke
 * endpoint, product, a change_secret string and an etag. Sample fills every field except etag,
 * which stays null.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Clients
{
    public sealed class UpdateSelfClientModel
    {
        public string theme { get; set; }
        public IList<string> origins { get; set; }
        public IList<string> redirect_uris { get; set; }
        public string token_revoke { get; set; }
        /// <summary>
        /// A string, not a boolean flag; the sample sets it to rotate.
        /// </summary>
        public string change_secret { get; set; }
        public string product { get; set; }
        public string etag { get; set; }

        public static UpdateSelfClientModel Sample
        {
            get {
                return new UpdateSelfClientModel {
                    theme = "galnozo_console",
                    token_revoke = "https://server.example.com/token_revoke",
                    origins = new List<string> {"cloud.vendor.example"},
                    redirect_uris = new List<string> {"https://cloud.vendor.example/callback"},
                    change_secret = "rotate",
                    product = "cc"
                };
            }
        }
    }
}
