/*
 * Result of updating a client: the updated ClientModel plus a secret string. Sample builds its own
 * ClientModel inline instead of reusing ClientModel.Sample. That inline client sets no
 * redirect_uris, so they stay null.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Clients
{
    public sealed class UpdateClientResultModel
    {
        public ClientModel client { get; set; }

        /// <summary>
        /// This property sits outside ClientModel, which has no secret property of its own.
        /// </summary>
        public string secret { get; set; }

        /// <summary>
        /// Builds a new instance on each read; the nested client's etag is left null.
        /// </summary>
        public static UpdateClientResultModel Sample
        {
            get
            {
                return new UpdateClientResultModel
                {
                    client = new ClientModel
                    {
                        name = "my_client",
                        api_key = "1234",
                        secret_update_time = 890893498L,
                        permissions = new List<string> {"root", "devops", "read", "system", "rp"},
                        owner = "jdoe@vendor.example",
                        issuer = "root",
                        issued_at = 8472987L,
                        theme = "galnozo_console",
                        scopes = new List<string> {"openid", "profile", "email", "ctx_principal_aliases"},
                        flow = "authorization_code",
                        origins = new List<string> {"cloud.vendor.example"},
                        token_revoke = "https://server.example.com/token_revoke",
                        product = "cc"
                    },
                    secret = "1234"
                };
            }
        }
    }
}
