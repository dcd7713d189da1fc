/*
 * Describes a registered client with its name, key, permission and scope lists, allowed origins,
 * redirect URIs, theme, flow, product and etag. No property has a JsonProperty attribute, so each
 * lowercase property name is also its serialized name. Sample returns a newly built and fully
 * populated instance.
 */
using Obrotro.IdentityManagement.Client.Models.Clients;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Clients
{
    public sealed class ClientModel
    {
        public string name { get; set; }
        public string api_key { get; set; }
        /// <summary>
        /// Stored as an unsigned 64-bit number, so it cannot hold a negative value.
        /// </summary>
        public ulong secret_update_time { get; set; }
        public IList<string> permissions { get; set; }        
        public string owner { get; set; }
        public string issuer { get; set; }
        public ulong issued_at { get; set; }
        public string theme { get; set; }
        public IList<string> scopes { get; set; }
        public string flow { get; set; }
        public IList<string> origins { get; set; }
        public IList<string> redirect_uris { get; set; }

        public string token_revoke { get; set; }

        public string product { get; set; }
        /// <summary>
        /// Sample does not set this property, so it stays null there.
        /// </summary>
        public string etag { get; set; }

        /// <summary>
        /// Each get builds new lists, so changes made to one Sample do not carry over to the next.
        /// </summary>
        public static ClientModel Sample
        {
            get
            {
                // The long literals convert implicitly to ulong because they are non-negative
                // constants.
                return new ClientModel {
                    name = "my_client",
                    api_key = "1234",
                    secret_update_time = 890893498L,
                    permissions =  new List<string> {"root", "devops", "read", "system", "rp"},
                    owner = "jdoe@vendor.example",
                    issuer = "root",
                    issued_at = 8472987L,
                    theme = "galnozo_console",
                    scopes = new List<string> {"openid", "profile", "email", "ctx_principal_aliases"},
                    flow = "authorization_code",
                    origins = new List<string> {"cloud.vendor.example"},
                    redirect_uris = new List<string> {"https://cloud.vendor.example/callback"},
                    token_revoke = "https://server.example.com/token_revoke",
                    product = "cc"
                };
            }
        }
    }
}
